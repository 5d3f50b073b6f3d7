// The Stage scene's "Stage Camera" (FPCamera) as the scene file would set it: its parallax planes, the render target,
// and the stage's bounds. FPCamera.Start takes the bounds from the FG_PLANE layer when the boundary fields are left
// equal (x 0..xSize, y 0..-ySize), so the FG plane's size is the stage's: 4000 wide, and 400 deep so that the bottom
// lies a little below the floor (top y=-320): the camera stops there, and a player who falls into the pit below it is
// KO'd (enableFallingKO: FPPlayer compares its y with the camera's newYboundaryB).
using UnityEngine;

static partial class Scenes
{
	/// <summary>
	/// The floor's top is at y=-320, so the bottom bound at -400 leaves 80 px of pit below it.
	/// </summary>
	public const float StageDepth = 400;
	/// <summary>
	/// Each layer becomes a mask bit below: 1 &lt;&lt; 10 = 1024 for the hills, 1 &lt;&lt; 11 =
	/// 2048 for the sky.
	/// </summary>
	public const int BackgroundLayer = 10, SkyLayer = 11;   // Unity layers of the two backdrop planes

	// Call after Common (which makes the "Stage Camera").
	static void StageCamera()
	{
		// GameObject.Find returns null before Common has made the camera, and GetComponent on that
		// null then throws.
		var camera = GameObject.Find("Stage Camera").GetComponent<FPCamera>();
		camera.renderTarget = new RenderTexture { name = "Stage Render Target" };
		camera.enableFallingKO = true;
		// The stage plane comes first: BGScrollTrigger scrolls the planes after it.
		camera.parallaxLayers = new[]
		{
			// The plane the player, the terrain and the stage objects are on (layer 8): it moves with the camera.
			new ParallaxLayer { layerDepth = 0, layerMask = StageLayerIDs.FG_PLANE, xSize = StageEnd, ySize = StageDepth,
				xFactor = 1, yFactor = 1, zoomFactor = 1 },
			// The furthest plane (it clears the screen): a sky that scrolls slowly and repeats every 640 pixels.
			new ParallaxLayer { layerDepth = 2, layerMask = (StageLayerIDs)(1 << SkyLayer), xSize = 640, ySize = 360,
				wrapX = true, xFactor = 0.125f, yFactor = 0.125f, zoomFactor = 0.25f },
			// Hills between, at half speed, repeating every 1280 pixels.
			new ParallaxLayer { layerDepth = 1, layerMask = (StageLayerIDs)(1 << BackgroundLayer), xSize = 1280, ySize = 360,
				wrapX = true, xFactor = 0.5f, yFactor = 0.5f, zoomFactor = 0.5f },
		};
	}
}
