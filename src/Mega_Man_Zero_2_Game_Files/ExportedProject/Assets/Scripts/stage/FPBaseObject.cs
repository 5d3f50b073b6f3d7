/*
 * Mirrors a 2D position, scale and angle onto the Unity transform once per frame, after all Update
 * calls. Start seeds the position from the transform and sets unit scale; LateUpdate then either
 * writes these fields to the transform or, when float positions are allowed, reads the transform
 * back into them.
 */
using System;
using UnityEngine;

public class FPBaseObject : MonoBehaviour
{
    [Header("Object Draw Settings")]
	public bool useScaling = false;
	public bool useRotation = false;
	public bool allowFloatPositions = false;
	public FPDirection direction;
	
    [HideInInspector] public Vector2 position;
    [HideInInspector] public Vector2 velocity;
    [HideInInspector] public Vector3 scale;
    [HideInInspector] public int collisionLayer;
    public float angle;
    [HideInInspector] public int objectID;
    [HideInInspector] public int stageListPos;
	
	[Header("Object Activation Settings")]
	public FPActivationMode activationMode = FPActivationMode.XY_RANGE;
    public Vector2 activationRange = new Vector2(160, 320);
    public bool interactWithObjects = true;
	
	protected void Start()
    {
        position.x = transform.position.x;
        position.y = transform.position.y;

        scale.x = 1.0f;
        scale.y = 1.0f;
        scale.z = 1.0f;

        // Bitmask with only the object's layer bit set; layer 8 gives 256.
        collisionLayer = 1 << gameObject.layer;
	}
	public virtual void ObjectCreated()
	{
		activationMode = FPActivationMode.XY_RANGE;
	}
	protected void LateUpdate()
	{
		if (!allowFloatPositions)
		{
			// Floor snaps to whole units toward negative infinity: 12.7 becomes 12, -0.5 becomes
			// -1.
			transform.position = new Vector3(Mathf.Floor(position.x), Mathf.Floor(position.y), transform.position.z);
			if (useRotation)
			{
				transform.rotation = Quaternion.Euler(0, 0, angle);
			}
			if (useScaling)
			{
				transform.localScale = scale;
			}
		}
		else
		{
			position.x = transform.position.x;
			position.y = transform.position.y;
			if (useScaling)
			{
				scale = transform.localScale;
			}
			if (useRotation)
			{
				angle = transform.rotation.eulerAngles.z;
			}
		}
	}
}
