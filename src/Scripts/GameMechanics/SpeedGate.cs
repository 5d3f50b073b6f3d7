/*
 * A bonus ring of orbs. Update places the orbs on a spinning ellipse every frame. On its first
 * idle frame the gate spawns its orb instances, then checks each player's touch box. A touch
 * flashes the orbs, plays the gate sound and jingle, sets that player's bonusBarTimer to 100 and
 * switches to State_Collected. That state shrinks the ellipse, then destroys the orbs and the gate
 * after 40 time units.
 */
using UnityEngine;

public class SpeedGate : FPBaseObject {
	public static int classID = -1;
	public FPObjectState state;

	public float gateWidth;
	public float gateHeight;
	public FPChildSprite[] childOrbs;
	public Sprite[] orbSprites;
	public Sprite flashSprite;
	private bool createObjects;

	private float spinTimer;
	private float genericTimer;

	public FPHitBox hbTouch;

	[HeaderAttribute("Sfx Settings")]
	public AudioClip sfxGate;
	public AudioClip bgmSpeedGate;

	/// <summary>
	/// Editor-only: draws the four edges of hbTouch in dark red around the transform.
	/// </summary>
	void OnDrawGizmosSelected () {
		Vector3 lineStart = new Vector3();
		Vector3 lineEnd = new Vector3();

		if (hbTouch.visible) {
			Gizmos.color = new Color(0.75f, 0, 0, 1);

			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine (lineStart, lineEnd);

			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.bottom;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (lineStart, lineEnd);

			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.left;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (lineStart, lineEnd);

			lineStart.x = transform.position.x + hbTouch.right;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (lineStart, lineEnd);
		}
	}

	void Start () {
		// The gate's own transform is collapsed to zero size; the orbs are separate instantiated
		// objects.
		transform.localScale = new Vector3(0, 0 ,1);

		state = State_Idle;

		base.Start ();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType ().Name, 0);
		objectID = classID;
	}

	void Update () {
		if (state != null) {
			state ();
		}

		for (int i = 0; i < childOrbs.Length; i++) {
			// Orb i sits at angle spinTimer + i·360/n on an ellipse with radii gateWidth and
			// gateHeight. With 4 orbs and spinTimer 0, they sit at 0, 90, 180 and 270 degrees.
			childOrbs[i].xOffset = Mathf.Cos(Mathf.Deg2Rad * (spinTimer + ((360f / childOrbs.Length) * i))) * gateWidth;
			childOrbs[i].yOffset = Mathf.Sin(Mathf.Deg2Rad * (spinTimer + ((360f / childOrbs.Length) * i))) * gateHeight;

			// The cosine of the angle gives depth. Scale runs from 0.5 at the back to 1 at the
			// front, and the sorting order runs from 0 to 4, so nearer orbs draw on top.
			childOrbs[i].transform.localScale = new Vector3(Mathf.Cos(Mathf.Deg2Rad * (spinTimer + ((360f / childOrbs.Length) * i))) * 0.25f + 0.75f, Mathf.Cos(Mathf.Deg2Rad * (spinTimer + ((360f / childOrbs.Length) * i))) * 0.25f + 0.75f, 1);
			
			SpriteRenderer tempSprRend = childOrbs[i].GetComponent<SpriteRenderer>();
			tempSprRend.sortingOrder = (int)(Mathf.Cos(Mathf.Deg2Rad * (spinTimer + ((360f / childOrbs.Length) * i))) * 2f + 2f);
			// orbSprites needs at least as many entries as childOrbs.
			tempSprRend.sprite = orbSprites[i];
		}
		
		// Spins 2 degrees per time unit and wraps below 360.
		spinTimer += FPStage.deltaTime * 2;
		if (spinTimer >= 360) {
			spinTimer -= 360;
		}
	}

	void State_Idle() {
		// Runs once; each prefab reference in the array is replaced by its instance, parented to
		// this gate.
		if (!createObjects) {
			for (int i = 0; i < childOrbs.Length; i++) {
				childOrbs[i] = (FPChildSprite)Instantiate(childOrbs[i]);
	    		childOrbs[i].parentObject = this;
			}

			createObjects = true;
		}

		FPBaseObject player = null;
		while (FPStage.ForEach (FPPlayer.classID, ref player)) {
			FPPlayer tempPlayer = (FPPlayer)player;
			// After a collection in this loop, no further player can collect again.
			if (state == State_Idle) {
				if (FPCollision.CheckOOBB (this, hbTouch, player, tempPlayer.hbTouch)) {
					//Collision
					for (int i = 0; i < childOrbs.Length; i++) {
						SpriteRenderer tempSprRend = childOrbs[i].GetComponent<SpriteRenderer>();
						tempSprRend.sprite = flashSprite;
					}

					FPAudio.PlaySfx(sfxGate);
					FPAudio.PlayJingle(bgmSpeedGate);
					FPAudio.currentJingle = (int)FPAudio.AUD_JINGLE.SPEEDGATE;
					state = State_Collected;
					tempPlayer.bonusBarTimer = 100;
				}
			}
		}
	}

	void State_Collected() {
		// Height shrinks twice as fast as width.
		gateWidth -= 6 * FPStage.deltaTime;
		gateHeight -= 12 * FPStage.deltaTime;
		genericTimer += FPStage.deltaTime;

		if (genericTimer > 40) {
			for (int i = 0; i < childOrbs.Length; i++) {
				// The orbs are independent objects, so they are destroyed explicitly before the
				// gate.
				Destroy(childOrbs[i].gameObject);
			}

			FPStage.DestroyStageObject(this);
		}
	}
}
