/*
 * Shows the ready sprite until Go is called, then shows the go sprite, slides it right after 30
 * time units and destroys it after 50.
 */
using UnityEngine;

public class Ready : MonoBehaviour
{
	public Sprite spriteReady;
	public Sprite spriteGo;

	SpriteRenderer spriteRenderer;

	float timer;

	// Use this for initialization
	void Start ()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = spriteReady;
		timer = 0;
	}

	public void Go()
		{
		spriteRenderer.sprite = spriteGo;
		// Moving timer off zero is what makes Update start counting.
		timer += FPStage.deltaTime;
		}
	
	// Update is called once per frame
	void Update ()
		{
		if (timer > 0)
			{
			timer += FPStage.deltaTime;
			}

		// Sliding is skipped while the stage is paused.
		if (timer > 30 && FPStage.state != FPStageState.STATE_PAUSED)
			{
			transform.position = new Vector3(transform.position.x + 24, transform.position.y, transform.position.z);
			}
		
		if (timer > 50)
			{
			Destroy(gameObject);
			}
		}
}
