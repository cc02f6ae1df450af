// Part of the UnityEngine stand-in: Component, Behaviour and MonoBehaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject => m_gameObject;

		public Transform transform => m_gameObject?.transform;

		// Unity 4: the Camera on the same GameObject.
		public Camera camera => m_gameObject?.GetComponent<Camera>();

		// A component's name is its GameObject's name.
		internal override string GetName() => m_gameObject != null ? m_gameObject.name : base.GetName();
		internal override void SetName(string value)
		{
			if (m_gameObject != null) m_gameObject.name = value;
			else base.SetName(value);
		}

		internal override void DestroyNow()
		{
			if (this is Transform) return;
			destroyed = true;
			m_gameObject?.components.Remove(this);
			if (this is MonoBehaviour mb) Scene.behaviours.Remove(mb);
		}

		// Instantiate copies the whole GameObject; a component alone clones its GameObject.
		internal override Object CloneObject()
		{
			GameObject go = (GameObject)m_gameObject.CloneObject();
			int i = m_gameObject.components.IndexOf(this);
			return go.components[i];
		}

		// Copies the data fields of the types below Component into a clone.
		internal virtual void CopyInto(Component dst, Dictionary<Object, Object> map) =>
			Cloner.CopyFields(this, dst, typeof(Component), map);
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get => m_enabled;
			set => m_enabled = value;
		}
	}

	// Callbacks (Awake, Start, Update, OnPreRender, OnApplicationQuit, OnApplicationPause) are found
	// by name and called by the stand-in's player loop (UnityEngine.StandIn.Player).
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;
	}
}
