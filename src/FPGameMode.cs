// The base rules a save plays by (FPSaveManager.gameMode; kept in save files and shown in the pause menu).
public enum FPGameMode
{
	CLASSIC
}
