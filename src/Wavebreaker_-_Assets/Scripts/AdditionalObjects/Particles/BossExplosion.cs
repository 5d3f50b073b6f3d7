/*
 * Explosion sprite kept centred horizontally on the stage camera that stretches vertically from
 * zero until duration passes, then fades and destroys its GameObject 50 units later; it is a plain
 * MonoBehaviour, not a registered stage object.
 */
using UnityEngine;

public class BossExplosion : MonoBehaviour
{
	//Settings
	[Header("Explosion Settings")]
	public float transparency;
	public float duration;

	//Private
	private float scale;
	private float genericTimer;
	private SpriteRenderer spriteRenderer;

	private void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	private void Update()
	{
		transform.position = new Vector3((int)((FPCamera.stageCamera.left + FPCamera.stageCamera.right) * 0.5f), transform.position.y, transform.position.z);
		transform.localScale = new Vector3(transform.localScale.x, scale, transform.localScale.z);
		spriteRenderer.color = new Color(1, 1, 1, transparency);
		genericTimer += FPStage.deltaTime;

		if (genericTimer > duration)
		{
			transparency = Mathf.Max(transparency - 0.02f, 0);
			if (genericTimer > duration + 50)
			{
				Destroy(gameObject);
			}
		}
		else
		{
			// Growth per unit of deltaTime starts at 0.1 and reaches its cap of 0.5 once
			// genericTimer hits 10.
			scale += (0.1f + Mathf.Min(genericTimer * 0.04f, 0.4f)) * FPStage.deltaTime;
		}
	}
}
