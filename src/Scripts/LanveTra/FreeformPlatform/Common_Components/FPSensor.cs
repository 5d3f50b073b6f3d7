using UnityEngine;

// One terrain sensor of FPBase360: a line from start to end (gripStart on the ground), with its cast results.
public struct FPSensor
{
	public Vector2 start;
	public Vector2 end;
	public Vector2 gripStart;
	public RaycastHit2D[] result;
	public bool collision;
}
