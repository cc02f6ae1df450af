// Part of the UnityEngine stand-in: Renderer, MeshRenderer, MeshFilter, Mesh, Material and Shader.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal Material[] m_materials = new Material[0];
		bool m_castShadows = true;
		bool m_receiveShadows = true;

		public bool castShadows { get => m_castShadows; set => m_castShadows = value; }
		public bool receiveShadows { get => m_receiveShadows; set => m_receiveShadows = value; }

		// Reading gives this renderer its own copies ("<name> (Instance)") of materials it does not
		// own yet, as Unity does; the array itself is always a new one.
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++)
				{
					Material m = m_materials[i];
					if ((object)m != null && m.owner != this)
					{
						m = new Material(m) { owner = this };
						m.name = m_materials[i].name + " (Instance)";
						m_materials[i] = m;
					}
				}
				return (Material[])m_materials.Clone();
			}
			set => m_materials = value == null ? new Material[0] : (Material[])value.Clone();
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;

		/// <summary>
		/// Reading gives the stored mesh itself, never a copy; Unity's getter gives the filter its
		/// own instance of a shared mesh.
		/// </summary>
		public Mesh mesh { get => m_mesh; set => m_mesh = value; }
	}

	public sealed class Mesh : Object
	{
		internal Vector3[] m_vertices = new Vector3[0];
		internal Vector2[] m_uv = new Vector2[0];
		internal Color[] m_colors = new Color[0];
		internal List<int[]> m_triangles = new List<int[]> { new int[0] };

		public Vector3[] vertices
		{
			get => (Vector3[])m_vertices.Clone();
			set => m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
		}

		public Vector2[] uv
		{
			get => (Vector2[])m_uv.Clone();
			// Any length is stored here; Unity rejects a uv array whose length differs from the
			// vertex count.
			set => m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone();
		}

		public Color[] colors
		{
			get => (Color[])m_colors.Clone();
			set => m_colors = value == null ? new Color[0] : (Color[])value.Clone();
		}

		public int subMeshCount
		{
			get => m_triangles.Count;
			set
			{
				while (m_triangles.Count > Math.Max(value, 0)) m_triangles.RemoveAt(m_triangles.Count - 1);
				while (m_triangles.Count < value) m_triangles.Add(new int[0]);
			}
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_uv = new Vector2[0];
			m_colors = new Color[0];
			m_triangles = new List<int[]> { new int[0] };
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_triangles.Count)
			{
				Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
				return;
			}
			// Indices are not checked; Unity refuses triangles that are not a multiple of three or
			// that point past the vertices.
			m_triangles[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
		}
	}

	public class Material : Object
	{
		internal Shader shader;
		internal Renderer owner;
		internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Texture m_mainTexture;
		int m_renderQueue = 2000;

		public Material(Shader shader)
		{
			this.shader = shader;
			colors["_Color"] = new Color(1f, 1f, 1f, 1f);
		}

		internal Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<string, Color> kv in source.colors) colors[kv.Key] = kv.Value;
			m_mainTexture = source.m_mainTexture;
			m_renderQueue = source.m_renderQueue;
		}

		public Texture mainTexture { get => m_mainTexture; set => m_mainTexture = value; }
		public int renderQueue { get => m_renderQueue; set => m_renderQueue = value; }

		public Color color
		{
			get => GetColor("_Color");
			set => SetColor("_Color", value);
		}

		// A material has "_Color" and whatever properties it was given (e.g. "_TintColor" in a prefab).
		public bool HasProperty(string propertyName) => propertyName == "_MainTex" || colors.ContainsKey(propertyName);

		public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : default;

		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;

		internal override Object CloneObject()
		{
			Material m = new Material(this);
			m.name = name + "(Clone)";
			return m;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		Shader() { }

		// Any name gives a shader carrying that name (the game builds names like "zw0db2bi1co0").
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (s_shaders)
			{
				// Unity gives null for an unknown name; here a new name makes and caches one
				// shader.
				if (!s_shaders.TryGetValue(name, out Shader s))
				{
					s = new Shader();
					s.name = name;
					s_shaders[name] = s;
				}
				return s;
			}
		}
	}
}
