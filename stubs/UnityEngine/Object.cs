// Part of the UnityEngine stand-in: UnityEngine.Object (identity, destroy-equals-null, Instantiate).
using System;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050 // NotSerialized and Serializable flags are what Unity's cloning follows

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		string m_name = "";
		/// <summary>
		/// This id is an internal field here, while Unity exposes it through GetInstanceID.
		/// </summary>
		internal int instanceId = ++s_nextId;
		internal bool destroyed;

		public string name
		{
			get => GetName();
			set => SetName(value);
		}

		internal virtual string GetName() => m_name;
		internal virtual void SetName(string value) => m_name = value ?? "";

		// A destroyed object counts as null, as in Unity.
		internal static bool IsNull(Object o) => (object)o == null || o.destroyed;

		public static bool operator ==(Object x, Object y)
		{
			if (ReferenceEquals(x, y)) return true;
			return IsNull(x) && IsNull(y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public override bool Equals(object other)
		{
			if (other == null) return destroyed;
			return other is Object o && this == o;
		}

		public override int GetHashCode() => instanceId;

		/// <summary>
		/// Destruction happens at once and no OnDestroy is called, unlike Unity, which calls
		/// OnDestroy and delays the actual destruction until after the current Update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return original.CloneObject();
		}

		internal virtual void DestroyNow() => destroyed = true;

		internal virtual Object CloneObject()
		{
			Object c = (Object)MemberwiseClone();
			c.instanceId = ++s_nextId;
			c.m_name = m_name + "(Clone)";
			return c;
		}
	}

	// Copies component data for Instantiate: Object references inside the cloned tree are remapped,
	// arrays and [Serializable] classes are copied deeply, other references are shared.
	internal static class Cloner
	{
		static readonly Dictionary<(Type, Type), FieldInfo[]> s_fields = new Dictionary<(Type, Type), FieldInfo[]>();

		// Instance fields declared between type and stop (exclusive), without [NonSerialized] ones.
		internal static FieldInfo[] Fields(Type type, Type stop)
		{
			lock (s_fields)
			{
				if (s_fields.TryGetValue((type, stop), out FieldInfo[] f)) return f;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!fi.IsNotSerialized) list.Add(fi);
				f = list.ToArray();
				s_fields[(type, stop)] = f;
				return f;
			}
		}

		internal static void CopyFields(object src, object dst, Type stop, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo fi in Fields(src.GetType(), stop))
				fi.SetValue(dst, Copy(fi.GetValue(src), map, 0));
		}

		internal static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string || depth > 32) return v;
			if (v is Array a)
			{
				if (a.Rank != 1) return a.Clone();
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object n = Activator.CreateInstance(t);
				foreach (FieldInfo fi in Fields(t, null))
					fi.SetValue(n, Copy(fi.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}
	}
}
