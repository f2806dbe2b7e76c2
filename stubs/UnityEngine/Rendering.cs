// Stand-in for the Unity engine: camera, shaders, materials, textures and renderers (nothing is drawn).
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Camera : Behaviour
	{
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public bool orthographic;
		public float orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		/// <summary>
		/// A plain field that stays null until assigned; Unity finds the camera tagged MainCamera.
		/// </summary>
		public static Camera main;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Gives a new shader for any name; Unity gives null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
	}

	public class Texture : Object
	{
		public int width, height;
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Renderer : Component
	{
		Material _material;
		public Material sharedMaterial;
		public bool enabled = true, receiveShadows = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		/// <summary>Like Unity: the first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get { if (_material == null && sharedMaterial != null) _material = sharedMaterial = new Material(sharedMaterial); return _material ?? sharedMaterial; }
			set { _material = sharedMaterial = value; }
		}
		/// <summary>
		/// Zero size at the position; Unity uses the drawn geometry.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds { get { TextMesh t = GetComponent<TextMesh>(); return t != null ? t.Bounds() : base.bounds; } }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
