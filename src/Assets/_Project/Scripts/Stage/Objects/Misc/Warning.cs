using UnityEngine;

public class Warning : FPBaseObject
{
	#region Unity Objects
		public static int classID;
		[Header("Warning Settings")]
		public Vector2 warningBoxSize;
		public Sprite warningBoxIcon;
		public bool snapToParent = false;
		public Vector2 parentOffset;
		[Header("Screen Boundaries")]
		public bool top = false;
		public bool left = false;
		public bool right = false;
		public bool bottom = false;
		private Vector2 start;
		private bool spawnChild;
		private float colorFlashTimer;
		[HideInInspector]
		public FPBaseObject parentObject;
		[HideInInspector]
		public SpriteRenderer spriteRenderer;
		private LineRenderer line;
		public float duration = -1f;
		#endregion

	#region Debug methods
		/// <summary>
		/// In-editor debug information
		/// </summary>
		void OnDrawGizmos ()
			{
			// Boundaries
			Gizmos.color = new Color(1,1,1,1);
			Vector3 dimensions;
			dimensions.z = 1;

			dimensions.x = warningBoxSize.x;
			dimensions.y = warningBoxSize.y;

			Vector3 warningMarkerCenter;
			warningMarkerCenter.z = 0;

			warningMarkerCenter.y = transform.position.y;
			warningMarkerCenter.x = transform.position.x;

			Gizmos.DrawWireCube (warningMarkerCenter, dimensions);
			}
		#endregion

	// Use this for initialization
	private void Start ()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;

		spriteRenderer = GetComponent<SpriteRenderer>();
		line = gameObject.GetComponent<LineRenderer>();

		line.SetVertexCount(2);
		line.useWorldSpace = false;


		// This code is needed for all stage objects.
			// =============

		// Run object's start event
		base.Start();

		// Register the object to the game code.
		classID = FPStage.RegisterObjectType (gameObject, ((System.Reflection.MemberInfo) this.GetType()).Name, 32); // Get classname
		objectID = classID; // assign object class id's to the instance variable so you don't have to reference the class name
			// =============
	}

	public override void ObjectCreated()
		{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spawnChild = false;
		}
	
	// Update is called once per frame
	void Update ()
	{
		if(!spawnChild)
			{
			line.SetWidth(warningBoxSize.y, warningBoxSize.y);
			line.SetPosition(0, new Vector3(warningBoxSize.x * -0.5f, 0, 1));
			line.SetPosition(1, new Vector3(warningBoxSize.x * 0.5f, 0, 1));
			spawnChild = true;
			if(snapToParent)
				{
				gameObject.layer = 5;
				}
			else
				{
				gameObject.layer = 6;
				}
			}

	// If for some reason this object's parent has left this marker on the screen,
	// destroy this object. Assumes this object will be destroyed when a parent exits the screen.
	if (parentObject == null)
		{
		FPStage.DestroyStageObject(this);
		}
		
	// Ignores things so its parent has't spawned yet
	else if (parentObject.transform.position.x < -50)
		{
		parentObject = null;
		}

	else
		{
		float camLeft = FPCamera.stageCamera.left;
		float camRight = FPCamera.stageCamera.right;
		float camTop = FPCamera.stageCamera.top;
		float camBottom = FPCamera.stageCamera.bottom;

	#region Snap to triggering object movement code
		if(snapToParent)
			{
			start.x = parentObject.position.x + parentOffset.x;
			start.y = parentObject.position.y + parentOffset.y;
			
			//If the enemy is still on screen, set the invisible warnings true. 
			//Only offers specific location when enemies are off screen.
			if(start.x > camLeft - (warningBoxSize.x * 0.5f) && start.x < camRight + (warningBoxSize.x * 0.5f) && start.y > camBottom - (warningBoxSize.y * 0.5f) && start.y < camTop + (warningBoxSize.y * 0.5f))
				{
				spriteRenderer.enabled = false;
				line.enabled = false;
				}

			//When off screen, ajust to look at enemy's position
			else 
				{
				spriteRenderer.enabled = true;
				line.enabled = true;
				start.x -= FPCamera.stageCamera.left;
				start.x /= FPCamera.stageCamera.zoom;
				start.y -= FPCamera.stageCamera.top;
				start.y /= FPCamera.stageCamera.zoom;
				
				position.x = start.x;
				position.y = start.y;
				
				if (top == true && bottom == true)	
					{position.y = Mathf.Max(Mathf.Min(start.y, 0 - (warningBoxSize.y * 0.5f)), -FPCamera.stageCamera.ySize + (warningBoxSize.y * 0.5f));}
				
				else if (top == true)
					{position.y = Mathf.Min(start.y, 0 - (warningBoxSize.y * 0.5f));}
				
				else if (bottom == true)
					{position.y = Mathf.Max(start.y, -FPCamera.stageCamera.ySize + (warningBoxSize.y * 0.5f));}
					
				if (right == true && left == true)
					{position.x = Mathf.Max (Mathf.Min(start.x, FPCamera.stageCamera.xSize - (warningBoxSize.x * 0.5f)), 0 + (warningBoxSize.x * 0.5f));}
					
				else if (right == true)
					{position.x = Mathf.Min(start.x, FPCamera.stageCamera.xSize - (warningBoxSize.x * 0.5f));}
					
				else if (left == true)
					{position.x = Mathf.Max (start.x, 0 + (warningBoxSize.x * 0.5f));}
				}
			}
		#endregion
		#region Screen edge snapping
		else
			{
			if(top == true)
				{position.y = Mathf.Min(start.y, camTop - (warningBoxSize.y * 0.5f));}

			if(bottom == true)
				{position.y = Mathf.Max(start.y, camBottom + (warningBoxSize.y * 0.5f));}
				
			if(right == true)
				{position.x = Mathf.Min(start.x, camRight - (warningBoxSize.x * 0.5f));}
			
			if(left == true)
				{position.x = Mathf.Max(start.x, camLeft + (warningBoxSize.x * 0.5f));}
			}
			#endregion
		colorFlashTimer += FPStage.deltaTime * 20;
		if(colorFlashTimer >= 360)
			{
			colorFlashTimer -= 360;
			}
		Color colFlash = new Color(Mathf.Cos(colorFlashTimer * Mathf.Deg2Rad) * 0.5f + 0.5f, 0, 0, 0.5f);
		line.SetColors(colFlash, colFlash);
		}
		//DURATION: Removes the warning marker after a set time.
		//*This cose should go last, incase the marker's parent object is destroyed during its duration.
		if (duration > -1f) 
			{
			duration -= FPStage.deltaTime;
			if(duration < 0)
				{
				FPStage.DestroyStageObject(this);
				return;
				}
			}
	}
}
