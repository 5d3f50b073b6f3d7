/*
 * A decorative flower that spins continuously, easing its speed toward a randomly chosen resting
 * speed and spinning faster when a player brushes past. Update re-rolls that resting speed
 * periodically, eases toward it, adds player boosts, then applies the angle.
 */
using UnityEngine;

public class SpinningFlower : FPBaseObject 
{
	public static int classID;

	public FPHitBox hbTouch;
	private float spinSpeed;
	private float minSpeed;

	private float speedChangeTimer;


	void Start () 
	{
		minSpeed = Random.Range(1.0f, 3.0f);
		// The timer starts between 0 and 30, so the first re-roll comes after 60 to 90 time units.
		speedChangeTimer = Random.Range(0.0f, 30.0f);

		//Register
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	void Update () 
	{
		speedChangeTimer += FPStage.deltaTime;
		if(speedChangeTimer > 90.0f)
		{
			speedChangeTimer = Random.Range(0.0f, 30.0f);
			minSpeed = Random.Range(1.0f, 3.0f);
		}

		if(spinSpeed > minSpeed)
		{
			// Eases at 0.05 per time unit, clamped so it never overshoots minSpeed.
			spinSpeed = Mathf.Max(spinSpeed - 0.05f * FPStage.deltaTime, minSpeed);
		}
		else if(spinSpeed < minSpeed)
		{
			spinSpeed = Mathf.Min(spinSpeed + 0.05f * FPStage.deltaTime, minSpeed);
		}

		angle += spinSpeed * FPStage.deltaTime;

		//Check if player utilizes spin boost.
		FPBaseObject foreachObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref foreachObject))
		{
			FPPlayer targetPlayer;
			targetPlayer = (FPPlayer) foreachObject;

			if(FPCollision.CheckOOBB(this, hbTouch, foreachObject, targetPlayer.hbTouch))
			{
				// Boosts only a flower slower than the player's summed speed. With spinSpeed 2 and
				// velocity (6,-4), 10 > 2, so spinSpeed becomes min(2+1+5, 15) = 8.
				if(spinSpeed < Mathf.Abs(targetPlayer.velocity.x) + Mathf.Abs(targetPlayer.velocity.y))
				{
					spinSpeed = Mathf.Min(spinSpeed + 1 + (Mathf.Abs(targetPlayer.velocity.x) + Mathf.Abs(targetPlayer.velocity.y))*0.5f, 15.0f);
				}
			}
		}


		if(useRotation) 
		{
			transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
		}
	}

}
