/*
 * Tumbles a 3D menu backdrop and cross-fades its child renderer's material colour through
 * colorList, stepping only after three accumulated units of running-stage time.
 */
using UnityEngine;

public class Background3D : MonoBehaviour {

	float rotationTimer;
	float rotation;

	Renderer objRenderer;

	float colorTimer;
	public Color[] colorList;

	public int currentColor;
	public int nextColor = 1;

	void Start () {
		objRenderer = GetComponentInChildren<Renderer>();
	}
	
	void Update () {
		if(FPStage.state == FPStageState.STATE_RUNNING) {
			rotationTimer += FPStage.deltaTime;
		}
		if(rotationTimer > 3f) {
			rotation += 3f;
			transform.rotation = Quaternion.Euler(rotation, rotation, -30f);

			rotationTimer -= 3f;

			// Ten 0.1 steps finish one fade, then both indices advance together, wrapping at
			// colorList.Length.
			colorTimer += 0.1f;
			if(colorTimer >= 1f) {
				colorTimer = 0f;
				currentColor = (currentColor + 1) % colorList.Length;
				nextColor = (nextColor + 1) % colorList.Length;
			}
			objRenderer.material.color = Color.Lerp(colorList[currentColor], colorList[nextColor], colorTimer);
		}
	}
}
