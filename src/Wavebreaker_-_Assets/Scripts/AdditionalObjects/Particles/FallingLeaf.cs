/*
 * Leaf that drifts down while swaying and tilting, with its speed easing toward a steady fall; it
 * fades over its last 20 units of life and then removes itself.
 */
using UnityEngine;

public class FallingLeaf : FPBaseObject {
	[HideInInspector]
	public static int classID;

	//Internal
	[HideInInspector]
	private float initialX;
	[HideInInspector]
	public bool animationFinished;
	public float duration;
	public Vector2 floatingSpeed;
	public Sprite leafSprite;
	private float timer;
	private float offset;

	private void Start() {
		//Start values
		timer = 0.0f;
		offset = Random.Range(0f, 360f);

		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 128);
		objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		initialX = position.x;
		timer = 0.0f;
		offset = Random.Range(0f, 360f);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
	}

	private void Update() {
		timer += FPStage.deltaTime;

		//Update speed
		if (floatingSpeed.x < 0)
		{
			floatingSpeed.x = Mathf.Min(floatingSpeed.x + (0.05f * FPStage.deltaTime), 0.0f);
		}
		if (floatingSpeed.x > 0)
		{
			floatingSpeed.x = Mathf.Max(floatingSpeed.x - (0.05f * FPStage.deltaTime), 0.0f);
		}
		if (floatingSpeed.y < -2)
		{
			floatingSpeed.y = Mathf.Min(floatingSpeed.y + (0.10f * FPStage.deltaTime), -2f);
		}
		if (floatingSpeed.y > -2)
		{
			floatingSpeed.y = Mathf.Max(floatingSpeed.y - (0.10f * FPStage.deltaTime), -2f);
		}

		//Update position and sprite
		position.y += floatingSpeed.y;
		initialX += floatingSpeed.x;
		position.x = initialX + (Mathf.Sin((timer * 5 + offset) * Mathf.Deg2Rad) * 20);
		angle = (Mathf.Sin((timer * 5 + offset) * Mathf.Deg2Rad) * 30);

		//Transparency and destruction
		if (timer >= duration)
		{
			FPStage.DestroyStageObject(this);
		}
		else if (timer > duration - 20)
		{
			GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, (duration - timer) * 0.05f);
		}
	}
}
