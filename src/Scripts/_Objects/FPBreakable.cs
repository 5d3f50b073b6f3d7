/*
 * A breakable block that each frame, unless scriptedBreakOnly is set, tests its solid hitbox
 * against the hit areas of players and several attack object types, and calls Hit on any overlap.
 * Hit scatters one Debris object per entry in debrisSprites, destroys the block through FPStage
 * and plays the break sound. Hit is public, so other scripts can break the block directly, which
 * is the only way it breaks when scriptedBreakOnly is true.
 */
using UnityEngine;

public class FPBreakable : FPBaseObject
{
	public static int classID;
	[Header("Breakable Settings")]
	public bool scriptedBreakOnly = false;
	/// <summary>
	/// Offsets from the object's position: left/right on x, top/bottom on y. They are used both for
	/// overlap tests and for the editor gizmo.
	/// </summary>
	public FPHitBox hbSolid;
	[Header("Sfx Settings")]
	public AudioClip sfxBreak;
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Draws hbSolid as a red rectangle around the transform position when its visible flag is set.
	/// The four lines are the top, bottom, left and right edges.
	/// </summary>
	void OnDrawGizmosSelected ()
	{
		Vector3 cPos1 = new Vector3();
		cPos1.z = 0f;
		Vector3 cPos2 = new Vector3();
		cPos2.z = 0f;
		
		if (hbSolid.visible)
		{
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
			cPos1.x = transform.position.x + hbSolid.left;
			cPos2.x = transform.position.x + hbSolid.right;
			cPos1.y = transform.position.y + hbSolid.top;
			cPos2.y = transform.position.y + hbSolid.top;
			Gizmos.DrawLine (cPos1, cPos2);
			
			cPos1.x = transform.position.x + hbSolid.left;
			cPos2.x = transform.position.x + hbSolid.right;
			cPos1.y = transform.position.y + hbSolid.bottom;
			cPos2.y = transform.position.y + hbSolid.bottom;
			Gizmos.DrawLine (cPos1, cPos2);
			
			cPos1.x = transform.position.x + hbSolid.left;
			cPos2.x = transform.position.x + hbSolid.left;
			cPos1.y = transform.position.y + hbSolid.top;
			cPos2.y = transform.position.y + hbSolid.bottom;
			Gizmos.DrawLine (cPos1, cPos2);
			
			cPos1.x = transform.position.x + hbSolid.right;
			cPos2.x = transform.position.x + hbSolid.right;
			cPos1.y = transform.position.y + hbSolid.top;
			cPos2.y = transform.position.y + hbSolid.bottom;
			Gizmos.DrawLine (cPos1, cPos2);
		}
	}
	
	void Start ()
	{
		// base.Start runs before registration. Every instance writes the same static classID, and
		// each instance copies it into its own objectID.
		base.Start();

		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}
	
	void Update ()
	{
		// When scriptedBreakOnly is true, no collision test runs and the block breaks only through
		// an outside call to Hit.
		if (!scriptedBreakOnly)
		{
			CollisionCheck();
		}
	}
	
	void CollisionCheck ()
	{
		FPBaseObject cBase = null;
		
		// Each loop below begins with cBase set to null before walking one object class through
		// the ref cursor.
		cBase = null;
		
		while (FPStage.ForEach(FPPlayer.classID, ref cBase))
		{
			FPPlayer pPlayer = (FPPlayer)cBase;
			
			if (FPCollision.CheckOOBB(this, hbSolid, cBase, pPlayer.hbAttack))
			{
				// && binds tighter than ||, so this reads as DragonBoostPt2 OR (Rolling AND not
				// State_Carol_Roll). Any rolling state other than Carol's roll breaks the block.
				if (pPlayer.state == pPlayer.State_Lilac_DragonBoostPt2 || pPlayer.currentAnimation == "Rolling"
					    && pPlayer.state != pPlayer.State_Carol_Roll)
				{
					// The spark sits one third of the way from this block toward the player, plus
					// up to 20 units of jitter on each axis. With the block at x 0 and the player
					// at x 90, the spark lands at x 30, give or take 20.
					FPStage.CreateStageObject(HitSpark.classID, ((pPlayer.position.x + position.x * 2.0f) * 0.33333334f) + Random.Range(-20f, 20f), ((pPlayer.position.y + position.y * 2.0f) * 0.33333334f) + Random.Range(-20f, 20f));
					
					Hit();
					
					// The player gets its own attackHitstun as hitstun after breaking the block.
					pPlayer.hitStun = pPlayer.attackHitstun;
				}
			}
		}

		cBase = null;
		
		while (FPStage.ForEach(BoostExplosion.classID, ref cBase))
		{
			BoostExplosion pBoostExplosion = (BoostExplosion)cBase;
			
			if (FPCollision.CheckOOBB(this, hbSolid, cBase, pBoostExplosion.hbAttack))
			{
				FPStage.CreateStageObject(HitSpark.classID, ((pBoostExplosion.position.x + position.x * 2.0f) * 0.33333334f) + Random.Range(-20f, 20f), ((pBoostExplosion.position.y + position.y * 2.0f) * 0.33333334f) + Random.Range(-20f, 20f));
				Hit();
			}
		}
		
		cBase = null;
		
		while (FPStage.ForEach(Explosion.classID, ref cBase))
		{
			Explosion pExplosion = (Explosion)cBase;
			
			// Explosions and small shockwaves break the block without spawning a spark.
			if (FPCollision.CheckOOBB(this, hbSolid, cBase, pExplosion.hbTouch))
			{
				Hit();
			}
		}
		
		cBase = null;
		
		while (FPStage.ForEach(SmallShockwave.classID, ref cBase))
		{
			SmallShockwave pSmallShockwave = (SmallShockwave)cBase;
			
			if (FPCollision.CheckOOBB(this, hbSolid, cBase, pSmallShockwave.hbTouch))
			{
				Hit();
			}
		}
		
		cBase = null;
		
		while (FPStage.ForEach(CarolJumpDisc.classID, ref cBase))
		{
			CarolJumpDisc pJumpDisc = (CarolJumpDisc)cBase;
			
			if (FPCollision.CheckOOBB(this, hbSolid, cBase, pJumpDisc.hbTouch))
			{
				FPStage.CreateStageObject(HitSpark.classID, ((pJumpDisc.position.x + position.x * 2.0f) * 0.33333334f) + Random.Range(-20f, 20f), ((pJumpDisc.position.y + position.y * 2.0f) * 0.33333334f) + Random.Range(-20f, 20f));
				Hit();
			}
		}
		
		cBase = null;
		
		while (FPStage.ForEach(MillaCube.classID, ref cBase))
		{
			MillaCube pCube = (MillaCube)cBase;
			
			if (FPCollision.CheckOOBB(this, hbSolid, cBase, pCube.hbTouch))
			{
				FPStage.CreateStageObject(HitSpark.classID, ((pCube.position.x + position.x * 2.0f) * 0.33333334f) + Random.Range(-10f, 10f), ((pCube.position.y + position.y * 2.0f) * 0.33333334f) + Random.Range(-10f, 10f));
				
				// The cube is flagged as having collided before the block is destroyed.
				pCube.enemyCollision = true;
				
				Hit();
			}
		}
		
		cBase = null;
		
		while (FPStage.ForEach(MillaShield.classID, ref cBase))
		{
			MillaShield pShield = (MillaShield)cBase;
			
			if (FPCollision.CheckOOBB(this, hbSolid, cBase, pShield.hbAttack))
			{
				// A shield breaks the block only when superShield is set.
				if (pShield.superShield)
				{
					FPStage.CreateStageObject(HitSpark.classID, ((pShield.position.x + position.x * 2.0f) * 0.33333334f) + Random.Range(-10f, 10f), ((pShield.position.y + position.y * 2.0f) * 0.33333334f) + Random.Range(-10f, 10f));
					Hit();
				}
			}
		}
		
		cBase = null;
		
		while (FPStage.ForEach(NeeraFreeze.classID, ref cBase))
		{
			NeeraFreeze pFreeze = (NeeraFreeze)cBase;
			
			if (FPCollision.CheckOOBB(this, hbSolid, cBase, pFreeze.hbTouch))
			{
				FPStage.CreateStageObject(HitSpark.classID, ((pFreeze.position.x + position.x * 2.0f) * 0.33333334f) + Random.Range(-20f, 20f), ((pFreeze.position.y + position.y * 2.0f) * 0.33333334f) + Random.Range(-20f, 20f));
				Hit();
			}
		}

		// The MacerBall loop runs only when FindObjectType returns a value above -1 for that type
		// name.
		if (FPStage.FindObjectType("MacerBall") > -1)
		{
			cBase = null;
			
			while (FPStage.ForEach(MacerBall.classID, ref cBase))
			{
				MacerBall pMac = (MacerBall)cBase;
				
				if (FPCollision.CheckOOBB(this, hbSolid, cBase, pMac.hbBlock))
				{
					FPStage.CreateStageObject(HitSpark.classID, ((pMac.position.x + position.x * 2.0f) * 0.33333334f) + Random.Range(-10f, 10f), ((pMac.position.y + position.y * 2.0f) * 0.33333334f) + Random.Range(-10f, 10f));
					Hit();
				}
			}
		}
	}
	
	/// <summary>
	/// Hit does not check whether the block was already hit. With an empty debrisSprites, no debris
	/// spawns, but the block is still destroyed and the sound still plays.
	/// </summary>
	public void Hit ()
	{
		for (int i = 0; i < debrisSprites.Length; i++)
		{
			Action_Debris(i);
		}
		
		// Destroy the platform, or prepare it to be destroyed.
		FPStage.DestroyStageObject(this);
		
		FPAudio.PlaySfx(sfxBreak);
	}
	
	void Action_Debris (int sprite)
	{
		Debris pObject = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);

		// Every debris piece raises the target player's screenShake to at least 10, and never
		// lowers a larger value.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
		
		// Pieces fan out by index. The base speed is -8 + (index + 0.5) * 16 / count, plus or
		// minus 8 of jitter. With 4 sprites the base speeds are -6, -2, 2 and 6.
		pObject.velocity.x = Random.Range(-8f, 8f) - 8f + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
		// The upward speed is 8 to 20, reduced by three quarters of the horizontal speed. A piece
		// thrown sideways at 8 loses 6 of its lift.
		pObject.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(pObject.velocity.x) * 0.75f;
		pObject.gravityStrength = -0.7f;
		pObject.debrisSprite = debrisSprites[sprite];
		pObject.playSound = false;
	}
}
