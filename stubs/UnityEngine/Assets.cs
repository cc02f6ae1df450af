// Part of the UnityEngine stand-in: Resources, AssetBundle and AsyncOperation, read from the data folder.
//
// Resources.Load(name) looks under UnityEngine.StandIn.Player.DataPath, in this order:
//   <name>.prefab             a GameObject prefab (JSON, format below)
//   <name>.png                a Texture2D with the PNG's size and pixels
//   <name>.font|.ttf|.otf     a Font (the file's content is not read)
// and returns null when none exists. Loaded assets are cached until unloaded.
// An asset bundle is a folder: AssetBundle.LoadFromFile(path) takes path itself, or
// <DataPath>/<path>, or <DataPath>/<file name of path>, each also without its extension, and
// LoadAsset(name) reads <folder>/<name>.* the same way.
//
// Prefab JSON: one GameObject node
//   { "name": "ef001", "active": true, "layer": 0,
//     "position": [x,y,z], "rotation": [x,y,z] (Euler degrees) or [x,y,z,w], "scale": [x,y,z],
//     "components": [ { "type": "<class name>", "<field or property>": <value>, ... } ],
//     "children": [ <node>, ... ] }
// Position, rotation and scale are local to the parent. A component's type is a class name looked
// up in every loaded assembly (UnityEngine's own first). Other keys set the component's fields or
// properties (public or not) by name. Values: numbers, strings, booleans, enums by name or number;
// Vector2/3, Color, Quaternion and Rect as arrays; arrays; [Serializable] classes as objects by field
// name; Material as { "name", "shader", "color": [r,g,b,a], "mainTexture": "<texture name>",
// "renderQueue", "properties": { "_TintColor": [r,g,b,a] } }; AnimationClip as
// { "name", "length", "wrapMode" } (Animation: "clips": [...], "clip": "<default clip name>");
// Texture2D, Font and GameObject as a Resources name. Public string, array and [Serializable] class
// fields left out become "", empty and new, as Unity's serialiser leaves them. Comments and trailing
// commas are allowed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

#pragma warning disable SYSLIB0050 // Unity's serialiser follows the Serializable flag

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) => AssetStore.Load(StandIn.Player.DataPath, path);

		public static void UnloadAsset(Object assetToUnload) => AssetStore.Forget(assetToUnload);

		public static AsyncOperation UnloadUnusedAssets()
		{
			AssetStore.Clear();
			return new AsyncOperation();
		}
	}

	public sealed class AssetBundle : Object
	{
		string m_root;
		readonly List<Object> m_loaded = new List<Object>();

		AssetBundle() { }

		public static AssetBundle LoadFromFile(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string data = StandIn.Player.DataPath;
			foreach (string p in new[] { path, Path.Combine(data, path), Path.Combine(data, Path.GetFileName(path)) })
			{
				string dir = Directory.Exists(p) ? p : Directory.Exists(Path.ChangeExtension(p, null)) ? Path.ChangeExtension(p, null) : null;
				if (dir != null)
				{
					AssetBundle b = new AssetBundle { m_root = dir };
					b.name = Path.GetFileName(path);
					return b;
				}
			}
			return null;
		}

		public Object LoadAsset(string name)
		{
			Object o = AssetStore.Load(m_root, name);
			if ((object)o != null) m_loaded.Add(o);
			return o;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in m_loaded) { AssetStore.Forget(o); Destroy(o); }
			m_loaded.Clear();
			destroyed = true;
		}
	}

	public class AsyncOperation
	{
		internal AsyncOperation() { }
	}

	internal static class AssetStore
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		internal static Object Load(string root, string name)
		{
			if (string.IsNullOrEmpty(name) || root == null) return null;
			string key = root + "|" + name;
			if (s_cache.TryGetValue(key, out Object c) && !c.destroyed) return c;
			Object o = Read(Path.Combine(root, name), name);
			if ((object)o != null) s_cache[key] = o;
			else s_cache.Remove(key);
			return o;
		}

		internal static void Forget(Object o)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_cache))
				if (ReferenceEquals(kv.Value, o)) s_cache.Remove(kv.Key);
		}

		internal static void Clear() => s_cache.Clear();

		static Object Read(string bas, string name)
		{
			string shortName = Path.GetFileName(name);
			try
			{
				if (File.Exists(bas + ".prefab")) return PrefabReader.Read(bas + ".prefab", shortName);
				if (File.Exists(bas + ".png"))
				{
					Texture2D t = new Texture2D(0, 0);
					if (!t.LoadImage(File.ReadAllBytes(bas + ".png")))
					{
						Debug.LogError("Not a PNG: " + bas + ".png");
						return null;
					}
					t.name = shortName;
					return t;
				}
				if (File.Exists(bas + ".font") || File.Exists(bas + ".ttf") || File.Exists(bas + ".otf"))
					return new Font(shortName);
			}
			catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
			{
				Debug.LogError("Cannot read asset " + name + ": " + e.Message);
			}
			return null;
		}
	}

	internal static class PrefabReader
	{
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		internal static GameObject Read(string file, string defaultName)
		{
			JsonDocumentOptions o = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), o))
				return Node(doc.RootElement, null, defaultName);
		}

		static GameObject Node(JsonElement e, Transform parent, string defaultName)
		{
			string name = e.TryGetProperty("name", out JsonElement n) && n.ValueKind == JsonValueKind.String ? n.GetString() : defaultName;
			GameObject go = new GameObject(name, true);
			Transform t = go.transform;
			if (parent != null) t.SetParent(parent);
			if (e.TryGetProperty("active", out JsonElement v)) go.activeSelf = v.ValueKind != JsonValueKind.False;
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (e.TryGetProperty("position", out v)) t.localPosition = (Vector3)Convert(v, typeof(Vector3));
			if (e.TryGetProperty("rotation", out v)) t.localRotation = Quaternion.Normalize((Quaternion)Convert(v, typeof(Quaternion)));
			if (e.TryGetProperty("scale", out v)) t.m_localScale = (Vector3)Convert(v, typeof(Vector3));
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement ce in v.EnumerateArray())
				{
					string tn = ce.TryGetProperty("type", out JsonElement te) ? te.GetString() : null;
					Type type = FindType(tn);
					if (type == null) { Debug.LogError("Prefab " + name + ": unknown component type " + tn); continue; }
					Component c = go.AddComponent(type, false);
					foreach (JsonProperty p in ce.EnumerateObject())
						if (p.Name != "type") SetMember(c, p.Name, p.Value);
					FillDefaults(c, typeof(Component), 0);
					if (c is Animation a) a.ResolveClips();
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement ch in v.EnumerateArray()) Node(ch, t, "GameObject");
			return go;
		}

		// A Component class by name: UnityEngine's own first, then every loaded assembly.
		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_types)
			{
				if (s_types.TryGetValue(name, out Type t)) return t;
				t = typeof(Component).Assembly.GetType("UnityEngine." + name);
				if (t == null || !typeof(Component).IsAssignableFrom(t)) t = Search(name);
				if (t == null)
				{
					// The game's assembly may not be loaded yet: load what the program references.
					Assembly entry = Assembly.GetEntryAssembly();
					if (entry != null)
						foreach (AssemblyName an in entry.GetReferencedAssemblies())
							try { Assembly.Load(an); } catch (Exception) { }
					t = Search(name);
				}
				if (t != null) s_types[name] = t;
				return t;
			}
		}

		static Type Search(string name)
		{
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
						return t;
			}
			return null;
		}

		// As Unity's serialiser: public string, array and [Serializable] class fields left out of the
		// file are "", empty and a new instance instead of null.
		static void FillDefaults(object o, Type stop, int depth)
		{
			if (o == null || depth > 8) return;
			foreach (FieldInfo f in Cloner.Fields(o.GetType(), stop))
			{
				if (!f.IsPublic) continue;
				Type t = f.FieldType;
				object v = f.GetValue(o);
				if (v == null)
				{
					if (t == typeof(string)) f.SetValue(o, "");
					else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
					else if (Serializable(t)) f.SetValue(o, v = Activator.CreateInstance(t));
				}
				if (v is Array a && Serializable(t.GetElementType()))
					foreach (object e in a) FillDefaults(e, null, depth + 1);
				else if (v != null && Serializable(t)) FillDefaults(v, null, depth + 1);
			}
		}

		static bool Serializable(Type t) =>
			t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !t.IsAbstract
			&& (t.Attributes & TypeAttributes.Serializable) != 0 && t.GetConstructor(Type.EmptyTypes) != null;

		const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static void SetMember(object target, string name, JsonElement v)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Inst | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, Convert(v, f.FieldType)); return; }
				PropertyInfo p = t.GetProperty(name, Inst | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) { p.SetValue(target, Convert(v, p.PropertyType)); return; }
			}
			Debug.LogError("Prefab: " + target.GetType().Name + " has no member " + name);
		}

		static float[] Floats(JsonElement v, string names)
		{
			List<float> r = new List<float>();
			if (v.ValueKind == JsonValueKind.Array)
				foreach (JsonElement x in v.EnumerateArray()) r.Add(x.GetSingle());
			else if (v.ValueKind == JsonValueKind.Object)
				foreach (char c in names)
				{
					if (!v.TryGetProperty(c.ToString(), out JsonElement x)) break;
					r.Add(x.GetSingle());
				}
			return r.ToArray();
		}

		static float At(float[] a, int i, float d) => i < a.Length ? a[i] : d;

		internal static object Convert(JsonElement v, Type t)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t == typeof(char)) return v.ValueKind == JsonValueKind.String ? (v.GetString() + "\0")[0] : (char)v.GetInt32();
			if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t == typeof(Vector3)) { float[] a = Floats(v, "xyz"); return new Vector3(At(a, 0, 0), At(a, 1, 0), At(a, 2, 0)); }
			if (t == typeof(Vector2)) { float[] a = Floats(v, "xy"); return new Vector2(At(a, 0, 0), At(a, 1, 0)); }
			if (t == typeof(Color)) { float[] a = Floats(v, "rgba"); return new Color(At(a, 0, 0), At(a, 1, 0), At(a, 2, 0), At(a, 3, 1)); }
			if (t == typeof(Rect)) { float[] a = Floats(v, "xywh"); return new Rect(At(a, 0, 0), At(a, 1, 0), At(a, 2, 0), At(a, 3, 0)); }
			if (t == typeof(Quaternion))
			{
				float[] a = Floats(v, "xyzw");
				return a.Length == 4 ? new Quaternion(a[0], a[1], a[2], a[3]) : Quaternion.Euler(At(a, 0, 0), At(a, 1, 0), At(a, 2, 0));
			}
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				List<object> items = new List<object>();
				foreach (JsonElement x in v.EnumerateArray()) items.Add(Convert(x, et));
				Array arr = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
				return arr;
			}
			if (t == typeof(Material)) return ReadMaterial(v);
			if (t == typeof(AnimationClip))
			{
				AnimationClip c = new AnimationClip();
				if (v.ValueKind == JsonValueKind.String) { c.name = v.GetString(); return c; }
				if (v.TryGetProperty("name", out JsonElement x)) c.name = x.GetString();
				if (v.TryGetProperty("length", out x)) c.length = x.GetSingle();
				if (v.TryGetProperty("wrapMode", out x)) c.wrapMode = (WrapMode)Convert(x, typeof(WrapMode));
				return c;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				Object o = v.ValueKind == JsonValueKind.String ? Resources.Load(v.GetString()) : null;
				return t.IsInstanceOfType(o) ? o : null;
			}
			// A data class or struct, by field name.
			object r = Activator.CreateInstance(t, true);
			if (v.ValueKind == JsonValueKind.Object)
				foreach (JsonProperty p in v.EnumerateObject()) SetMember(r, p.Name, p.Value);
			return r;
		}

		static Material ReadMaterial(JsonElement v)
		{
			if (v.ValueKind == JsonValueKind.String) return new Material(Shader.Find(v.GetString()));
			string shader = v.TryGetProperty("shader", out JsonElement x) ? x.GetString() : "Standard";
			Material m = new Material(Shader.Find(shader));
			if (v.TryGetProperty("name", out x)) m.name = x.GetString();
			if (v.TryGetProperty("color", out x)) m.color = (Color)Convert(x, typeof(Color));
			if (v.TryGetProperty("mainTexture", out x)) m.mainTexture = Resources.Load(x.GetString()) as Texture;
			if (v.TryGetProperty("renderQueue", out x)) m.renderQueue = x.GetInt32();
			if (v.TryGetProperty("properties", out x))
				foreach (JsonProperty p in x.EnumerateObject()) m.SetColor(p.Name, (Color)Convert(p.Value, typeof(Color)));
			return m;
		}
	}
}
