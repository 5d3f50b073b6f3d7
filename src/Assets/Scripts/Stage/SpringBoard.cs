/*
 * A seesaw that spins when players land on it and launches those standing on its raised side.
 * Landing speed, capped at 12 and scaled by distance from the pivot, feeds rotationSpeed, while
 * damping and a pull toward angle 0 settle it each frame.
 */
using UnityEngine;

public class SpringBoard : FPBaseObject {

	//Identify this object
	public static int classID;

	private Collider2D colliderSeesaw;

	private float rotationSpeed;

	//Use this for initialization
	void Start () {
		colliderSeesaw = GetComponent<Collider2D>();

		//Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}
	
	// Update is called once per frame
	void Update () {
		FPBaseObject playerObject = null;
		FPPlayer player;
		float newRotationSpeed = 0f;

		while (FPStage.ForEach(FPPlayer.classID, ref playerObject)) {
			player = (FPPlayer)playerObject;

			if(player.colliderGround == colliderSeesaw) {
				if(player.onGround == true && player.prevVelocity.y < 0) {
					if(direction == FPDirection.FACING_RIGHT) {
						// The distance factor reaches 1 at 50 units; landing at -12 that far out
						// adds -12 * 0.25 * 1 = -3 when facing right.
						rotationSpeed += Mathf.Max(player.prevVelocity.y, -12) * 0.25f * Mathf.Min(Mathf.Abs(player.position.x - position.x) * 0.02f, 1f);
					}
					else {
						rotationSpeed -= Mathf.Max(player.prevVelocity.y, -12) * 0.25f * Mathf.Min(Mathf.Abs(player.position.x - position.x) * 0.02f, 1f);
					}
				}

				if(player.onGround == true) {
					// Launch speed is 5 + 12 times the distance factor, from 5 at the pivot to 17
					// at 50 units or more.
					if((direction == FPDirection.FACING_RIGHT && angle > 0 && rotationSpeed > 2) || (direction == FPDirection.FACING_LEFT && angle < 0 && rotationSpeed < -2)) {
						player.velocity.y = 5 + 12 * Mathf.Min(Mathf.Abs(player.position.x - position.x) * 0.02f, 1f);
						player.onGround = false;
						player.groundAngle = 0f;
						player.skidTimer = 0f;
						player.pushTimer = 0f;
						player.SetPlayerAnimation("Spring", 0f, 0f);
					}
				}
			}
		}

		rotationSpeed += newRotationSpeed;
		angle += rotationSpeed * FPStage.deltaTime;
		rotationSpeed *= 0.95f;
		// On the tilted side the speed is damped twice, to about 0.9025 per frame.
		if(direction == FPDirection.FACING_RIGHT && angle > 0f || direction == FPDirection.FACING_LEFT && angle < 0f) {
			rotationSpeed *= 0.95f;
		}

		// Pulls toward level by 5% of the angle each frame, so an angle of 10 takes 0.5 off
		// rotationSpeed.
		if(angle < 0f) {
			rotationSpeed += Mathf.Max(0f, angle * -0.05f);
		}
		else if(angle > 0f) {
			rotationSpeed -= Mathf.Max(0f,angle * 0.05f);
		}
	}
}
