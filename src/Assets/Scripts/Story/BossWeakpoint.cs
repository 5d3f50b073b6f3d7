// A part of a boss that takes its hits (ProtoPincer's eyes, TriggerJoy's cannon base): an enemy body of its own.
public class BossWeakpoint : FPBaseEnemy
{
}
