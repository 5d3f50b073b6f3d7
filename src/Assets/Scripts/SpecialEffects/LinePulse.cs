/*
 * Draws an ellipse with a LineRenderer in local space, growing both radii by 6 per unit of stage
 * time from zero. Once the horizontal radius exceeds 120, every second vertex becomes a released
 * crystal with a white burst and the pulse removes itself. segments must be set before Start,
 * which sizes the vertex storage to segments + 1.
 */
using UnityEngine;

public class LinePulse : FPBaseObject
{
	public static int classID;
	public int segments;
	Vector3[] lineRendererVertices;
	public float xRadius = 0;
	public float yRadius = 0;
	LineRenderer line;
	
	// Use this for initialization
	void Start ()
	{
		line = gameObject.GetComponent<LineRenderer>();
		line.SetVertexCount(segments + 1);
		line.useWorldSpace = false;
		lineRendererVertices = new Vector3[segments + 1];
		base.Start();
		
		// Register this type of object with the stage
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 16);
		objectID = classID;
	}
	
	public override void ObjectCreated ()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		xRadius = 0f;
		yRadius = 0f;
		Action_DrawCircle();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(position.x < 0f)
		{
			FPStage.DestroyStageObject(this);
		}
		
		// Draw circle
		Action_DrawCircle();
			
		// Increase size
		xRadius += FPStage.deltaTime * 6f;
		yRadius += FPStage.deltaTime * 6f;
		
		// If we got too far, shoot some crystals
		if(xRadius > 120)
		{
			Action_SpawnCrystals();
		}
	}
	
	/// <summary>
	/// Starts at 20 degrees and steps 360/segments, with x from sine and y from cosine, so the last
	/// of the segments + 1 points lands on the first and closes the loop; 12 segments give 13
	/// points 30 degrees apart.
	/// </summary>
	void Action_DrawCircle()
	{
		float x;
		float y;
		float z = -1;
		float angle = 20;
		
		for (int i = 0; i < (segments + 1); i++)
		{
			x = Mathf.Sin (Mathf.Deg2Rad * angle) * xRadius;
			y = Mathf.Cos (Mathf.Deg2Rad * angle) * yRadius;
			
			line.SetPosition (i, new Vector3(x, y, z) );
			
			lineRendererVertices[i] = new Vector3(x, y, z);
			
			angle += (360f / segments);
		}
	}
	
	void Action_SpawnCrystals()
	{
		// Uses the even vertices 0, 2, 4…, so 12 segments yield 6 crystals.
		for(int i = 0; i < segments/2; i++)
		{
			ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + lineRendererVertices[i*2].x, 
																		position.y + lineRendererVertices[i*2].y);
			crystal.state = crystal.State_ReleasedInAir;
			
			FPStage.CreateStageObject(WhiteBurst.classID, position.x + lineRendererVertices[i*2].x, 
			                                          	  position.y + lineRendererVertices[i*2].y);
		}
		FPStage.DestroyStageObject(this);
	}
}
