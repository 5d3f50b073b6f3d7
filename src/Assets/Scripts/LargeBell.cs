/*
 * Makes a bell that swings when struck and drops collectibles once. A hit comes either from
 * DamageCheck returning 2 or from an Explosion overlapping hbWeakpoint while invincibility is
 * spent. Either hit releases any crystals or petals and plays sfxHit on a child AudioSource that
 * Start creates, so Start must run before Update. Each frame Update moves the swing angle by
 * velocity.x, pulls it back toward zero, damps it, and brings it to rest.
 */
using UnityEngine;
using System;

// LargeBell: FPBaseEnemy
public class LargeBell : FPBaseEnemy {
	public static int classID;

	[Header("Bell Settings")]
	public bool containsCrystals = false;
	public bool containsPetals = false;

	[Header("Sfx Settings")]
	public AudioClip sfxHit;              // Sound when shot
	[HideInInspector]
	public AudioSource audioChannel;      // Audio source from other object (bellValve)

	void OnDrawGizmosSelected()
	{
		Vector3 p1;
		Vector3 p2;
		p1.z = 0;
		p2.z = 0;

		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);

			p1.x = this.transform.position.x + hbWeakpoint.left;
			p2.x = this.transform.position.x + hbWeakpoint.right;
			p1.y = this.transform.position.y + hbWeakpoint.top;
			p2.y = this.transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(p1, p2);

			p1.x = this.transform.position.x + hbWeakpoint.left;
			p2.x = this.transform.position.x + hbWeakpoint.right;
			p1.y = this.transform.position.y + hbWeakpoint.bottom;
			p2.y = this.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(p1, p2);

			p1.x = this.transform.position.x + hbWeakpoint.left;
			p2.x = this.transform.position.x + hbWeakpoint.left;
			p1.y = this.transform.position.y + hbWeakpoint.top;
			p2.y = this.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(p1, p2);

			p1.x = this.transform.position.x + hbWeakpoint.right;
			p2.x = this.transform.position.x + hbWeakpoint.right;
			p1.y = this.transform.position.y + hbWeakpoint.top;
			p2.y = this.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(p1, p2);
		}
	}

	// Use this for initialization
	void Start () {
		GameObject audioChannelObject = new GameObject ("BellAudioSource");
		audioChannelObject.transform.parent = this.gameObject.transform;
		audioChannel = audioChannelObject.AddComponent<AudioSource> ();

		base.Start ();

		classID = FPStage.RegisterObjectType (this.gameObject, this.GetType ().Name, 0);
		this.objectID = classID;
	}
	
	// Update is called once per frame
	void Update () {
		if (this.invincibility > 0.0f) {
			this.invincibility -= FPStage.deltaTime;
		}

		// This enemy does not hurt Milla via touch.
		health = 0.0f;

		switch (DamageCheck ()) {
		case 0:
			// No damage.
			break;
		case 1:
			// Airborne enemy.
			break;
		case 2:
			// Easy-kill enemy.

			if (containsCrystals) {
				Action_ReleaseCrystals ();
				// Clearing the flag makes each release happen once, however many hits follow.
				containsCrystals = false;
			}

			if (containsPetals) {
				Action_ReleasePetals ();
				containsPetals = false;
			}

			audioChannel.Stop ();
			audioChannel.PlayOneShot (sfxHit);
			break;
		case 3:
			// Normal enemy.
			break;
		default:
			// Death.
			break;
		}

		// angle changes by velocity.x × 0.3 per deltaTime unit, and the next lines push velocity.x
		// toward zero angle by 0.3 × deltaTime.
		this.angle += velocity.x * 0.3f * FPStage.deltaTime;

		if (this.angle > 0.0f) {
			velocity.x -= 0.3f * FPStage.deltaTime;
		} else if (this.angle < 0.0f) {
			velocity.x += 0.3f * FPStage.deltaTime;
		}

		// Past ±60 while still moving outward, the speed is zeroed so the pull turns the bell
		// back.
		if (this.angle > 60.0f && velocity.x > 0.0f || this.angle < -60.0f && velocity.x < 0.0f) {
			velocity.x = 0.0f;
		}

		// This 2% damping is applied once per frame and is not scaled by deltaTime.
		velocity.x *= 0.98f;

		// Small leftover motion is snapped to an exact rest so the bell stops drifting.
		if (this.angle > -1.0f && this.angle < 1.0f && Mathf.Abs (velocity.x) < 1.0f) {
			velocity.x = 0.0f;
			this.angle = 0.0f;
		}

		FPBaseObject currentObject = null;

		if (this.invincibility <= 0.0f) {
			while (FPStage.ForEach (Explosion.classID, ref currentObject) == true) {
				Explosion currentExplosion = (Explosion)currentObject;

				// Shortcut to OOBB between explosion and FPHitBox hbWeakpoint.
				if (FPCollision.CheckOOBB (this, this.hbWeakpoint, currentObject, currentExplosion.hbTouch)) {
					this.velocity.y = 4.5f;
					// Random.Range(0, 2) with ints returns 0 or 1, so the result is -6 or +6 and
					// the bell swings one way or the other.
					this.velocity.x = UnityEngine.Random.Range (0, 2) * 12 - 6;
					this.activationMode = FPActivationMode.ALWAYS_ACTIVE;

					if (containsCrystals) {
						Action_ReleaseCrystals ();
						containsCrystals = false;
					}

					if (containsPetals) {
						Action_ReleasePetals ();
						containsPetals = false;
					}

					audioChannel.Stop ();
					audioChannel.PlayOneShot (sfxHit);
					invincibility = 20.0f;
				}
			}
		}
		// Volume is reapplied every frame so it follows the saved sound setting.
		audioChannel.volume = FPSaveManager.volumeSfx;
	}

	// Function to release crystals when hit that the player can collect.
	void Action_ReleaseCrystals ()
	{
		// The angles are 235, 270 and 305, so three items are made and 340 ends the loop. At 270
		// the velocity is (0, -5). At 235 it is about (-2.87, -4.10). All spawn 120 units below
		// the bell.
		for (float angle = 235.0f; angle <= 305.0f; angle += 35.0f) {
			ItemCrystal newObject = (ItemCrystal)FPStage.CreateStageObject (ItemCrystal.classID, this.position.x, this.position.y - 120.0f);
			newObject.state = new FPObjectState (newObject.State_Released);
			newObject.velocity.x = Mathf.Cos (angle * Mathf.Deg2Rad) * 5.0f;
			newObject.velocity.y = Mathf.Sin (angle * Mathf.Deg2Rad) * 5.0f;
		}
	}

	// Function to release petals when hit that the player can collect.
	void Action_ReleasePetals ()
	{
		// This uses the same three-way spread as the crystals, with petals in their place.
		for (float angle = 235.0f; angle <= 305.0f; angle += 35.0f) {
			ItemPetal newObject = (ItemPetal)FPStage.CreateStageObject (ItemPetal.classID, this.position.x, this.position.y - 120.0f);
			newObject.state = new FPObjectState (newObject.State_Released);
			newObject.velocity.x = Mathf.Cos (angle * Mathf.Deg2Rad) * 5.0f;
			newObject.velocity.y = Mathf.Sin (angle * Mathf.Deg2Rad) * 5.0f;
		}
	}
}
