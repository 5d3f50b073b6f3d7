// Stand-in for UnityEngine's rendering types (Unity is not here): renderers, sprites, meshes, lines, materials, camera,
// text meshes and gizmos. Nothing is drawn; they only hold the values the scripts set and read back.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		Material shared;

		// As in Unity, reading `material` gives this renderer its own copy of the assigned material (made once).
		public Material material
		{
			get
			{
				if (shared == null || !ReferenceEquals(shared.owner, this)) shared = new Material(shared) { owner = this };
				return shared;
			}
			set => shared = value;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];
		Color[] colorArray = new Color[0];
		int[] triangleArray = new int[0];

		// Arrays are copied in and out, as in Unity.
		public Vector3[] vertices { get => (Vector3[])vertexArray.Clone(); set => vertexArray = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		public Color[] colors { get => (Color[])colorArray.Clone(); set => colorArray = value == null ? new Color[0] : (Color[])value.Clone(); }
		public int[] triangles { get => (int[])triangleArray.Clone(); set => triangleArray = value == null ? new int[0] : (int[])value.Clone(); }
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = new Color(1f, 1f, 1f, 1f), endColor = new Color(1f, 1f, 1f, 1f);
		public Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			var p = new Vector3[count < 0 ? 0 : count];
			for (int i = 0; i < p.Length && i < positions.Length; i++) p[i] = positions[i];
			positions = p;
		}

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class Material : Object
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
		internal Renderer owner;   // the renderer this instance was made for by Renderer.material
		public Material() { }
		public Material(Material source) { if (source != null) { name = source.name + " (Instance)"; color = source.color; } }
	}

	// A blank placeholder: the art is not here. Rect in pixels, bounds in world units (one pixel per unit in this game).
	public class Sprite : Object
	{
		/// <summary>
		/// Every sprite has this same 32 by 32 size here. In Unity the rect and bounds come from
		/// the sprite's own texture region and pixels per unit.
		/// </summary>
		public Rect rect = new Rect(0f, 0f, 32f, 32f);
		public Bounds bounds = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(32f, 32f, 0f));
	}

	public class RenderTexture : Object { }

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public int cullingMask = -1, eventMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum TextAlignment { Left, Center, Right }

	public class TextMesh : Component
	{
		public string text = "";
		public TextAnchor anchor;
		public TextAlignment alignment;
	}

	public static class Gizmos
	{
		public static Color color = new Color(1f, 1f, 1f, 1f);
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
