using UnityEngine;

// A part of a boss that takes its hits (ProtoPincer's eyes, TriggerJoy's cannon base): it checks the attacks against
// its own boxes as any enemy does, and what it loses comes off the boss's health. The boss sets its invincibility after
// a hit and reads it to flash.
public class BossWeakpoint : FPBaseEnemy
{
	private FPBase360Enemy boss;

	void Start()
	{
		base.Start();
		boss = GetComponentInParent<FPBase360Enemy>();
	}

	void Update()
	{
		if (invincibility > 0)
			invincibility -= FPStage.deltaTime;

		if (!FPStage.objectsRegistered || boss == null || boss.health <= 0)
			return;

		health = boss.health;
		DamageCheck();
		boss.health = health;
	}
}
