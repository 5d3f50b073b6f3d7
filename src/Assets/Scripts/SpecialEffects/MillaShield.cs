/*
 * Keeps a shield sprite in front of a player while they hold it, aimed along the player's angle
 * plus their special attack direction and mirrored when they face left. The first Update that sees
 * the player in the release or attack state fires once. A super shield bursts and pushes the
 * player back; otherwise a MillaCube is launched if cube energy remains. After firing, the shield
 * stops re-aiming but keeps following the player until its animation nearly ends.
 */
using UnityEngine;

// The shield that the player makes when preparing to fire
public class MillaShield : FPBaseObject
{
	public static int classID;
	public float xOffset = 48f;
	public float yOffset;
	public float zOffset;
	public FPHitBox hbAttack;
	public FPHitBox hbBlock;
	[HideInInspector]
	public float attackEnemyInvTime = 5;
	public float attackPower;
	public float shotVelocity;
	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public FPPlayer parentObject;
	Vector3 origin;
	float originAngle = 0;
	/// <summary>
	/// Set true by the firing step and cleared only in ObjectCreated, so each shield fires at most
	/// once.
	/// </summary>
	bool isShooting;
	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public Animator animator;
	public bool superShield;
	public AudioClip sfxCube;
	public AudioClip sfxBurst;
	public AudioClip sfxBlock;
	
	/// <summary>
	/// Outlines the attack and block hitboxes in the editor, offset from the transform position,
	/// both in the same dark red.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Vector3 start;
		Vector3 end;
		
		start.z = 0;
		end.z = 0;
		
		if(hbAttack.visible)
		{
			Gizmos.color = new Color(0.75f,0,0, 1);
			
			// Top
			start.x = transform.position.x + hbAttack.left;
			end.x = transform.position.x + hbAttack.right;
			start.y = transform.position.y + hbAttack.top;
			end.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(start, end);
			
			// Bottom
			start.x = transform.position.x + hbAttack.left;
			end.x = transform.position.x + hbAttack.right;
			start.y = transform.position.y + hbAttack.bottom;
			end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
			
			// Left
			start.x = transform.position.x + hbAttack.left;
			end.x = transform.position.x + hbAttack.left;
			start.y = transform.position.y + hbAttack.top;
			end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
			
			// Right
			start.x = transform.position.x + hbAttack.right;
			end.x = transform.position.x + hbAttack.right;
			start.y = transform.position.y + hbAttack.top;
			end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
		}
		
		if(hbBlock.visible)
		{
			Gizmos.color = new Color(0.75f,0,0, 1);
			
			// Top
			start.x = transform.position.x + hbBlock.left;
			end.x = transform.position.x + hbBlock.right;
			start.y = transform.position.y + hbBlock.top;
			end.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(start, end);
			
			// Bottom
			start.x = transform.position.x + hbBlock.left;
			end.x = transform.position.x + hbBlock.right;
			start.y = transform.position.y + hbBlock.bottom;
			end.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(start, end);
			
			// Left
			start.x = transform.position.x + hbBlock.left;
			end.x = transform.position.x + hbBlock.left;
			start.y = transform.position.y + hbBlock.top;
			end.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(start, end);
			
			// Right
			start.x = transform.position.x + hbBlock.right;
			end.x = transform.position.x + hbBlock.right;
			start.y = transform.position.y + hbBlock.top;
			end.y = transform.position.y + hbBlock.bottom;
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
	
	/// <summary>
	/// Clears parentObject, so the spawner has to assign it afterwards; a shield still without a
	/// parent is removed in its next Update.
	/// </summary>
	public override void ObjectCreated ()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		parentObject = null;
		isShooting = false;
		animationFinished = false;
	}
	
	/// <summary>
	/// When the player uses rotation, (xOffset, yOffset) is rotated by originAngle before being
	/// added to origin: at 90 degrees the default (48, 0) becomes (0, 48). Results are floored to
	/// whole units. Needs a non-null parentObject and an origin already set by Update.
	/// </summary>
	public void setPos()
	{
		Vector3 pos;
		
		if(parentObject.useRotation)
		{
			Quaternion r = Quaternion.Euler(0f, 0f, originAngle);
			Vector2 o;
			o.x = xOffset;
			o.y = yOffset;
			o = r * o;
			
			pos.x = Mathf.Floor(origin.x + o.x);
			pos.y = Mathf.Floor(origin.y + o.y);
		}
		else
		{
			pos.x = Mathf.Floor(origin.x + xOffset);
			pos.y = Mathf.Floor(origin.y + yOffset);
		}

		pos.z = origin.z + zOffset;
		
		position = (Vector2)(pos);
	}
	
	public void Action_PlaySound(AudioClip sfxClip)
	{
		if(sfxClip == null)
		{
			return;
		}
		// Unity's overloaded equality makes this true once the object has been destroyed, so a
		// late call plays nothing.
		if(this == null)
		{
			return;
		}

		FPAudio.PlaySfx(sfxClip);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(parentObject != null)
		{
			if(!isShooting)
			{
				// Follow the player
				if(parentObject.direction == FPDirection.FACING_RIGHT)
				{
					originAngle = parentObject.angle + parentObject.specialAttackDirection;
					angle = parentObject.angle + parentObject.specialAttackDirection;
					scale.y = 1f;
				}
				else
				{
					// Facing left mirrors the aim: a special attack direction of 30 gives 30
					// facing right and 150 facing left, and scale.y −1 flips the sprite vertically
					// to match.
					originAngle = parentObject.angle + (180-parentObject.specialAttackDirection);
					angle = parentObject.angle + (180-parentObject.specialAttackDirection);
					scale.y = -1f;
				}
				
				// Knockback has length attackPower + 3 along the aim; attackPower 5 at angle 0
				// gives (8, 0).
				attackKnockback.x = Mathf.Cos( Mathf.Deg2Rad * angle) * (attackPower + 3f);
				attackKnockback.y = Mathf.Sin( Mathf.Deg2Rad * angle) * (attackPower + 3f);
				
				// Shoot if the player is shooting
				if(parentObject.state == parentObject.State_Milla_ShieldRelease ||
					parentObject.state == parentObject.State_Milla_Attack)
				{
					isShooting = true;
					
					if(superShield)
					{
						animator.Play("SuperShieldBurst");
						FPAudio.PlaySfx(sfxBurst);
						
						// The recoil is subtracted, pushing the player against the aim. On the
						// ground only the horizontal part goes to groundVel, while the vertical
						// part always goes to velocity.y.
						if(parentObject.onGround)
						{
							parentObject.groundVel -= attackKnockback.x;
						}
						else
						{
							parentObject.velocity.x -= attackKnockback.x;
                        }
						parentObject.velocity.y -= attackKnockback.y;
					}
					else if(parentObject.millaCubeEnergy > 0)
					{
						animator.Play("Shoot");
						// Any positive energy allows a shot, and each shot costs 10.
						parentObject.millaCubeEnergy -= 10;
						
						MillaCube p = (MillaCube)FPStage.CreateStageObject(MillaCube.classID, position.x, position.y);
						p.parentObject = parentObject;
						p.velocity.x = Mathf.Cos( Mathf.Deg2Rad * angle) * shotVelocity;
						p.velocity.y = Mathf.Sin( Mathf.Deg2Rad * angle) * shotVelocity;
						// Integer Random.Range excludes its upper bound, so the cube starts at 0,
						// 90 or 180 degrees.
						p.angle = UnityEngine.Random.Range(0, 3)*90;
						
						FPAudio.PlaySfx(sfxCube);
					}
					else
					{
						animator.Play("Shoot");
					}
				}
				else
				{
					// While the burst animation plays, the shield outlives the shield state and is
					// removed early only if the player is hurt or knocked out.
					if(superShield && animator.GetCurrentAnimatorStateInfo(0).IsName ("SuperShieldBurst"))
					{
						if(parentObject.state == parentObject.State_Hurt ||
						   parentObject.state == parentObject.State_KO)
						{
							FPStage.DestroyStageObject(this);
						}
					}
					else
					{
						// Or destroy it if the player decides to not shoot
						if(parentObject.state != parentObject.State_Milla_Shield)
						{
							FPStage.DestroyStageObject(this);
						}
					}
				}
			}
			
			// The origin is refreshed each frame 8 units above the player, even after firing,
			// while the aim stays as it was when the shot was fired.
			origin = new Vector2(parentObject.position.x, parentObject.position.y + 8);
			
			setPos();
		}
		else
		{
			// If something goes wrong, just wipe it from play
			FPStage.DestroyStageObject(this);
		}
		
		// Destroy the object when the animation is done
		if(animationFinished)
		{
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
			{
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
