/*
 * Twinkles a background star: step drives a cosine that sets colour and alpha, and each wrap moves
 * the star to a random point 4 units from its start with a new base alpha.
 */
using UnityEngine;

public class BGStar : MonoBehaviour {

	float step;

	//Our sprite renderer
	private SpriteRenderer spriteRenderer;
	private Vector3 start;
	private float baseAlpha;

	// Use this for initialization
	void Start () {
		// Seeding the phase from position makes stars at different spots start at different points
		// in the cycle.
		step = (transform.position.x + Mathf.Cos(transform.position.y) * 360f) % 360f;
		spriteRenderer = GetComponent<SpriteRenderer>();
		start = transform.position;

		Vector3 buffer;
		buffer = transform.position;
		buffer.x += Mathf.Cos(step) * 4f;
		buffer.y += Mathf.Sin(step) * 4f;
		transform.position = buffer;

		baseAlpha = Random.Range(0.5f, 1f);
	}
	
	// Update is called once per frame
	void Update () {
		if(FPStage.state != FPStageState.STATE_PAUSED) {
			step += 4f * FPStage.deltaTime;

			// The wrap comes at 180 degrees, where the cosine is -1 and alpha is lowest, hiding
			// the jump; at 4 per unit one cycle takes 90 units.
			if(step >= 180) {
				step -= 360f;

				float newDir = Random.Range(0f, 360f);

				Vector3 newPos = start;
				newPos.x += Mathf.Cos(newDir) * 4f;
				newPos.y += Mathf.Sin(newDir) * 4f;
				transform.position = newPos;

				baseAlpha = Random.Range(0.5f, 1f);
			}

			float alpha = Mathf.Cos(Mathf.Deg2Rad * step);

			spriteRenderer.color = new Color(alpha * 1f, 0.65f + alpha * 0.35f, 0.75f + alpha * 0.25f, (0.5f + alpha * 1f) * baseAlpha);
		}
	}
}
