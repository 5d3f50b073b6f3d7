/*
 * Draws a wavy water surface as a 160-column mesh that follows the camera, driven by a wave
 * simulation over two height buffers with one entry per 8 world units. Update checks each active
 * player against the surface height, sets their water flag and pushes a splash into the buffers
 * when they cross it. LateUpdate then recentres the mesh on the camera and steps the simulation
 * over only the columns in view.
 */
using UnityEngine;

public class FPWaterSurface : FPBaseObject
{
	/*
	 * Water Surface FX:
	 * Creates a wavy surface for specified scene areas
	*/

	private const int VERTEX_DATA_SIZE = 480;
	/// <summary>
	/// 480 vertices are 160 columns of 3; 1908 indices are 159 gaps between columns, each with 4
	/// triangles of 3 indices.
	/// </summary>
	private const int INDEX_DATA_SIZE = 1908;


	private const int SURFACE_BUFFER_SIZE = 160; //surface segment length = surface buffer size * 8
	/// <summary>
	/// Columns on each side of the camera centre, subtracted from the centre index in LateUpdate.
	/// </summary>
	private const int SURFACE_BUFFER_HALF = 80;
	private const float SURFACE_SPAN = 8f;

    public static int classID = 0;

	private Vector3[] waterVertices;
	private Color[] waterColors;
	private int[] waterTriangles;

	private Mesh waterMesh;


	/// <summary>
	/// Depth of the surface-colour band below the crest, after the crest height is scaled by 1.25.
	/// </summary>
	public float surfaceSize = 12f; //default 12
	public Color surfaceColor;
    public Color deepColor;

	//Created surface info
	private float[] surfaceTensionA;
	/// <summary>
	/// Height buffers that swap roles every frame, indexed by world x divided by 8.
	/// </summary>
	private float[] surfaceTensionB;

	//tension variables: default 4096 to handle all levels
    public int bufferSize = 4096;

	private int surfaceBufferID = 0; //toggle for ping-pong output

	/// <summary>
	/// Buffer range stepped each frame, clamped so i - 1 and i + 1 stay inside the buffers.
	/// </summary>
	private int surfaceOffsetL = 0;
	private int surfaceOffsetR = 0;

	/// <summary>
	/// Wave step: new = ((left + right) * tensionA + centre * tensionB - older) * tensionC.
	/// </summary>
	public float tensionA;
	public float tensionB;
	public float tensionC;

	[Header ("Sfx Settings")]
	public AudioClip sfxSplash;


	void Start ()
	{
		//setup objects
		waterMesh = new Mesh ();
		GetComponent < MeshFilter> ().mesh = waterMesh;

		CreateWaterSurface ();

		waterMesh.vertices = waterVertices;
		waterMesh.colors = waterColors;
		waterMesh.triangles = waterTriangles;

		base.Start ();

        // Registered with no spawn copies; classID is static and shared by every surface.
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

	void OnDrawGizmos ()
	{
		Gizmos.color = new Color (0, 0, 0);
		Gizmos.DrawCube (transform.position, new Vector3 (48, 48, 1));
	}

	void Update ()
	{
		FPBaseObject target = null;
		while (FPStage.ForEach (FPPlayer.classID, ref target))
		{
			FPPlayer player = (FPPlayer) target;

			if (player.inWater) //resurface
			{
				if (player.position.y > transform.position.y)
				{
					player.Action_SetWaterFlag (false);
					// Leaving the water writes -24 into the buffer, entering writes 24.
					CreateSplash (player.position.x, -24);
					FPAudio.PlaySfx (sfxSplash);
				}
			}
			else //splash
			{
				if (player.position.y < transform.position.y)
				{
					player.Action_SetWaterFlag (true);
					CreateSplash (player.position.x, 24);
					FPAudio.PlaySfx (sfxSplash);
				}
			}
		}

	}

	void LateUpdate ()
	{
		//update reference position of surface to camera, adjusted for position
		Vector3 surfacePos = transform.position;
		
		// Example: a camera centre of 1005 gives index 125, so columns 45 to 204 are stepped, and
		// the mesh snaps to x 1000. Column 0 then sits at 1000 - 640 = 360, which is index 45,
		// keeping columns and buffer entries aligned.
		int camX = (int)((FPCamera.stageCamera.left + FPCamera.stageCamera.right) * 0.5f);

		surfaceOffsetL = (camX >> 3) - SURFACE_BUFFER_HALF;
		if (surfaceOffsetL < 1)
			surfaceOffsetL = 1;

		surfaceOffsetR = surfaceOffsetL + SURFACE_BUFFER_SIZE;
		if (surfaceOffsetR > bufferSize - 2)
			surfaceOffsetR = bufferSize - 2;
		
		// Rounds down to a multiple of 8 so the mesh moves in whole columns.
		camX &= 0xFFFFF8;
		
		surfacePos.x = camX;
		transform.position = surfacePos;

		//update surface
		UpdateSurfaceTension ();
	}

	/// <summary>
	/// Sets four buffer entries around xpos / 8 to ypos; xpos 100 sets indices 10 to 13. It also
	/// spawns a Splash object when that type is registered.
	/// </summary>
	public void CreateSplash (float xpos, float ypos)
	{
		//surface width is sprite width / 8 -> in game units
		int center = ((int) xpos >> 3);
		int left = center - 2;
		int right = center + 2;

		//keep in bounds
		if (left < 0)
			left = 0;

		if (right > bufferSize)
			right = bufferSize;


		// Writes into the buffer the next step reads as the older state and overwrites, so the
		// splash acts as a kick to the wave.
		float[] surfacePtr;
		if (surfaceBufferID == 0)
			surfacePtr = surfaceTensionB;
		else
			surfacePtr = surfaceTensionA;


		//overwrite buffer with new ypos
		for (; left < right; left++)
			surfacePtr [left] = ypos;

		if (FPStage.FindObjectType ("Splash") > -1)
			FPStage.CreateStageObject(Splash.classID, xpos, position.y);
	}

	/// <summary>
	/// Flips the buffers, computes the new heights into the older buffer in place, then copies them
	/// onto the mesh. Entries outside the camera range keep their last values.
	/// </summary>
	private void UpdateSurfaceTension ()
	{
        float[] sourcePtr, targetPtr;

		surfaceBufferID ^= 1; //toggle between 0 and 1

		//swap target and source arrays every frame
		if (surfaceBufferID == 0)
		{
			sourcePtr = surfaceTensionA;
			targetPtr = surfaceTensionB;
		}
		else
		{
			sourcePtr = surfaceTensionB;
			targetPtr = surfaceTensionA;
		}


		for (int i = surfaceOffsetL; i < surfaceOffsetR; i++)
			sourcePtr [i] = ((targetPtr [i - 1] + targetPtr [i + 1]) * tensionA + targetPtr [i] * tensionB - sourcePtr [i]) * tensionC;


		//update vertex heights
		waterVertices = waterMesh.vertices;

		// Column k reads buffer index surfaceOffsetL + k. The band vertex follows at 1.25 times
		// the crest height minus surfaceSize, while the bottom vertex stays at -16384.
		int arrayPos = surfaceOffsetL;
		for (int i = 0; i < VERTEX_DATA_SIZE; i += 3)
		{
			waterVertices [i].y = sourcePtr [arrayPos];
			waterVertices [i + 1].y = waterVertices [i].y * 1.25f - surfaceSize;
			arrayPos++;
		}

		waterMesh.vertices = waterVertices;
	}

	/// <summary>
	/// Builds 160 columns from x -640 in steps of 8. Each column has a crest vertex in
	/// surfaceColor, plus a band vertex and a deep vertex in deepColor.
	/// </summary>
	private void CreateWaterSurface ()
	{
		//setup surface mesh structure, add another segment left for screen scroll
		waterVertices = new Vector3 [VERTEX_DATA_SIZE];
		waterColors = new Color [VERTEX_DATA_SIZE];

		float xPos = -640;
		//segment size = 1 * 8 = 8
		int i = 0;
		while (i < VERTEX_DATA_SIZE)
		{
			//surface points - 
			waterVertices [i].x = xPos;
			waterVertices [i].y = 0;
			waterVertices [i].z = 0;
			waterColors [i] = surfaceColor;

			i++;

			//surface points + 
			waterVertices [i].x = xPos;
			waterVertices [i].y = -SURFACE_SPAN;
			waterVertices [i].z = 0;
			waterColors [i] = deepColor;

			i++;

			waterVertices [i].x = xPos;
			waterVertices [i].y = -16384;
			waterVertices [i].z = 0;
			waterColors [i] = deepColor;

			i++;

			xPos += SURFACE_SPAN;
		}

		//generate triangles
		waterTriangles = new int [INDEX_DATA_SIZE];

		int j = 0;
		// Each gap joins two columns with two triangles between the crest and band rows and two
		// between the band and deep rows.
		for (i = 0; i < 477; i += 3)
		{
			waterTriangles [j] = i;
			j++;
			waterTriangles [j] = i + 1;
			j++;
			waterTriangles [j] = i + 3;
			j++;

			waterTriangles [j] = i + 1;
			j++;
			waterTriangles [j] = i + 3;
			j++;
			waterTriangles [j] = i + 4;
			j++;

			waterTriangles [j] = i + 1;
			j++;
			waterTriangles [j] = i + 2;
			j++;
			waterTriangles [j] = i + 4;
			j++;

			waterTriangles [j] = i + 2;
			j++;
			waterTriangles [j] = i + 4;
			j++;
			waterTriangles [j] = i + 5;
			j++;
		}


		// New buffers start at zero, so the surface starts flat.
		surfaceTensionA = new float [bufferSize];
		surfaceTensionB = new float [bufferSize];
	}
}
