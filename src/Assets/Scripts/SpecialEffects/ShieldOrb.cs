/*
 * Hovers beside a player as part of their shield. For its first 30 units of stage time it eases
 * toward a point 60 units above spawnLocation, or toward the player if spawnLocation is null.
 * Afterwards it floats 40 units ahead on the facing side, or right above the player while they are
 * Rolling, bobbing by up to 4 units. After that first phase it bursts and removes itself when
 * shieldHealth reaches zero or another orb with the same parent is found.
 */
using UnityEngine;

public class ShieldOrb : FPBaseObject
{
	public static int classID;
	[HideInInspector]
	public int shotsLeft;
	[HideInInspector]
	public FPBaseObject spawnLocation;
	[HideInInspector]
	public FPPlayer parentObject;
	float targetX;
	float targetY;
	float floatStep = 0;
	// Projectile
	Vector3 projectileOrigin;
	bool shotFired;
	float returnTimer = 0;
	float energy;
	[HideInInspector]
	public Animator animator;
	
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		base.Start();
		
		// Register this type of object with the stage
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 16);
		objectID = classID;
	}
	
	public override void ObjectCreated ()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		returnTimer = 30;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(parentObject != null)
		{
			// Generic variables
			float targetX;
			float targetY;
			if(spawnLocation != null)
			{
				targetX = spawnLocation.position.x;
				targetY = spawnLocation.position.y + 60;
			}
			else
			{
				targetX = parentObject.position.x;
				targetY = parentObject.position.y;
			}
			
			// The sprite faces the player: scale.x is −1 when the orb is to the player's right.
			if(position.x > parentObject.position.x)
			{
				scale.x = -1f;
			}
			else
			{
				scale.x = 1f;
			}
			
			// Set the target position
			if(returnTimer > 0)
			{
				returnTimer -= FPStage.deltaTime;
				this.targetX = targetX;
				this.targetY = targetY;
			}
			else
			if(parentObject.direction == FPDirection.FACING_RIGHT)
			{
				// If the character is rolling, stay above them
				if(parentObject.currentAnimation == "Rolling")
				{
					this.targetX = parentObject.position.x;
				}
				else
				{
					this.targetX = parentObject.position.x + 40f;
				}
				this.targetY = parentObject.position.y + 16f + Mathf.Sin(Mathf.Deg2Rad*floatStep)*4f;
			}
			else
			{
				// If the character is rolling, stay above them
				if(parentObject.currentAnimation == "Rolling")
				{
					this.targetX = parentObject.position.x;
				}
				else
				{
					this.targetX = parentObject.position.x - 40f;
				}
				this.targetY = parentObject.position.y + 24f + Mathf.Sin(Mathf.Deg2Rad*floatStep)*4f;
			}
			// floatStep gains 2 degrees per unit of time, so one full bob takes 180 units.
			floatStep += FPStage.deltaTime * 2f;
			if(floatStep >= 360)
			{
				floatStep -= 360;
			}
			
			// Move towards the target
			position.x = (position.x * 4  + this.targetX)/5f;
			position.y = (position.y * 4  + this.targetY)/5f;
			
			// If the shield is depleted, spawn an effect and delete itself
			if(returnTimer <= 0)
			{
				if(parentObject.shieldHealth <= 0)
				{
					WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
					burst.scale.x = 1f;
					burst.scale.y = 1f;
					FPStage.DestroyStageObject(this);
				}
			}
		
			// A freshly created orb still has its 30-unit return timer running and skips this
			// check, so an older orb sharing the parent is the one that bursts when it finds the
			// new one.
			if(returnTimer <= 0)
			{
				FPBaseObject obj = null;
				while(FPStage.ForEach(classID, ref obj))
				{
					ShieldOrb orb = (ShieldOrb)obj;
					if(orb != this)
					if(orb.parentObject == parentObject)
					{
						WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
						burst.scale.x = 1f;
						burst.scale.y = 1f;
						FPStage.DestroyStageObject(this);
					}
				}
			}
		}
		else
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
