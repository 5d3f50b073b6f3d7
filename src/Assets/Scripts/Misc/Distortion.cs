using UnityEngine;

/// <summary>
/// Scrolls a mesh leftward at 2 units per time unit relative to the camera's left edge, looping
/// every 640 units.
/// </summary>
public class Distortion : MonoBehaviour 
{
	public FPCamera targetCamera;
	MeshRenderer meshRenderer;
	float startX;
	float offset = 0;
	// Use this for initialization
	void Start () 
	{
		meshRenderer = GetComponent<MeshRenderer>();
		startX = transform.position.x;
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.position = new Vector3(targetCamera.left + startX - offset, transform.position.y, transform.position.z);
		meshRenderer.sortingOrder = 12;
		offset += 2 * FPStage.deltaTime;
		// Wrapping at 640 keeps the offset bounded and makes the scroll repeat seamlessly.
		if (offset >= 640)
			offset -= 640;
	}
}
