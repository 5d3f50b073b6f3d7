/*
 * One link of a Cocoon's chain, placed each frame by repeating the parent's pendulum formula with
 * its own segmentID as both radius (segmentID * 28) and phase lag (segmentID * 15 degrees). A
 * weak-point hit only swaps in the destroyed sprite and stops further damage, while the segment
 * keeps following the chain. When the parent sets releaseChildObjects, the segment takes a share
 * of the parent's velocity and drops the reference. On the next frame it enters State_Death and
 * falls until terrain contact breaks it into debris.
 */
using System;
using UnityEngine;

public class CocoonSegment : FPBaseEnemy
{
	public static int classID;
	
	/// <summary>
	/// Once this is null, CheckParent sets health to 0 and switches to State_Death, which
	/// Cocoon.SegmentCheck counts as a lost segment.
	/// </summary>
	[HideInInspector] public Cocoon parentObject;
	[HideInInspector] public int segmentID;

	private float offsetX;
	private float offsetY;

	private float flashTime;
	private bool flashing;
	
	[Header("Debris Sprites")]
	public Sprite destroyedSprite;
	public Sprite[] debrisSprites = new Sprite[4];

	[Header("Sfx Settings")] 
	public AudioClip sfxHit;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	private SpriteRenderer spriteRenderer;

	private void Start ()
	{
		state = new FPObjectState(State_Default);
		spriteRenderer = GetComponent<SpriteRenderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 128);
		objectID = classID;
	}

	private void Update ()
	{
		if (invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}
		
		if (state != null)
		{
			state();
		}
	}
	
	private void InteractWithObjects ()
	{
		switch (DamageCheck())
		{
			case 0:  /* NONE  */ break;

			case 1:  /* BLOCK */
				flashTime = 2.0f;
				FPAudio.PlaySfx(sfxHit);
				break;

			case 2:  /* WEAK  */
				flashTime = 2.0f;
				FPAudio.PlaySfx(sfxKO);
				spriteRenderer.sprite = destroyedSprite;
				FPStage.CreateStageObject(SmokeBlast.classID, transform.position.x, transform.position.y);
				state = new FPObjectState(State_Deactivated);
				break;

			// Freeze hits are ignored; segments have no frozen state.
			case 4:  /* FREEZE */ break;
		}
	}
	
	private void ShaderUpdate ()
	{
		if (this != null)
		{
			// The renderer is looked up every frame, and the material is changed only while one
			// exists.
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
			{
				flashTime -= FPStage.deltaTime;
				if (flashing == false)
				{
					GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing == true && GetComponentInParent<Renderer>() != null)
			{
				GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}
	
	private void CheckParent ()
	{
		if (parentObject != null)
		{
			// Segment 0 has radius 0 and so stays on the anchor.
			position.x = parentObject.startX + Mathf.Sin(Mathf.Sin((parentObject.swingOffset - (segmentID * 15.00f)) * Mathf.Deg2Rad) * Mathf.Deg2Rad * parentObject.swingIntensity) * segmentID * 28;
			position.y = parentObject.startY - Mathf.Cos(Mathf.Sin((parentObject.swingOffset - (segmentID * 15.00f)) * Mathf.Deg2Rad) * Mathf.Deg2Rad * parentObject.swingIntensity) * segmentID * 28;

			if (parentObject != null)
			{
				if (parentObject.releaseChildObjects)
				{
					// The velocity share grows down the chain: segment 3 gets 0.2 * 3 = 0.6 of the
					// parent's velocity.
					velocity.x = parentObject.velocity.x * segmentID * 0.2f;
					velocity.y = parentObject.velocity.y * segmentID * 0.2f;
					parentObject = null;
				}
			}
		}
		else
		{
			health = 0;
			state = new FPObjectState(State_Death);
		}
	}
	
	private void State_Default ()
	{
		CheckParent();
		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Keeps following the chain and flashing, but takes no further hits.
	/// </summary>
	private void State_Deactivated ()
	{
		CheckParent();
		ShaderUpdate();
	}

	private void State_Death ()
	{
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;

		if (FPCollision.CheckTerrainCircle(this, 24))
		{
			for (int d = 0; d < debrisSprites.Length; d++)
			{
				Action_Debris(d);
			}

			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			
			FPAudio.PlaySfx(sfxExplode);
		}

		ShaderUpdate();
	}
	
	private void Action_Debris (int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		debris.velocity.x = UnityEngine.Random.Range(-6f, 6f);
		// Each later sprite gets 3 more y speed, so with four sprites the ranges are 4–6, 7–9,
		// 10–12 and 13–15.
		debris.velocity.y = UnityEngine.Random.Range(4f, 6f) + (sprite * 3);
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
	}
}
