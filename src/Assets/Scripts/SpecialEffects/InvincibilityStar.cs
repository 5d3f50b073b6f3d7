/*
 * Circles a player at radius 40 around a point 4 units below them, advancing 10 degrees per unit
 * of stage time and dropping sparkles nearby. It removes itself when invincibility runs out or the
 * parent is gone. When descend is set it instead shrinks its radius and then rises above the
 * player until it is removed.
 */
using UnityEngine;

// A star orbiting around the player, indicating invincibility
public class InvincibilityStar : FPBaseObject
{
	public static int classID;
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public float rotation = 0;
	[HideInInspector]
	public bool descend;
	[HideInInspector]
	public float distance = 40;

	// Use this for initialization
	void Start ()
	{
		base.Start();
		
		// Register this type of object with the stage
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
	}
	
	public override void ObjectCreated ()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		distance = 40;
		descend = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(parentObject != null)
		{
			// Turn around!
			rotation += FPStage.deltaTime * 10;
			if(rotation >= 360)
			{
				rotation -= 360;
			}
			position.x = parentObject.position.x - Mathf.Cos(Mathf.Deg2Rad * rotation) * distance;
			position.y = (parentObject.position.y-4f) + Mathf.Sin(Mathf.Deg2Rad * rotation) * distance;
			
			// When descending, the star spirals in and then zips upwards
			if(descend)
			{
				distance -= 5*FPStage.deltaTime;
				// Once the radius passes zero, x uses a fixed radius of 24 and y rises by
				// distance² × 0.015: at −100 that is 150 units above the player, and removal comes
				// past −200.
				if(distance <= 0)
				{
					position.x = parentObject.position.x - Mathf.Cos(Mathf.Deg2Rad * rotation) * 24;
					position.y = parentObject.position.y + distance * distance  * 0.015f;
					if(distance < -200)
					{
						FPStage.DestroyStageObject(this);
					}
				}
				// Repeat(rotation/10, 5) < 1 holds while rotation mod 50 is below 10 (0–10, 50–60,
				// 100–110 degrees…), so sparkles come in bursts around the orbit.
				if(Mathf.Repeat((rotation/10), 5) < 1)
				{
					FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-5.0f, 5.0f), 
					                                           position.y + Random.Range(-5.0f, 5.0f));
				}
			}
			else
			{
				if(Mathf.Repeat((rotation/10), 5) < 1)
				{
					FPStage.CreateStageObject(Sparkle.classID, parentObject.position.x + Random.Range(-30.0f, 30.0f), 
					                                           (parentObject.position.y-4f) + Random.Range(-30.0f, 30.0f));
				}
				
				if(parentObject.invincibilityTime <= 0)
				{
					if(FPAudio.currentJingle == 0)
					{
						FPAudio.currentJingle = 0;
						FPAudio.StopJingle();
					}
					FPStage.DestroyStageObject(this);
				}
			}
		}
		else
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
