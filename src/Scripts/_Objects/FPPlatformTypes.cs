// Paths of FPMovingPlatform.
public enum FPPlatformTypes
{
	LINEAR,
	CIRCULAR,
	PENDULUM
}
