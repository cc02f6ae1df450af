// Part of the UnityEngine stand-in: Input, Touch and Time, answering from what the host feeds.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		int m_fingerId;
		TouchPhase m_phase;
		public Vector2 position;

		internal Touch(int fingerId, TouchPhase phase, Vector2 position)
		{
			m_fingerId = fingerId;
			m_phase = phase;
			this.position = position;
		}

		public int fingerId => m_fingerId;
		public TouchPhase phase => m_phase;
	}

	public static class Input
	{
		internal static readonly EdgeInput<KeyCode> keys = new EdgeInput<KeyCode>();
		internal static readonly EdgeInput<string> buttons = new EdgeInput<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly List<Touch> pendingTouches = new List<Touch>();
		internal static readonly List<Touch> touches = new List<Touch>();

		public static bool GetKey(KeyCode key) => keys.Held(key);
		public static bool GetKeyDown(KeyCode key) => keys.Down(key);
		public static bool GetKeyUp(KeyCode key) => keys.Up(key);

		public static float GetAxisRaw(string axisName) =>
			axisName != null && axes.TryGetValue(axisName, out float v) ? v : 0f;

		public static bool GetButtonDown(string buttonName) => buttonName != null && buttons.Down(buttonName);
		public static bool GetButtonUp(string buttonName) => buttonName != null && buttons.Up(buttonName);
		public static bool GetButton(string buttonName) => buttonName != null && buttons.Held(buttonName);

		// Names of the connected game controllers (the host sets them); empty while none is.
		internal static readonly List<string> joysticks = new List<string>();
		public static string[] GetJoystickNames() => joysticks.ToArray();

		public static int touchCount => touches.Count;

		public static Touch GetTouch(int index) => touches[index];

		// Called by the player loop at the start of each frame.
		internal static void BeginFrame()
		{
			keys.BeginFrame();
			buttons.BeginFrame();
			touches.Clear();
			touches.AddRange(pendingTouches);
			pendingTouches.Clear();
		}

		internal static void Reset()
		{
			keys.Reset();
			buttons.Reset();
			axes.Clear();
			joysticks.Clear();
			pendingTouches.Clear();
			touches.Clear();
		}
	}

	// Held state with one-frame down/up edges. Changes fed between frames are queued and applied one
	// per key per frame, so a press and release fed together give a down frame, then an up frame.
	internal sealed class EdgeInput<T>
	{
		readonly HashSet<T> m_held = new HashSet<T>();
		readonly HashSet<T> m_down = new HashSet<T>();
		readonly HashSet<T> m_up = new HashSet<T>();
		readonly List<KeyValuePair<T, bool>> m_queue = new List<KeyValuePair<T, bool>>();

		internal void Set(T key, bool down) => m_queue.Add(new KeyValuePair<T, bool>(key, down));

		internal bool Held(T key) => m_held.Contains(key);
		internal bool Down(T key) => m_down.Contains(key);
		internal bool Up(T key) => m_up.Contains(key);

		internal void BeginFrame()
		{
			m_down.Clear();
			m_up.Clear();
			HashSet<T> changed = new HashSet<T>();
			for (int i = 0; i < m_queue.Count; i++)
			{
				KeyValuePair<T, bool> e = m_queue[i];
				if (changed.Contains(e.Key)) continue;
				if (m_held.Contains(e.Key) == e.Value) { m_queue.RemoveAt(i--); continue; }
				changed.Add(e.Key);
				m_queue.RemoveAt(i--);
				if (e.Value) { m_held.Add(e.Key); m_down.Add(e.Key); }
				else { m_held.Remove(e.Key); m_up.Add(e.Key); }
			}
		}

		internal void Reset()
		{
			m_held.Clear();
			m_down.Clear();
			m_up.Clear();
			m_queue.Clear();
		}
	}

	public static class Time
	{
		internal static float s_deltaTime = 1f / 30f;
		internal static double s_time;

		public static float deltaTime => s_deltaTime;
		public static float time => (float)s_time;
		public static float realtimeSinceStartup => (float)s_time;
	}
}
