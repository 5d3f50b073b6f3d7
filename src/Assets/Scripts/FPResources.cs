/*
 * Loads shared materials, animator controllers and child sprites from the Resources folders into
 * static arrays when the object wakes. The MATERIAL_, ANIMATOR_ and CHILDSPRITE_ constants are the
 * indexes into those arrays.
 */
using UnityEngine;

// Material, resource, prefab etc Loader.
public class FPResources : MonoBehaviour {
	public const int MATERIAL_DEFAULT = 0;
	public const int MATERIAL_FLASH = 1;
	public const int MATERIAL_PLAYERHIT = 2;
	public const int MATERIAL_PLAYERHIT2 = 3;
	public const int MATERIAL_ADDITIVE = 4;

	public enum FPMATERIAL
	{
		/// <summary>
		/// ADDITIVE has the same value as the additive material's index.
		/// </summary>
		ADDITIVE = MATERIAL_ADDITIVE
	}

	public const int ANIMATOR_CAROL = 0;
	public const int ANIMATOR_BIKECAROL = 1;
	public const int ANIMATOR_BIGWAVE = 2;

	public const int CHILDSPRITE_ICEBLOCK = 0;
	public const int CHILDSPRITE_ICEBLOCKBACK = 1;

	/// <summary>
	/// Each array's length matches the number of its index constants, so a new asset needs a new
	/// constant and a larger array.
	/// </summary>
	public static Material[] material = new Material[5];
	public static RuntimeAnimatorController[] animator = new RuntimeAnimatorController[3];
	public static FPChildSprite[] childSprite = new FPChildSprite[2];

	void Awake() {
		material [MATERIAL_DEFAULT] = Resources.Load<Material> ("MatDefault");
		material [MATERIAL_FLASH] = Resources.Load<Material> ("MatFlash");
		material [MATERIAL_PLAYERHIT] = Resources.Load<Material> ("MatPlayerHit");
		material [MATERIAL_PLAYERHIT2] = Resources.Load<Material> ("MatPlayerHit2");
		material [MATERIAL_ADDITIVE] = Resources.Load<Material> ("MatAdd");
		// Because of the "as" cast, a slot is left null if the loaded asset is not an animator
		// controller.
		animator [ANIMATOR_CAROL] = Resources.Load ("Carol Animator") as RuntimeAnimatorController;
		animator [ANIMATOR_BIKECAROL] = Resources.Load ("Carol Bike Animator") as RuntimeAnimatorController;
		animator [ANIMATOR_BIGWAVE] = Resources.Load ("BigWave") as RuntimeAnimatorController;
		childSprite [CHILDSPRITE_ICEBLOCK] = Resources.Load<FPChildSprite> ("IceBlock");
		childSprite [CHILDSPRITE_ICEBLOCKBACK] = Resources.Load<FPChildSprite> ("IceBlockBack");
	}
}
