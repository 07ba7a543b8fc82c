// Stand-in for Unity's rendering types (Renderer, MeshRenderer, LineRenderer, Material, Shader, Mesh, MeshFilter, Graphics, GL, Gizmos, Font):
// values are kept, nothing is drawn; GL.Clear and Graphics.Blit work on the plain pixels of render textures.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public bool isSupported { get { return true; } }
		/// <summary>
		/// Any name gives a new shader in this stub, while Unity returns null for a shader it can't
		/// find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Shader shader;
		public Color color = Color.white;
		public int renderQueue = 2000;

		Material() : this((Shader)null) { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; color = source.color; renderQueue = source.renderQueue; name = source.name;
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		/// <summary>
		/// The value is dropped here, unlike Unity, which stores it on the material.
		/// </summary>
		public void SetFloat(string propertyName, float value) { }
		public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
	}

	public class Renderer : Component
	{
		Material shared;
		bool ownCopy;
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;

		public Material sharedMaterial { get { return shared; } set { shared = value; ownCopy = false; } }

		/// <summary>This renderer's own copy of the shared material, made on first access as in Unity.</summary>
		public Material material
		{
			get
			{
				if (shared != null && !ownCopy) { shared = new Material(shared); ownCopy = true; }
				return shared;
			}
			set { shared = value; ownCopy = true; }
		}

		/// <summary>
		/// Unity's isVisible means seen by some camera; here it only checks enabled and active.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public bool useWorldSpace = true;
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;

		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; colors32 = new Color32[0]; }
		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public static class Graphics
	{
		/// <summary>Copies (scaled) the source pixels into dest and makes dest the active target; a null dest is the screen.</summary>
		public static void Blit(Texture source, RenderTexture dest) { RenderTexture.active = dest; if (dest != null) dest.CopyScaled(source); }
		/// <summary>
		/// The material and pass are ignored here, so this is a plain copy, while Unity renders
		/// source through the material's shader.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest); }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { Blit(source, dest); }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			if (clearColor && RenderTexture.active != null) RenderTexture.active.Fill(backgroundColor);
		}
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public sealed class Font : Object
	{
		public Material material;
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
