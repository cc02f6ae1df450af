// Part of the UnityEngine stand-in: GameObject (components, hierarchy, activity, Find, cloning).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal readonly bool isAsset;
		int m_layer;

		public GameObject() : this("New Game Object", false) { }

		// An asset (a loaded prefab) is kept out of the scene: not found, updated or awoken.
		internal GameObject(string name, bool asset)
		{
			isAsset = asset;
			this.name = name;
			Transform t = new Transform();
			t.m_gameObject = this;
			components.Add(t);
			if (!asset) Scene.objects.Add(this);
		}

		public Transform transform => (Transform)components[0];

		/// <summary>
		/// Any int is stored as the layer here, while Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer
		{
			get => m_layer;
			set => m_layer = value;
		}

		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.activeSelf) return false;
				return true;
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);

		internal Component AddComponent(Type type, bool awake)
		{
			if (type == typeof(Transform)) return transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !isAsset)
			{
				Scene.behaviours.Add(mb);
				if (awake) Scene.TryAwake(mb);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t) return t;
			return default;
		}

		// Looks a component up by its class name (the class may live in any assembly).
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
					if (t.Name == type) return c;
			return null;
		}

		// Includes this object; descends into active children only.
		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(this, list, true);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool self)
		{
			if (!self && !go.activeSelf) return;
			foreach (Component c in go.components)
				if (c is T t) list.Add(t);
			foreach (Transform ch in go.transform.children)
				Collect(ch.gameObject, list, false);
		}

		public void SetActiveRecursively(bool state)
		{
			SetActiveTree(this, state);
			if (state) Scene.AwakeTree(this);
		}

		static void SetActiveTree(GameObject go, bool state)
		{
			go.activeSelf = state;
			foreach (Transform ch in go.transform.children) SetActiveTree(ch.gameObject, state);
		}

		/// <summary>
		/// The whole name is compared, so a name with slashes matches only an object literally
		/// named that way, whereas Unity's Find also resolves such hierarchy paths.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Scene.objects)
				if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		internal override void DestroyNow()
		{
			Transform t = transform;
			if (t.parent != null) t.parent.children.Remove(t);
			t.parent = null;
			DestroyTree(this);
		}

		static void DestroyTree(GameObject go)
		{
			go.destroyed = true;
			Scene.objects.Remove(go);
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				if (c is MonoBehaviour mb) Scene.behaviours.Remove(mb);
			}
			foreach (Transform ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject);
		}

		internal override Object CloneObject()
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> src = new List<Component>();
			GameObject root = CloneTree(this, null, map, src);
			foreach (Component c in src) c.CopyInto((Component)map[c], map);
			root.name = name + "(Clone)";
			Scene.AwakeTree(root);
			return root;
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<Component> src)
		{
			GameObject go = new GameObject(s.name, false);
			go.activeSelf = s.activeSelf;
			go.m_layer = s.m_layer;
			Transform st = s.transform, t = go.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.m_localScale = st.m_localScale;
			if (parent != null) t.SetParent(parent);
			map[s] = go;
			map[st] = t;
			foreach (Component c in s.components)
			{
				if (c is Transform) continue;
				map[c] = go.AddComponent(c.GetType(), false);
				src.Add(c);
			}
			foreach (Transform ch in st.children) CloneTree(ch.gameObject, t, map, src);
			return go;
		}
	}

	// The scene's bookkeeping: live objects and behaviours in creation order.
	internal static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		internal static void TryAwake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			StandIn.Player.Call(mb, "Awake");
		}

		internal static void AwakeTree(GameObject go)
		{
			if (!go.activeSelf) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) TryAwake(mb);
			foreach (Transform ch in go.transform.children.ToArray()) AwakeTree(ch.gameObject);
		}
	}
}
