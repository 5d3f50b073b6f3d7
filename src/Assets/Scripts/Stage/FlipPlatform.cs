/*
 * Flips the platform when a player steps off it: while a player stands on it and it is tagged
 * "Terrain Platform" it shows the active sprite, and once they leave it rotates toward a new
 * target angle with the tag set to "Terrain None". When the angle reaches the target, the tag goes
 * back to "Terrain Platform" and the stop sound plays.
 */
using UnityEngine;

public class FlipPlatform : FPBaseObject {

	//Identify this object
	public static int classID;

	private Collider2D colliderFlipPlatform;

	[Header("Flip Platform Settings")]
	public Sprite inactiveSprite;
	public Sprite activeSprite;

	public float targetAngle;
	public float rotationSpeed = -5f;

	private bool weightAdded;
	private SpriteRenderer spriteRenderer;

	public AudioClip sfxPress;
	public AudioClip sfxRotate;
	public AudioClip sfxRotateStop;

	//Use this for initialization
	void Start () {
		colliderFlipPlatform = GetComponent<Collider2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		//Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}
	
	// Update is called once per frame
	void Update () {
        FPBaseObject playerObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref playerObject)) {
            FPPlayer player = (FPPlayer)playerObject;

			if(player.colliderGround == colliderFlipPlatform && tag == "Terrain Platform") {
				if(weightAdded == false) {
					weightAdded = true;
					this.spriteRenderer.sprite = activeSprite;
					FPAudio.PlaySfx(sfxPress);
				}
			}
			else {
				if(weightAdded == true) {
					weightAdded = false;

					this.spriteRenderer.sprite = inactiveSprite;
					// Alternates the resting angle. From 0 or 360 the target becomes 180; from 180
					// it becomes 360 when facing right, else 0.
					if(targetAngle == 0f || targetAngle == 360f) {
						targetAngle = 180f;
					}
					else if (this.direction == FPDirection.FACING_RIGHT) {
						targetAngle = 360f;
					}
					else {
						targetAngle = 0f;
					}
					// The sign follows the direction to the target. For example, with angle 0,
					// target 180 and speed -5, the speed becomes 5.
					rotationSpeed = (targetAngle > angle) ? Mathf.Abs(rotationSpeed) : -Mathf.Abs(rotationSpeed);

					this.tag = "Terrain None";

					FPAudio.PlaySfx(sfxRotate);
				}
			}
		}

		//Rotate the platform 180 degrees
		if(rotationSpeed > 0 && angle < targetAngle) {
			angle = Mathf.Min(angle + FPStage.deltaTime * rotationSpeed, targetAngle);
		}
		else if(rotationSpeed < 0 && angle > targetAngle) {
			angle = Mathf.Max(angle + FPStage.deltaTime * rotationSpeed, targetAngle);
		}
		else {
			// This branch also runs on every idle frame, so the tag check keeps the stop sound to
			// one play per rotation.
			if(this.tag != "Terrain Platform") {
				this.tag = "Terrain Platform";
				FPAudio.PlaySfx(sfxRotateStop);
			}
		}
	}
}
