/*
 * Rotates a bridge between its starting angle and that angle plus angleChange, toggling the target
 * each time the linked lever drops below its rest height. Update catches the press, eases angle
 * toward the target with growing steps and plays sfxMove every 8 units of stage time. On arrival
 * it plays sfxStop and starts an 8-unit countdown that ShaderUpdate turns into material flashes.
 */
using UnityEngine;

// Drawbridge: FPBaseObject
public class Drawbridge : FPBaseObject {
	public static int classID;

	[Header("Drawbridge Settings")]
	public DrawbridgeLever parentLever;   // What bar can trigger this drawbridge.

	public float angleChange;             // How much the bridge should rotate.

	// SFX Settings
	public AudioClip sfxMove;
	public AudioClip sfxStop;

	private bool trigger                 = false;
	private float startAngle             = 0;
	private float targetAngle            = 0;
	private float accel                  = 0.0f;
	private float sfxTimer               = 0.0f;

	// Flashing logic
	private float flashTime              = 0.0f;
	private bool  flashing               = false;
	private float invincibility          = 0.0f;

	// Use this for initialization
	private void Start () {
		startAngle = this.angle;
		targetAngle = this.angle;

		base.Start ();

		classID = FPStage.RegisterObjectType (this.gameObject, this.GetType ().Name, 0);
		this.objectID = classID;
	}

	// Visor flash effect!
	private void ShaderUpdate () {
		if (invincibility > 0.0f) {
			invincibility -= FPStage.deltaTime;
		}

		if (this != null) {
			if (flashTime > 0.0f) {
				flashTime -= FPStage.deltaTime;
				if (flashing == false) {
					this.GetComponentInParent<Renderer> ().material = Resources.Load<Material>("MatLowFlash");
					flashing = true;
				}
			} else if (flashing == true) {
				this.GetComponentInParent<Renderer> ().material = FPResources.material [0];
				flashing = false;
			}
		}
	}
	
	// Update is called once per frame
	private void Update () {
		// When the player is touching the parentLever (implemented in that script), raise or lower the bridge
		if (parentLever != null) {
			// Toggles only when the lever first drops; trigger stays set until the lever returns
			// to startY, so one press flips the target once.
			if (trigger == false && parentLever.position.y < parentLever.startY) {
				trigger = true;
				if (targetAngle == startAngle) {
					targetAngle = startAngle + angleChange;
				} else {
					targetAngle = startAngle;
				}
			} else if (trigger == true && parentLever.position.y >= parentLever.startY) {
				trigger = false;
			}
		}

		if (angle > targetAngle) {
			// accel grows every moving frame, so the bridge speeds up, and the clamp stops it
			// exactly on targetAngle.
			accel += FPStage.deltaTime * 0.2f;
			angle = Mathf.Max (this.angle - accel, targetAngle);

			sfxTimer += FPStage.deltaTime;
			if (sfxTimer > 8.0f) {
				sfxTimer -= 8.0f;
				FPAudio.PlaySfx (sfxMove);
			}
		} else if (angle < targetAngle) {
			accel += FPStage.deltaTime * 0.2f;
			angle = Mathf.Min (this.angle + accel, targetAngle);

			sfxTimer += FPStage.deltaTime;
			if (sfxTimer > 8.0f) {
				sfxTimer -= 8.0f;
				FPAudio.PlaySfx (sfxMove);
			}
		} else if (accel > 0.0f) {
			// Runs once per arrival, because accel is then zeroed.
			accel = 0.0f;
			FPAudio.PlaySfx (sfxStop);
			invincibility = 8.0f;
			flashing = false;
		} 

		// Repeat below 1 means flashes while the countdown is between 4 and 5 or below 1.
		if (invincibility > 0.0f && (Mathf.Repeat (invincibility, 4.0f)) < 1.0f) {
			flashTime = 2.0f;
		}

		ShaderUpdate ();
	}
}
