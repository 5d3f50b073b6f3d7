using UnityEngine;

// The boss's health display, on the boss's own object: it stays off screen until the fight starts (MoveIn).
public class FPBossHud : MonoBehaviour
{
	public float offScreenOffset = 96f;
	public bool movingIn;

	public void MoveIn()
	{
		movingIn = true;
	}

	void Update()
	{
		if (movingIn && offScreenOffset > 0)
			offScreenOffset = Mathf.Max(offScreenOffset - 8f * FPStage.deltaTime, 0f);
	}
}
