/*
 * Runs a short shockwave that damages any player whose touch hitbox overlaps its own and spawns a
 * hit spark at each hit. It destroys itself once animationFinished is set. Start registers the
 * type with FPStage. ObjectCreated restarts the animation and enables the hitbox.
 * OnDrawGizmosSelected outlines the hitbox in the editor.
 */
using UnityEngine;

public class SmallShockwave : FPBaseObject
{
	public static int classID;
	[HideInInspector]
	public bool animationFinished;
	public FPHitBox hbTouch;
	Animator animator;
	
	void OnDrawGizmosSelected()
	{
		Vector3 start;
		Vector3 end;
		
		start.z = 0;
		end.z = 0;
		
		// The hitbox extents are offsets from the object's world position, so each edge is drawn
		// at that position plus left, right, top or bottom.
		if(hbTouch.visible)
		{
			Gizmos.color = new Color(0.75f,0,0, 1);
			
			// Top
			start.x = transform.position.x + hbTouch.left;
			end.x = transform.position.x + hbTouch.right;
			start.y = transform.position.y + hbTouch.top;
			end.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(start, end);
			
			// Bottom
			start.x = transform.position.x + hbTouch.left;
			end.x = transform.position.x + hbTouch.right;
			start.y = transform.position.y + hbTouch.bottom;
			end.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
			
			// Left
			start.x = transform.position.x + hbTouch.left;
			end.x = transform.position.x + hbTouch.left;
			start.y = transform.position.y + hbTouch.top;
			end.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
			
			// Right
			start.x = transform.position.x + hbTouch.right;
			end.x = transform.position.x + hbTouch.right;
			start.y = transform.position.y + hbTouch.top;
			end.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator>();
		animationFinished = false;
		base.Start();
		
		// Register this type of object with the stage
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
	}
	
	public override void ObjectCreated ()
	{
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Start the animation
		animator.Play ("SmallShockwave", -1, 0f);
		
		hbTouch.enabled = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Hurt players
		FPBaseObject obj = null;
		while(FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			FPPlayer player = (FPPlayer)obj;
			if(FPCollision.CheckOOBB(this, hbTouch, obj, player.hbTouch))
			{
				// Damage builds up on every frame of overlap while the player's invincibility time
				// is zero or less.
				if(player.invincibilityTime <= 0)
				{
					// The spark is placed a third of the way from the shockwave toward the player,
					// at (player + 2*shockwave)/3, then jittered by up to 20 units per axis. For
					// example, shockwave x 0 and player x 90 give 30 before jitter.
					player.healthDamage += 0.5f;
					
					// Make a sparkle
					FPStage.CreateStageObject(HitSpark.classID, 
										(player.position.x + this.position.x * 2) * 0.33333333333f + 
							            Random.Range(-20f, 20f), 
							            (player.position.y + this.position.y * 2) * 0.33333333333f + 
							            Random.Range(-20f, 20f));
					
				}
			}
		}
		
		// Destroy the object when the animation is done
		if(animationFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
