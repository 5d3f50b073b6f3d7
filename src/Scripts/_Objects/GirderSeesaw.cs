/*
 * Tilts a seesaw by the weighted positions of the players standing on it. Each frame it adds up a
 * push from every player whose ground collider is this one. It updates and caps a rotation speed
 * and adds that speed, scaled by deltaTime, to angle. The angle is wrapped into 0 to 360 and can
 * be limited to plus or minus maxAngle.
 */
using UnityEngine;

public class GirderSeesaw : FPBaseObject
{
	public static int classID;

	Collider2D colliderSeesaw;
	float rotationSpeed;
	public float maxAngle = -1;
	
	void Start ()
	{
		colliderSeesaw = GetComponent<Collider2D>();
		
		base.Start();

		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}
	
	void Update ()
	{
		FPBaseObject cPlayer = null;
		FPPlayer pPlayer;
		float cTip = 0;
		
		while (FPStage.ForEach(FPPlayer.classID, ref cPlayer))
		{
			pPlayer = (FPPlayer)cPlayer;
			
			if (pPlayer.colliderGround == colliderSeesaw)
			{
				// Players further from the centre push harder and in the opposite sign. For
				// example, 100 units to the right adds -0.01.
				cTip += (pPlayer.position.x - position.x) * -0.0001f;
				pPlayer.mustRotate = true;
			}
		}
		if (cTip == 0)
		{
			// With no one standing on it, the speed decays by 1.5% each frame.
			rotationSpeed *= 0.985f;
		}
		else
		{
			rotationSpeed += cTip;
		}
		
		if (rotationSpeed < -3f)
		{
			rotationSpeed = -3f;
		}
		if (rotationSpeed > 3f)
		{
			rotationSpeed = 3.0f;
		}
		
		angle += rotationSpeed * FPStage.deltaTime;
		if (angle > 360)
		{
			angle -= 360f;
		}
		if (angle < 0)
		{
			angle += 360f;
		}
		
		// A negative maxAngle turns the limit off. With maxAngle 30, angles are held to 0–30 on
		// one side and 330–360 on the other, and the speed drops to zero at either stop.
		if (maxAngle >= 0)
		{
			if (angle < 180 && angle > maxAngle)
			{
				angle = maxAngle;
				rotationSpeed = 0;
			}
			if (angle > 180 && angle < 360 - maxAngle)
			{
				angle = 360 - maxAngle;
				rotationSpeed = 0;
			}
		}
	}
}
