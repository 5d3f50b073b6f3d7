/*
 * Moves a firefly around its placed point on a looping path whose size, starting phase and
 * animation offset are all derived from its start coordinates, so each placement differs.
 */
using UnityEngine;

public class Firefly : FPBaseObject {

	public static int classID; // Used to identify this object type.

	private Vector2 range;
	private Vector2 offset;
	private Vector2 start;

    // Little bugs that traverse along a specific range.
	void Start () 
	{
        start.x = gameObject.transform.position.x;
        start.y = gameObject.transform.position.y;

        // Horizontal reach falls in 100..260 and vertical reach in 100..200.
        range.x = Mathf.Abs(Mathf.Sin(start.x)) * 160 + 100;
        range.y = Mathf.Abs(Mathf.Sin(start.y)) * 100 + 100;
		
		offset.x = Mathf.Abs(Mathf.Cos(start.x)) * 360;
		offset.y = Mathf.Abs(Mathf.Cos(start.y)) * 360;
		
		GetComponent<Animator> ().Play("DV_firefly", -1, Mathf.Abs(Mathf.Sin(start.x + start.y)));

		base.Start ();
		classID = FPStage.RegisterObjectType (gameObject, this.GetType ().Name);
		base.objectID = classID;
	}
	
	void Update () 
	{
		position.x = start.x + Mathf.Cos(Mathf.Deg2Rad * offset.x) * range.x;
		position.y = start.y + Mathf.Sin(Mathf.Deg2Rad * offset.y) * range.y;
        
		// x completes a cycle every 360 units and y every 720.
		offset.x += FPStage.deltaTime;
		offset.y += 0.5f * FPStage.deltaTime;
		if (offset.x >= 360)
		{
			offset.x -= 360;
		}
		if (offset.y >= 360)
		{
			offset.y -= 360;
		}
	}
}
