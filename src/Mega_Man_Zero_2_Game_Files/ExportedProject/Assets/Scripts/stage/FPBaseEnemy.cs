using System;
using UnityEngine;

public class FPBaseEnemy : FPBaseObject
{
    [Header("Enemy Settings")]
    public float health = 5.0f;
	
	
	/// <summary>
	/// Return codes of DamageCheck. Callers compare against these values, so keep them distinct.
	/// </summary>
	protected const int NO_DAMAGE = 0;
    protected const int DAMAGED = 1;
    protected const int KILLED = 2;
    protected const int BLOCKED = 3;
    protected const int FROZEN = 4;
	
	public FPObjectState state;
	public string faction;
	public bool cannotBeFrozen;
	
	/// <summary>
	/// Box offsets are relative to the object's position. Overlap with hbWeakpoint deals damage,
	/// overlap with hbBlock only deflects.
	/// </summary>
	public FPHitBox hbWeakpoint;
    public FPHitBox hbBlock;
	
	[HideInInspector] public float invincibility;
	
	[HideInInspector] public bool frozen;
	[HideInInspector] public float freezeTimer;
	
	[HideInInspector] public FPChildSprite iceBlock;
	[HideInInspector] public FPChildSprite iceBlockBack;
	
	protected float deathSpinSpeed;
	
	/// <summary>
	/// Outlines both boxes in the editor, the weakpoint in red and the block box in green. Each box
	/// is drawn as four lines around transform.position at z = 0.
	/// </summary>
	private void OnDrawGizmosSelected()
	{		
		Vector3 pos1, pos2;
		
		pos1.z = 0;
		pos2.z = 0;
		
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			pos1.x = transform.position.x + hbWeakpoint.left;
			pos2.x = transform.position.x + hbWeakpoint.right;
			pos1.y = transform.position.y + hbWeakpoint.top;
			pos2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(pos1, pos2);
			pos1.x = transform.position.x + hbWeakpoint.left;
			pos2.x = transform.position.x + hbWeakpoint.right;
			pos1.y = transform.position.y + hbWeakpoint.bottom;
			pos2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pos1, pos2);
			pos1.x = transform.position.x + hbWeakpoint.left;
			pos2.x = transform.position.x + hbWeakpoint.left;
			pos1.y = transform.position.y + hbWeakpoint.top;
			pos2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pos1, pos2);
			pos1.x = transform.position.x + hbWeakpoint.right;
			pos2.x = transform.position.x + hbWeakpoint.right;
			pos1.y = transform.position.y + hbWeakpoint.top;
			pos2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pos1, pos2);
		}
		if (hbBlock.visible)
		{
			Gizmos.color = new Color(0, 0.75f, 0, 1);
			pos1.x = transform.position.x + hbBlock.left;
			pos2.x = transform.position.x + hbBlock.right;
			pos1.y = transform.position.y + hbBlock.top;
			pos2.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(pos1, pos2);
			pos1.x = transform.position.x + hbBlock.left;
			pos2.x = transform.position.x + hbBlock.right;
			pos1.y = transform.position.y + hbBlock.bottom;
			pos2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pos1, pos2);
			pos1.x = transform.position.x + hbBlock.left;
			pos2.x = transform.position.x + hbBlock.left;
			pos1.y = transform.position.y + hbBlock.top;
			pos2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pos1, pos2);
			pos1.x = transform.position.x + hbBlock.right;
			pos2.x = transform.position.x + hbBlock.right;
			pos1.y = transform.position.y + hbBlock.top;
			pos2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pos1, pos2);
		}
	}
	
	/// <summary>
	/// Tests each attack source in a fixed order and returns on the first hit, so at most one hit
	/// lands per call. Within each source the weakpoint is tested before the block box, so an
	/// attack that overlaps both counts as damage.
	/// </summary>
	public int DamageCheck()
    {
		// Box centres in world space, used to place the hit effects.
		Vector2 weakMidpoint = new Vector2(position.x + (hbWeakpoint.left + hbWeakpoint.right) * 0.5f, position.y + (hbWeakpoint.bottom + hbWeakpoint.top) * 0.5f);
		Vector2 blockMidpoint = new Vector2(position.x + (hbBlock.left + hbBlock.right) * 0.5f, position.y + (hbBlock.bottom + hbBlock.top) * 0.5f);
		
        FPBaseObject obj = null;
		// Fireballs are tested before the invincibility check below, so they still land while
		// invincibility > 0.
		while (FPStage.ForEach(BoostFireball.classID, ref obj))
		{
			BoostFireball bf = (BoostFireball)obj;
			
			if (FPCollision.CheckOOBB(this, hbWeakpoint, bf, bf.hbTouch))
			{
				invincibility = bf.attackEnemyInvTime;
				health -= bf.attackPower;
				bf.enemyCollision = true;
				
				// The spark sits two thirds of the way from the attacker to the box centre, with
				// up to 10 units of jitter. For example, attacker x = 0 and centre x = 30 give x =
				// 20.
				FPStage.CreateStageObject(HitSpark.classID, (bf.position.x + weakMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f), (bf.position.y + weakMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f));
				
				if (health <= 0)
				{
					// Killing blows add 4.5 to the upward knockback so the body always pops up
					// first.
					velocity.y = 4.5f + bf.attackKnockback.y;
					velocity.x = bf.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					// Spin magnitude is 1.5 times the horizontal knockback, but never below 8.
					// Knockback 10 gives 15, and knockback 4 gives 8.
					deathSpinSpeed = -Mathf.Max(Mathf.Abs(bf.attackKnockback.x * 1.5f), 8.0f);
					DestroyIceBlock();
					return KILLED;
				}
				else
				{
					FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, bf, bf.hbTouch))
			{
				invincibility = bf.attackEnemyInvTime;
				bf.enemyCollision = true;
				
				FPStage.CreateStageObject(HitBlock.classID, ((bf.position.x + blockMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f)), ((bf.position.y + blockMidpoint.y * 2) / 3.0f) + UnityEngine.Random.Range(-10f, 10f));
				
				return BLOCKED;
			}
		}
		
		// Every source tested after this point is ignored while invincibility is positive.
		if (invincibility > 0)
		{
			return NO_DAMAGE;
		}
		
		// Scanning is skipped when no ItemBox exists on the stage.
		if (FPStage.FindObjectType("ItemBox") > -1)
		{
			obj = null;
			while (FPStage.ForEach(ItemBox.classID, ref obj))
			{
				ItemBox ib = (ItemBox)obj;
				
				if (FPCollision.CheckOOBB(this, hbWeakpoint, ib, ib.hbAttack))
				{
					// Item boxes use fixed values: 20 damage and 15 invincibility, whatever their
					// own settings.
					invincibility = 15;
					health -= 20;
					
					FPStage.CreateStageObject(HitSpark.classID, (ib.position.x + weakMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f), (ib.position.y + weakMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f));
					
					if (health <= 0)
					{
						// On death the enemy flies away from the box. Each axis is the offset from
						// the box, clamped to [-10, 10], so an enemy 30 units to the right gets
						// velocity.x = 10.
						velocity.y = Mathf.Max(-10, Mathf.Min(position.y - ib.position.y, 10));
						velocity.x = Mathf.Max(-10, Mathf.Min(position.x - ib.position.x, 10));
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(ib.velocity.x * 1.5f), 8.0f);
						DestroyIceBlock();
						return KILLED;
					}
					else
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, ib, ib.hbAttack))
				{
					invincibility = 15;
					
					FPStage.CreateStageObject(HitBlock.classID, ((ib.position.x + blockMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f)), ((ib.position.y + blockMidpoint.y * 2) / 3.0f) + UnityEngine.Random.Range(-10f, 10f));
				
					return BLOCKED;
				}
			}
		}
		
		obj = null;
		while (FPStage.ForEach(NeeraFreeze.classID, ref obj))
		{
			NeeraFreeze nf = (NeeraFreeze)obj;
			
			// The block box counts as a freezing hit only when the enemy can still be frozen. Once
			// cannotBeFrozen is set, a block-box touch falls through to the BLOCKED check further
			// down.
			if (FPCollision.CheckOOBB(this, hbWeakpoint, nf, nf.hbTouch) || (!cannotBeFrozen && FPCollision.CheckOOBB(this, hbBlock, nf, nf.hbTouch)))
			{
				invincibility = nf.attackEnemyInvTime;
				nf.enemyCollision = true;
				
				FPStage.CreateStageObject(HitSpark.classID, (nf.position.x + weakMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f), (nf.position.y + weakMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f));
				
				if (cannotBeFrozen)
				{
					health -= nf.attackPower;
					if (health <= 0)
					{
						velocity.y = 4.5f + nf.attackKnockback.y;
						velocity.x = nf.attackKnockback.x;
						activationMode = FPActivationMode.ALWAYS_ACTIVE;
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(nf.attackKnockback.x * 1.5f), 8.0f);
						DestroyIceBlock();
						return KILLED;
					}
					else
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_DEEP);
						return DAMAGED;
					}
				}
				else
				{
					// A freezing hit deals no damage. It only sets freezeTimer, and frozen is left
					// for the caller to set.
					freezeTimer = nf.freezeTime;
					return FROZEN;
				}
			}
			
			// This is reached on block overlap only when cannotBeFrozen is true, because otherwise
			// the condition above already returned.
			if (FPCollision.CheckOOBB(this, hbBlock, nf, nf.hbTouch))
			{
				invincibility = nf.attackEnemyInvTime;
				nf.enemyCollision = true;
				
				FPStage.CreateStageObject(HitBlock.classID, ((nf.position.x + blockMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f)), ((nf.position.y + blockMidpoint.y * 2) / 3.0f) + UnityEngine.Random.Range(-10f, 10f));
			
				return BLOCKED;
			}
		}
		
		obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer player = (FPPlayer)obj;

            if (FPCollision.CheckOOBB(player, player.hbAttack, this, hbWeakpoint))
            {
				invincibility = player.attackEnemyInvTime;
				health -= player.attackPower;
				// Hitstun is only set when the player is not already in it, so hitting several
				// enemies at once does not extend it.
				if (player.hitStun <= 0)
	            {
					player.hitStun = player.attackHitstun;
				}
                // Player hits use the three-quarter point and wider jitter. Player x = 0 and
                // centre x = 40 give x = 30, with up to 20 units of jitter.
                FPStage.CreateStageObject(HitSpark.classID, (player.position.x + weakMidpoint.x * 3) / 4.0f + UnityEngine.Random.Range(-20f, 20f), (player.position.y + weakMidpoint.y * 3) / 4.0f + UnityEngine.Random.Range(-20f, 20f));
				
				if (health <= 0)
				{
					velocity.y = 4.5f + player.attackKnockback.y;
					velocity.x = player.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					// The spin sign follows the enemy's facing for player, explosion, disc and
					// shield kills. The other sources always spin negative.
					if (direction == FPDirection.RIGHT)
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(player.attackKnockback.x * 1.5f), 8.0f);
					}
					else
					{
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(player.attackKnockback.x * 1.5f), 8.0f);
					}
					DestroyIceBlock();
					return KILLED;
				}
				else
				{
					FPAudio.PlaySfx(player.attackSfx);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB(player, player.hbAttack, this, hbBlock))
			{
				invincibility = player.attackEnemyInvTime;
				if (player.hitStun <= 0)
				{
					player.hitStun = player.attackHitstun;
				}
				FPStage.CreateStageObject(HitBlock.classID, (player.position.x + blockMidpoint.x * 3) / 4.0f + UnityEngine.Random.Range(-10f, 10f), (player.position.y + blockMidpoint.y * 3) / 4.0f + UnityEngine.Random.Range(-10f, 10f));
				return BLOCKED;
			}
        }
		
		obj = null;
        while (FPStage.ForEach(BoostExplosion.classID, ref obj))
        {
            BoostExplosion be = (BoostExplosion)obj;

            if (FPCollision.CheckOOBB(this, hbWeakpoint, be, be.hbAttack))
            {
				invincibility = be.attackEnemyInvTime;
				health -= be.attackPower;
                FPStage.CreateStageObject(HitSpark.classID, (be.position.x + weakMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f), (be.position.y + weakMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f));
				
				if (health <= 0)
				{
					velocity.y = 4.5f + be.attackKnockback.y;
					velocity.x = be.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					if (direction == FPDirection.RIGHT)
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(be.attackKnockback.x * 1.5f), 8.0f);
					}
					else
					{
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(be.attackKnockback.x * 1.5f), 8.0f);
					}
					DestroyIceBlock();
					return KILLED;
				}
				else
				{
					FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, be, be.hbAttack))
			{
				invincibility = be.attackEnemyInvTime;
				
                FPStage.CreateStageObject(HitBlock.classID, (be.position.x + blockMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f), (be.position.y + blockMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f));
				return BLOCKED;
			}
        }
		
		obj = null;
		while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
        {
            CarolJumpDisc cj = (CarolJumpDisc)obj;

            if (FPCollision.CheckOOBB(this, hbWeakpoint, cj, cj.hbTouch))
            {
                invincibility = cj.attackEnemyInvTime;
				health -= cj.attackPower;
				// The disc gets hitstun on both damaging and blocked hits.
				cj.hitStun = cj.attackHitStun;
				// Tells the disc which enemy it struck.
				cj.targetEnemy = this;
                FPStage.CreateStageObject(HitSpark.classID, (cj.position.x + weakMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f), (cj.position.y + weakMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f));
				
				if (health <= 0)
				{
					velocity.y = 4.5f + cj.attackKnockback.y;
					velocity.x = cj.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					if (direction == FPDirection.RIGHT)
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(cj.attackKnockback.x * 1.5f), 8.0f);
					}
					else
					{
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(cj.attackKnockback.x * 1.5f), 8.0f);
					}
					DestroyIceBlock();
					return KILLED;
				}
				else
				{
					FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, cj, cj.hbTouch))
			{
				invincibility = cj.attackEnemyInvTime;
				cj.hitStun = cj.attackHitStun;
                FPStage.CreateStageObject(HitBlock.classID, (cj.position.x + blockMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f), (cj.position.y + blockMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f));
				return BLOCKED;
			}
        }
		
		obj = null;
		while (FPStage.ForEach(MillaShield.classID, ref obj))
        {
            MillaShield ms = (MillaShield)obj;

            if (FPCollision.CheckOOBB(ms, ms.hbAttack, this, hbWeakpoint))
            {
                invincibility = ms.attackEnemyInvTime;
				health -= ms.attackPower;
                FPStage.CreateStageObject(HitSpark.classID, (ms.position.x + weakMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f), (ms.position.y + weakMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f));
				
				if (health <= 0)
				{
					velocity.y = 4.5f + ms.attackKnockback.y;
					velocity.x = ms.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					if (direction == FPDirection.RIGHT)
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(ms.attackKnockback.x * 1.5f), 8.0f);
					}
					else
					{
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(ms.attackKnockback.x * 1.5f), 8.0f);
					}
					DestroyIceBlock();
					return KILLED;
				}
				else
				{
					// A super shield only changes the hit sound. Damage still comes from
					// attackPower.
					if (ms.superShield)
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
					}
					else
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					}
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB(ms, ms.hbAttack, this, hbBlock))
			{
				invincibility = ms.attackEnemyInvTime;
				
                FPStage.CreateStageObject(HitBlock.classID, (ms.position.x + blockMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f), (ms.position.y + blockMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-20f, 20f));
				return BLOCKED;
			}
        }
		
		obj = null;
		while (FPStage.ForEach(MillaCube.classID, ref obj))
        {
            MillaCube mc = (MillaCube)obj;

            if (FPCollision.CheckOOBB(this, hbWeakpoint, mc, mc.hbTouch))
            {
				invincibility = mc.attackEnemyInvTime;
				health -= mc.attackPower;
				mc.enemyCollision = true;
				
                FPStage.CreateStageObject(HitSpark.classID, (mc.position.x + weakMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f), (mc.position.y + weakMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f));
				if (health <= 0)
				{
					velocity.y = 4.5f + mc.attackKnockback.y;
					velocity.x = mc.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					deathSpinSpeed = -Mathf.Max(Mathf.Abs(mc.attackKnockback.x * 1.5f), 8.0f);
					DestroyIceBlock();
					return KILLED;
				}
				else
				{
					FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, mc, mc.hbTouch))
			{
				invincibility = mc.attackEnemyInvTime;
				mc.enemyCollision = true;
				
				FPStage.CreateStageObject(HitBlock.classID, (mc.position.x + blockMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f), (mc.position.y + blockMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f));
			
				return BLOCKED;
			}
        }
		
		if (FPStage.FindObjectType("ProjectileBasic") > -1)
		{
			obj = null;
			while (FPStage.ForEach(ProjectileBasic.classID, ref obj))
			{
				ProjectileBasic proj = (ProjectileBasic)obj;
				
				// Projectiles from the same faction, or fired by this enemy, skip the weakpoint
				// test.
				if (FPCollision.CheckOOBB(this, hbWeakpoint, proj, proj.hbTouch) && proj.faction != faction && proj.parentObject != this)
				{
					// Invincibility is 3 after a projectile hit but 5 after a projectile block.
					invincibility = 3;
					health -= proj.attackPower;
					proj.collision = true;
					
					FPStage.CreateStageObject(HitSpark.classID, (proj.position.x + weakMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f), (proj.position.y + weakMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f));
					
					if (health <= 0)
					{
						// Knockback is half the projectile's velocity. The spin uses the full
						// |velocity.x|, not the 1.5 factor.
						velocity.y = 4.5f + proj.velocity.y * 0.5f;
						velocity.x = proj.velocity.x * 0.5f;
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(proj.velocity.x), 8.0f);
						DestroyIceBlock();
						return KILLED;
					}
					else
					{
						FPAudio.PlaySfx(proj.sfxEnemyHit);
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, proj, proj.hbTouch) && proj.parentObject != this)
				{
					// The block test has no faction check, so a same-faction projectile touching
					// the block box is still stopped and marked as collided. Only this enemy's own
					// shots pass through.
					invincibility = 5;
					proj.collision = true;
					
					FPStage.CreateStageObject(HitBlock.classID, ((proj.position.x + blockMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f)), ((proj.position.y + blockMidpoint.y * 2) / 3.0f) + UnityEngine.Random.Range(-10f, 10f));
				
					return BLOCKED;
				}
			}
		}
		
		if (FPStage.FindObjectType("PellerBomb") > -1)
		{
			obj = null;
			while (FPStage.ForEach(PellerBomb.classID, ref obj))
			{
				PellerBomb bomb = (PellerBomb)obj;
				
				if (FPCollision.CheckOOBB(this, hbWeakpoint, bomb, bomb.hbTouch) && bomb.faction != faction && bomb.parentObject != this)
				{
					// Bombs use fixed values: 5 damage and 5 invincibility.
					invincibility = 5;
					health -= 5;
					bomb.collision = true;
					
					FPStage.CreateStageObject(HitSpark.classID, (bomb.position.x + weakMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f), (bomb.position.y + weakMidpoint.y * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f));
					
					if (health <= 0)
					{
						velocity.y = 4.5f + bomb.velocity.y;
						velocity.x = bomb.velocity.x;
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(bomb.velocity.x * 1.5f), 8.0f);
						DestroyIceBlock();
						return KILLED;
					}
					else
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, bomb, bomb.hbTouch) && bomb.parentObject != this)
				{
					invincibility = 5;
					bomb.collision = true;
					
					FPStage.CreateStageObject(HitBlock.classID, ((bomb.position.x + blockMidpoint.x * 2) / 3.0f + UnityEngine.Random.Range(-10f, 10f)), ((bomb.position.y + blockMidpoint.y * 2) / 3.0f) + UnityEngine.Random.Range(-10f, 10f));
				
					return BLOCKED;
				}
			}
		}
		
		// No source touched either box.
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Removes both ice sprites, each only if present. Shards and the break sound happen only when
	/// the front block existed.
	/// </summary>
	public void DestroyIceBlock()
	{
		if (iceBlockBack != null)
		{
			Destroy(iceBlockBack.gameObject);
		}
		if (iceBlock != null)
		{
			Destroy(iceBlock.gameObject);
			// Eight shards at 45-degree steps start 10 units out from the centre. Each flies
			// outward at speed 8, with up to 5 units of sideways jitter and an extra 3 to 6
			// upward.
			for (int i = 0; i < 8; i++)
			{
				Glass gl = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos(i * 45 * Mathf.Deg2Rad) * 10, position.y + Mathf.Sin(i * 45 * Mathf.Deg2Rad) * 10);
				gl.velocity.x = Mathf.Cos(i * 45 * Mathf.Deg2Rad) * 8.0f + UnityEngine.Random.Range(-5f, 5f);
				gl.velocity.y = Mathf.Sin(i * 45 * Mathf.Deg2Rad) * 8.0f + UnityEngine.Random.Range(3f, 6f);
				gl.gravityStrength = -0.7f;
				gl.debrisSprite = Resources.Load<Sprite>("IceBlockDebris");
			}
			FPAudio.PlaySfx(FPAudio.SFX_GLASSBREAK);
			// Once the ice has broken, the enemy can no longer be frozen, so later freeze hits
			// deal damage instead.
			cannotBeFrozen = true;
		}
	}
    
}
