/*
 * Gives stage enemies a shared damage routine: each DamageCheck call scans the stage's live attack
 * objects in a fixed order and tests their hitboxes against this enemy's weakpoint and block
 * boxes. It acts only on the first contact it finds and returns that contact as a result code. A
 * weakpoint hit lowers health, and at zero or below it sets up a launch with knockback and spin. A
 * block hit grants invincibility and spawns a block effect, and a freeze contact only sets
 * freezeTimer. Every kill path calls DestroyIceBlock to shatter any ice sprites, and in the editor
 * both hitboxes are outlined when the object is selected.
 */
using System;
using UnityEngine;

public class FPBase360Enemy : FPBase360
{
	/// <summary>
	/// Result codes for DamageCheck. The method returns the matching literal numbers 0 to 4 rather
	/// than these names, so the two must stay in step.
	/// </summary>
	protected const int NO_DAMAGE = 0;
	protected const int DAMAGED = 1;
	protected const int KILLED = 2;
	protected const int BLOCKED = 3;
	protected const int FROZEN = 4;
	/// <summary>
	/// Hit points. Each weakpoint hit subtracts the attacker's power, or a fixed 20 for item boxes
	/// and 5 for bombs, and a value at or below zero counts as a kill. With the default of 5, a
	/// single item box hit or a single bomb hit kills outright.
	/// </summary>
	[Header("Enemy Settings")]
	public float health = 5f;
	public FPObjectState state;
	public string faction;
	/// <summary>
	/// When true, freeze attacks deal damage instead of freezing and can also be blocked.
	/// DestroyIceBlock sets this once a front ice sprite has been shattered.
	/// </summary>
	public bool cannotBeFrozen;
	/// <summary>
	/// Vulnerable area whose left, right, top and bottom are offsets from the enemy's position.
	/// Overlaps here subtract health.
	/// </summary>
	public FPHitBox hbWeakpoint;
	/// <summary>
	/// Guarding area: overlaps here deflect the attack with no health loss. Each source tests the
	/// weakpoint first, so an attack touching both boxes counts as a hit.
	/// </summary>
	public FPHitBox hbBlock;
	[HideInInspector]
	public float invincibility;
	[HideInInspector]
	public bool frozen;
	[HideInInspector]
	public float freezeTimer;
	[HideInInspector]
	public FPChildSprite iceBlock;
	[HideInInspector]
	public FPChildSprite iceBlockBack;
	/// <summary>
	/// Death tumble rate, at least 8 in magnitude. It is positive only when a player, explosion,
	/// jump disc or shield kills an enemy that is facing left.
	/// </summary>
	protected float deathSpinSpeed;

	/// <summary>
	/// Outlines each visible hitbox around the transform position, the weakpoint in dark red and
	/// the block box in dark green. Each box is drawn as four lines: top, bottom, left edge and
	/// right edge.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 start = default(Vector3);
		start.z = 0f;
		Vector3 end = default(Vector3);
		end.z = 0f;
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
			start.x = base.transform.position.x + hbWeakpoint.left;
			end.x = base.transform.position.x + hbWeakpoint.right;
			start.y = base.transform.position.y + hbWeakpoint.top;
			end.y = base.transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbWeakpoint.left;
			end.x = base.transform.position.x + hbWeakpoint.right;
			start.y = base.transform.position.y + hbWeakpoint.bottom;
			end.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbWeakpoint.left;
			end.x = base.transform.position.x + hbWeakpoint.left;
			start.y = base.transform.position.y + hbWeakpoint.top;
			end.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbWeakpoint.right;
			end.x = base.transform.position.x + hbWeakpoint.right;
			start.y = base.transform.position.y + hbWeakpoint.top;
			end.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
		}
		if (hbBlock.visible)
		{
			Gizmos.color = new Color(0f, 0.75f, 0f, 1f);
			start.x = base.transform.position.x + hbBlock.left;
			end.x = base.transform.position.x + hbBlock.right;
			start.y = base.transform.position.y + hbBlock.top;
			end.y = base.transform.position.y + hbBlock.top;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbBlock.left;
			end.x = base.transform.position.x + hbBlock.right;
			start.y = base.transform.position.y + hbBlock.bottom;
			end.y = base.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbBlock.left;
			end.x = base.transform.position.x + hbBlock.left;
			start.y = base.transform.position.y + hbBlock.top;
			end.y = base.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbBlock.right;
			end.x = base.transform.position.x + hbBlock.right;
			start.y = base.transform.position.y + hbBlock.top;
			end.y = base.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(start, end);
		}
	}

	/// <summary>
	/// Returns the code of the first attack source in contact and applies its effects before
	/// returning. Sources are checked in this order: fireballs, item boxes, freeze attacks, player
	/// attacks, explosions, jump discs, shields, cubes, projectiles and bombs. Once something makes
	/// contact, later sources are skipped for that call. The result is 0 when nothing touches, and
	/// also while invincible unless a fireball connects.
	/// </summary>
	public int DamageCheck()
	{
		FPBaseObject fPBaseObject = null;
		// World-space centres of both boxes, used to place hit and block effects. A weakpoint from
		// left -8 to right 8 and bottom 0 to top 16 gives a centre at (x, y + 8).
		Vector2 vector = new Vector2(base.position.x + (hbWeakpoint.left + hbWeakpoint.right) * 0.5f, base.position.y + (hbWeakpoint.bottom + hbWeakpoint.top) * 0.5f);
		Vector2 vector2 = new Vector2(base.position.x + (hbBlock.left + hbBlock.right) * 0.5f, base.position.y + (hbBlock.bottom + hbBlock.top) * 0.5f);
		// Fireballs are scanned before the invincibility check, so they can connect while
		// invincibility is still positive.
		while (FPStage.ForEach(BoostFireball.classID, ref fPBaseObject))
		{
			BoostFireball boostFireball = (BoostFireball)fPBaseObject;
			if (FPCollision.CheckOOBB(this, hbWeakpoint, fPBaseObject, boostFireball.hbTouch))
			{
				invincibility = boostFireball.attackEnemyInvTime;
				health -= boostFireball.attackPower;
				boostFireball.enemyCollision = true;
				// Places the spark one third of the way from the weakpoint centre toward the
				// fireball, then jitters it by up to 10. A fireball at x 30 and a centre at x 0
				// give (30 + 0) / 3 = 10 before jitter.
				FPStage.CreateStageObject(HitSpark.classID, (boostFireball.position.x + vector.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (boostFireball.position.y + vector.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
				if (health <= 0f)
				{
					// Kill: the enemy leaves the ground, is launched upward by 4.5 plus the
					// knockback, and is switched to always active.
					onGround = false;
					velocity.y = 4.5f + boostFireball.attackKnockback.y;
					velocity.x = boostFireball.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					// Spin is the horizontal knockback times 1.5, with a floor of 8. A knockback
					// of 4 gives 6, raised to 8, so -8; a knockback of 10 gives -15.
					deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(boostFireball.attackKnockback.x * 1.5f), 8f);
					DestroyIceBlock();
					return 2;
				}
				FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
				return 1;
			}
			// Block contact still marks the fireball as collided but leaves health untouched.
			if (FPCollision.CheckOOBB(this, hbBlock, fPBaseObject, boostFireball.hbTouch))
			{
				invincibility = boostFireball.attackEnemyInvTime;
				boostFireball.enemyCollision = true;
				FPStage.CreateStageObject(HitBlock.classID, (boostFireball.position.x + vector2.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (boostFireball.position.y + vector2.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
				return 3;
			}
		}
		// Every source below this point is ignored while invincible.
		if (invincibility > 0f)
		{
			return 0;
		}
		// Item boxes are scanned only when the stage holds at least one.
		if (FPStage.FindObjectType("ItemBox") > -1)
		{
			fPBaseObject = null;
			while (FPStage.ForEach(ItemBox.classID, ref fPBaseObject))
			{
				ItemBox itemBox = (ItemBox)fPBaseObject;
				if (FPCollision.CheckOOBB(this, hbWeakpoint, fPBaseObject, itemBox.hbAttack))
				{
					// Item box hits use fixed values, 15 invincibility and 20 damage, regardless
					// of the box's own stats.
					invincibility = 15f;
					health -= 20f;
					FPStage.CreateStageObject(HitSpark.classID, (itemBox.position.x + vector.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (itemBox.position.y + vector.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					if (health <= 0f)
					{
						// Launches away from the box with each axis clamped to -10 to 10, so an
						// enemy 25 right and 4 above the box gets velocity (10, 4). This path
						// changes neither onGround nor activationMode, and its spin comes from the
						// box's velocity.
						velocity.y = Mathf.Max(-10f, Mathf.Min(position.y - itemBox.position.y, 10f));
						velocity.x = Mathf.Max(-10f, Mathf.Min(position.x - itemBox.position.x, 10f));
						deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(itemBox.velocity.x * 1.5f), 8f);
						DestroyIceBlock();
						return 2;
					}
					FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
					return 1;
				}
				if (FPCollision.CheckOOBB(this, hbBlock, fPBaseObject, itemBox.hbAttack))
				{
					invincibility = 15f;
					FPStage.CreateStageObject(HitBlock.classID, (itemBox.position.x + vector2.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (itemBox.position.y + vector2.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					return 3;
				}
			}
		}
		// Each later scan starts from a null cursor, as the first one does.
		fPBaseObject = null;
		while (FPStage.ForEach(NeeraFreeze.classID, ref fPBaseObject))
		{
			NeeraFreeze neeraFreeze = (NeeraFreeze)fPBaseObject;
			// Counts a touch on the weakpoint, or on the block box when the enemy can be frozen,
			// so a freezable enemy is frozen straight through its guard.
			if (FPCollision.CheckOOBB(this, hbWeakpoint, fPBaseObject, neeraFreeze.hbTouch) || (!cannotBeFrozen && FPCollision.CheckOOBB(this, hbBlock, fPBaseObject, neeraFreeze.hbTouch)))
			{
				invincibility = neeraFreeze.attackEnemyInvTime;
				neeraFreeze.enemyCollision = true;
				FPStage.CreateStageObject(HitSpark.classID, (neeraFreeze.position.x + vector.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (neeraFreeze.position.y + vector.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
				// Freeze-immune enemies take ordinary damage here, and only from weakpoint
				// contact, since block contact alone fails the test above for them.
				if (cannotBeFrozen)
				{
					health -= neeraFreeze.attackPower;
					if (health <= 0f)
					{
						onGround = false;
						velocity.y = 4.5f + neeraFreeze.attackKnockback.y;
						velocity.x = neeraFreeze.attackKnockback.x;
						activationMode = FPActivationMode.ALWAYS_ACTIVE;
						deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(neeraFreeze.attackKnockback.x * 1.5f), 8f);
						DestroyIceBlock();
						return 2;
					}
					FPAudio.PlaySfx(FPAudio.SFX_HIT_DEEP);
					return 1;
				}
				// Freezing sets only the timer and returns 4. It causes no health loss and does
				// not set the frozen flag.
				freezeTimer = neeraFreeze.freezeTime;
				return 4;
			}
			// Reached only by freeze-immune enemies, because a freezable one already took the
			// branch above on block contact.
			if (FPCollision.CheckOOBB(this, hbBlock, fPBaseObject, neeraFreeze.hbTouch))
			{
				invincibility = neeraFreeze.attackEnemyInvTime;
				neeraFreeze.enemyCollision = true;
				FPStage.CreateStageObject(HitBlock.classID, (neeraFreeze.position.x + vector2.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (neeraFreeze.position.y + vector2.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
				return 3;
			}
		}
		fPBaseObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref fPBaseObject))
		{
			FPPlayer fPPlayer = (FPPlayer)fPBaseObject;
			// Here the player's attack box is passed first and this enemy's box second, the
			// reverse of the projectile checks.
			if (FPCollision.CheckOOBB(fPBaseObject, fPPlayer.hbAttack, this, hbWeakpoint))
			{
				invincibility = fPPlayer.attackEnemyInvTime;
				health -= fPPlayer.attackPower;
				// Stun is applied only when the player is not already stunned, so repeated hits
				// don't restart it.
				if (fPPlayer.hitStun <= 0f)
				{
					fPPlayer.hitStun = fPPlayer.attackHitstun;
				}
				// Player hits place the spark a quarter of the way from the weakpoint centre
				// toward the player, with jitter of up to 20. A player at x 40 and a centre at 0
				// give 40 / 4 = 10.
				FPStage.CreateStageObject(HitSpark.classID, (fPPlayer.position.x + vector.x * 3f) * 0.25f + UnityEngine.Random.Range(-20f, 20f), (fPPlayer.position.y + vector.y * 3f) * 0.25f + UnityEngine.Random.Range(-20f, 20f));
				if (health <= 0f)
				{
					onGround = false;
					velocity.y = 4.5f + fPPlayer.attackKnockback.y;
					velocity.x = fPPlayer.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					// Spin sign follows the enemy's facing: positive when facing left, negative
					// otherwise, with the same magnitude rule as fireballs.
					if (direction == Directions.LEFT)
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(fPPlayer.attackKnockback.x * 1.5f), 8f);
					}
					else
					{
						deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(fPPlayer.attackKnockback.x * 1.5f), 8f);
					}
					DestroyIceBlock();
					return 2;
				}
				FPAudio.PlaySfx(fPPlayer.attackSfx);
				return 1;
			}
			if (FPCollision.CheckOOBB(fPBaseObject, fPPlayer.hbAttack, this, hbBlock))
			{
				invincibility = fPPlayer.attackEnemyInvTime;
				if (fPPlayer.hitStun <= 0f)
				{
					fPPlayer.hitStun = fPPlayer.attackHitstun;
				}
				FPStage.CreateStageObject(HitBlock.classID, (fPPlayer.position.x + vector2.x * 3f) * 0.25f + UnityEngine.Random.Range(-10f, 10f), (fPPlayer.position.y + vector2.y * 3f) * 0.25f + UnityEngine.Random.Range(-10f, 10f));
				return 3;
			}
		}
		fPBaseObject = null;
		// Explosions spawn a spark only on a kill. A non-lethal explosion hit plays the sound with
		// no spark.
		while (FPStage.ForEach(BoostExplosion.classID, ref fPBaseObject))
		{
			BoostExplosion boostExplosion = (BoostExplosion)fPBaseObject;
			if (FPCollision.CheckOOBB(this, hbWeakpoint, fPBaseObject, boostExplosion.hbAttack))
			{
				invincibility = boostExplosion.attackEnemyInvTime;
				health -= boostExplosion.attackPower;
				if (health <= 0f)
				{
					onGround = false;
					velocity.y = 4.5f + boostExplosion.attackKnockback.y;
					velocity.x = boostExplosion.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					FPStage.CreateStageObject(HitSpark.classID, (boostExplosion.position.x + vector.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (boostExplosion.position.y + vector.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
					if (direction == Directions.LEFT)
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(boostExplosion.attackKnockback.x * 1.5f), 8f);
					}
					else
					{
						deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(boostExplosion.attackKnockback.x * 1.5f), 8f);
					}
					DestroyIceBlock();
					return 2;
				}
				FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
				return 1;
			}
			if (FPCollision.CheckOOBB(this, hbBlock, fPBaseObject, boostExplosion.hbAttack))
			{
				invincibility = boostExplosion.attackEnemyInvTime;
				FPStage.CreateStageObject(HitBlock.classID, (boostExplosion.position.x + vector2.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (boostExplosion.position.y + vector2.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
				return 3;
			}
		}
		fPBaseObject = null;
		while (FPStage.ForEach(CarolJumpDisc.classID, ref fPBaseObject))
		{
			CarolJumpDisc carolJumpDisc = (CarolJumpDisc)fPBaseObject;
			if (FPCollision.CheckOOBB(this, hbWeakpoint, fPBaseObject, carolJumpDisc.hbTouch))
			{
				invincibility = carolJumpDisc.attackEnemyInvTime;
				health -= carolJumpDisc.attackPower;
				// A hit stuns the disc and records this enemy as its target. A blocked disc is
				// stunned but gets no target.
				carolJumpDisc.hitStun = carolJumpDisc.attackHitStun;
				carolJumpDisc.targetEnemy = this;
				FPStage.CreateStageObject(HitSpark.classID, (carolJumpDisc.position.x + vector.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (carolJumpDisc.position.y + vector.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
				if (health <= 0f)
				{
					onGround = false;
					velocity.y = 4.5f + carolJumpDisc.attackKnockback.y;
					velocity.x = carolJumpDisc.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					if (direction == Directions.LEFT)
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(carolJumpDisc.attackKnockback.x * 1.5f), 8f);
					}
					else
					{
						deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(carolJumpDisc.attackKnockback.x * 1.5f), 8f);
					}
					DestroyIceBlock();
					return 2;
				}
				FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
				return 1;
			}
			if (FPCollision.CheckOOBB(this, hbBlock, fPBaseObject, carolJumpDisc.hbTouch))
			{
				invincibility = carolJumpDisc.attackEnemyInvTime;
				carolJumpDisc.hitStun = carolJumpDisc.attackHitStun;
				FPStage.CreateStageObject(HitBlock.classID, (carolJumpDisc.position.x + vector2.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (carolJumpDisc.position.y + vector2.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
				return 3;
			}
		}
		fPBaseObject = null;
		while (FPStage.ForEach(MillaShield.classID, ref fPBaseObject))
		{
			MillaShield millaShield = (MillaShield)fPBaseObject;
			if (FPCollision.CheckOOBB(fPBaseObject, millaShield.hbAttack, this, hbWeakpoint))
			{
				invincibility = millaShield.attackEnemyInvTime;
				health -= millaShield.attackPower;
				FPStage.CreateStageObject(HitSpark.classID, (millaShield.position.x + vector.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (millaShield.position.y + vector.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
				if (health <= 0f)
				{
					onGround = false;
					velocity.y = 4.5f + millaShield.attackKnockback.y;
					velocity.x = millaShield.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					if (direction == Directions.LEFT)
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(millaShield.attackKnockback.x * 1.5f), 8f);
					}
					else
					{
						deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(millaShield.attackKnockback.x * 1.5f), 8f);
					}
					DestroyIceBlock();
					return 2;
				}
				// Super shield hits play the heavy sound, ordinary shield hits the medium one.
				if (millaShield.superShield)
				{
					FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
				}
				else
				{
					FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
				}
				return 1;
			}
			if (FPCollision.CheckOOBB(fPBaseObject, millaShield.hbAttack, this, hbBlock))
			{
				invincibility = millaShield.attackEnemyInvTime;
				FPStage.CreateStageObject(HitBlock.classID, (millaShield.position.x + vector2.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (millaShield.position.y + vector2.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
				return 3;
			}
		}
		fPBaseObject = null;
		// Cubes behave like fireballs: the cube is flagged as collided on both hit and block.
		while (FPStage.ForEach(MillaCube.classID, ref fPBaseObject))
		{
			MillaCube millaCube = (MillaCube)fPBaseObject;
			if (FPCollision.CheckOOBB(this, hbWeakpoint, fPBaseObject, millaCube.hbTouch))
			{
				invincibility = millaCube.attackEnemyInvTime;
				health -= millaCube.attackPower;
				millaCube.enemyCollision = true;
				FPStage.CreateStageObject(HitSpark.classID, (millaCube.position.x + vector.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (millaCube.position.y + vector.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
				if (health <= 0f)
				{
					onGround = false;
					velocity.y = 4.5f + millaCube.attackKnockback.y;
					velocity.x = millaCube.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(millaCube.attackKnockback.x * 1.5f), 8f);
					DestroyIceBlock();
					return 2;
				}
				FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
				return 1;
			}
			if (FPCollision.CheckOOBB(this, hbBlock, fPBaseObject, millaCube.hbTouch))
			{
				invincibility = millaCube.attackEnemyInvTime;
				millaCube.enemyCollision = true;
				FPStage.CreateStageObject(HitBlock.classID, (millaCube.position.x + vector2.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (millaCube.position.y + vector2.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
				return 3;
			}
		}
		// Projectiles are scanned only when one exists on the stage.
		if (FPStage.FindObjectType("ProjectileBasic") > -1)
		{
			fPBaseObject = null;
			while (FPStage.ForEach(ProjectileBasic.classID, ref fPBaseObject))
			{
				ProjectileBasic projectileBasic = (ProjectileBasic)fPBaseObject;
				// A projectile damages the weakpoint only when its faction differs and this enemy
				// did not fire it. The block test below skips the faction check, so same-faction
				// shots can still be blocked.
				if (FPCollision.CheckOOBB(this, hbWeakpoint, fPBaseObject, projectileBasic.hbTouch) && projectileBasic.faction != faction && projectileBasic.parentObject != this)
				{
					// Projectiles give a fixed invincibility of 3 on a hit and 5 on a block.
					invincibility = 3f;
					health -= projectileBasic.attackPower;
					projectileBasic.collision = true;
					FPStage.CreateStageObject(HitSpark.classID, (projectileBasic.position.x + vector.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (projectileBasic.position.y + vector.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					if (health <= 0f)
					{
						onGround = false;
						// The kill launch uses half the projectile's velocity. Spin uses its full
						// horizontal speed with a floor of 8, with no 1.5 scaling.
						velocity.y = 4.5f + projectileBasic.velocity.y * 0.5f;
						velocity.x = projectileBasic.velocity.x * 0.5f;
						deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(projectileBasic.velocity.x), 8f);
						DestroyIceBlock();
						return 2;
					}
					FPAudio.PlaySfx(projectileBasic.sfxEnemyHit);
					return 1;
				}
				if (FPCollision.CheckOOBB(this, hbBlock, fPBaseObject, projectileBasic.hbTouch) && projectileBasic.parentObject != this)
				{
					invincibility = 5f;
					projectileBasic.collision = true;
					FPStage.CreateStageObject(HitBlock.classID, (projectileBasic.position.x + vector2.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (projectileBasic.position.y + vector2.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					return 3;
				}
			}
		}
		// Bombs are scanned only when one exists, with the same faction and owner rules as
		// projectiles.
		if (FPStage.FindObjectType("PellerBomb") > -1)
		{
			fPBaseObject = null;
			while (FPStage.ForEach(PellerBomb.classID, ref fPBaseObject))
			{
				PellerBomb pellerBomb = (PellerBomb)fPBaseObject;
				if (FPCollision.CheckOOBB(this, hbWeakpoint, fPBaseObject, pellerBomb.hbTouch) && pellerBomb.faction != faction && pellerBomb.parentObject != this)
				{
					invincibility = 5f;
					// Bombs deal a fixed 5 damage regardless of the bomb's own values.
					health -= 5f;
					pellerBomb.collision = true;
					FPStage.CreateStageObject(HitSpark.classID, (pellerBomb.position.x + vector.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (pellerBomb.position.y + vector.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					if (health <= 0f)
					{
						onGround = false;
						velocity.y = 4.5f + pellerBomb.velocity.y;
						velocity.x = pellerBomb.velocity.x;
						deathSpinSpeed = 0f - Mathf.Max(Mathf.Abs(pellerBomb.velocity.x * 1.5f), 8f);
						DestroyIceBlock();
						return 2;
					}
					FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					return 1;
				}
				if (FPCollision.CheckOOBB(this, hbBlock, fPBaseObject, pellerBomb.hbTouch) && pellerBomb.parentObject != this)
				{
					invincibility = 5f;
					pellerBomb.collision = true;
					FPStage.CreateStageObject(HitBlock.classID, (pellerBomb.position.x + vector2.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (pellerBomb.position.y + vector2.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					return 3;
				}
			}
		}
		// No source made contact.
		return 0;
	}

	/// <summary>
	/// Shatters the enemy's ice by removing the back sprite if present and then handling the front
	/// one. If the front sprite exists, it is removed, glass debris is scattered, the break sound
	/// plays and the enemy becomes unfreezable. Every kill path in DamageCheck calls this.
	/// </summary>
	public void DestroyIceBlock()
	{
		if (iceBlockBack != null)
		{
			UnityEngine.Object.Destroy(iceBlockBack.gameObject);
		}
		// Without a front sprite, no debris, sound or immunity change follows.
		if (!(iceBlock != null))
		{
			return;
		}
		UnityEngine.Object.Destroy(iceBlock.gameObject);
		// Eight shards are spawned at 45° steps on a ring of radius 10. At i = 2 the angle is 90°,
		// so the shard spawns at (x, y + 10).
		for (int i = 0; i < 8; i++)
		{
			Glass glass = (Glass)FPStage.CreateStageObject(Glass.classID, base.position.x + Mathf.Cos(i * 45f * Mathf.Deg2Rad) * 10f, base.position.y + Mathf.Sin(i * 45f * Mathf.Deg2Rad) * 10f);
			// Each shard moves outward at 8 with a random spread. The vertical axis gets an extra
			// 3 to 6, so at i = 2 the velocity is x 0 ± 5 and y 11 to 14.
			glass.velocity.x = Mathf.Cos(i * 45f * Mathf.Deg2Rad) * 8f + UnityEngine.Random.Range(-5f, 5f);
			glass.velocity.y = Mathf.Sin(i * 45f * Mathf.Deg2Rad) * 8f + UnityEngine.Random.Range(3f, 6f);
			glass.gravityStrength = -0.7f;
			glass.debrisSprite = Resources.Load<Sprite>("IceBlockDebris");
		}
		FPAudio.PlaySfx(FPAudio.SFX_GLASSBREAK);
		// After shattering, later freeze attacks deal damage instead of freezing.
		cannotBeFrozen = true;
	}
}
