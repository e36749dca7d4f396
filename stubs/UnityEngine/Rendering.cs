// Stand-in for UnityEngine's rendering objects: renderers, materials, shaders, textures, meshes, particle systems
// and gizmos keep what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] sharedMaterialsValue = new Material[0];

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return sharedMaterialsValue.Length > 0 ? sharedMaterialsValue[0] : null; }
			set { sharedMaterialsValue = new[] { value }; }
		}

		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (sharedMaterial == null || !sharedMaterial.isInstance)
					sharedMaterial = sharedMaterial == null ? new Material((Shader)null) { isInstance = true } : new Material(sharedMaterial) { isInstance = true };
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			// This returns the renderer's own array, so assigning an element changes the renderer,
			// unlike Unity, which returns a copy of the array.
			get
			{
				for (int i = 0; i < sharedMaterialsValue.Length; i++)
					if (sharedMaterialsValue[i] != null && !sharedMaterialsValue[i].isInstance)
						sharedMaterialsValue[i] = new Material(sharedMaterialsValue[i]) { isInstance = true };
				return sharedMaterialsValue;
			}
			set { sharedMaterialsValue = value; }
		}

		public Rendering.ShadowCastingMode shadowCastingMode { get; set; }

		public bool receiveShadows { get; set; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		public Transform rootBone { get; set; }

		public SkinQuality quality { get; set; }

		/// <summary>
		/// This copies the shared mesh's vertices, triangles and UVs unposed and skips the normals,
		/// unlike Unity, which bakes the skinned mesh in its current pose.
		/// </summary>
		public void BakeMesh(Mesh mesh)
		{
			if (sharedMesh == null)
				return;
			mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
			mesh.triangles = (int[])sharedMesh.triangles.Clone();
			mesh.uv = (Vector2[])sharedMesh.uv.Clone();
		}
	}

	public enum SkinQuality
	{
		Auto,
		Bone4
	}

	public class SpriteRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class Shader : Object
	{
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		internal bool isInstance;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, object> p in source.properties)
				properties[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		public int renderQueue { get; set; } = 2000;

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		T Get<T>(string key, T fallback)
		{
			object v;
			return properties.TryGetValue(key, out v) ? (T)v : fallback;
		}

		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }

		public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }

		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST", Vector2.zero); }

		public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_ST"] = offset; }
	}

	public class Texture : Object
	{
		public int width { get; set; }

		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];

		public Vector3[] normals { get; set; } = new Vector3[0];

		public Vector2[] uv { get; set; } = new Vector2[0];

		public Color[] colors { get; set; } = new Color[0];

		public int[] triangles { get; set; } = new int[0];

		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		[Obsolete("This method is no longer necessary.")]
		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		Mesh instance;

		public Mesh sharedMesh { get; set; }

		// As in Unity, reading mesh gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (instance == null || instance != sharedMesh)
				{
					var copy = new Mesh { name = sharedMesh == null ? "" : sharedMesh.name + " Instance" };
					if (sharedMesh != null)
					{
						copy.vertices = (Vector3[])sharedMesh.vertices.Clone();
						copy.normals = (Vector3[])sharedMesh.normals.Clone();
						copy.uv = (Vector2[])sharedMesh.uv.Clone();
						copy.colors = (Color[])sharedMesh.colors.Clone();
						copy.triangles = (int[])sharedMesh.triangles.Clone();
						copy.bounds = sharedMesh.bounds;
					}
					instance = sharedMesh = copy;
				}
				return instance;
			}
			set { instance = sharedMesh = value; }
		}
	}

	// A system plays for its duration, or until stopped when it loops.
	public class ParticleSystem : Component
	{
		bool playing;
		float playStart;

		public bool isPlaying { get { return playing && (loop || Time.time < playStart + duration); } }

		public bool loop { get; set; }

		public float duration { get; set; } = 5f;

		public bool enableEmission { get; set; } = true;

		public Color startColor { get; set; } = Color.white;

		/// <summary>
		/// The count here is only ever 1 or 0, while playing with emission on, unlike Unity, which
		/// reports the number of live particles.
		/// </summary>
		public int particleCount { get { return isPlaying && enableEmission ? 1 : 0; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren) { SetPlaying(true, withChildren); }

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren) { SetPlaying(false, withChildren); }

		void SetPlaying(bool playing, bool withChildren)
		{
			foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
			{
				ps.playing = playing;
				ps.playStart = Time.time;
			}
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }

		public static void DrawWireSphere(Vector3 center, float radius) { }

		public static void DrawSphere(Vector3 center, float radius) { }

		public static void DrawCube(Vector3 center, Vector3 size) { }

		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off
	}
}
