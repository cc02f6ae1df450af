// Part of the UnityEngine stand-in: its host API (the player loop, input feeding, screen reading).
//
// THIS IS THE STAND-IN'S HOST API, NOT UNITY'S. A host (the example program, the tests) builds the
// scene as a Unity scene would, then drives frames with Player.Tick(), feeds input with SetKey,
// SetButton, SetAxis and AddTouch, and reads the screen with ScreenText().
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;

namespace UnityEngine.StandIn
{
	public static class Player
	{
		internal static readonly List<string> s_urls = new List<string>();
		internal static readonly List<string> s_movies = new List<string>();
		static List<TextRun> s_screen = new List<TextRun>();
		static readonly Dictionary<(Type, string), MethodInfo> s_callbacks = new Dictionary<(Type, string), MethodInfo>();

		// The game's data folder, read by Resources.Load and AssetBundle.LoadFromFile.
		public static string DataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");

		// The screen size in pixels (Camera.pixelWidth/pixelHeight of a full-screen camera).
		public static int ScreenWidth { get; set; } = 960;
		public static int ScreenHeight { get; set; } = 640;

		// The fixed frame step: Time.deltaTime, and what Time.time/realtimeSinceStartup gain a frame.
		public static float DeltaTime
		{
			get => Time.s_deltaTime;
			set => Time.s_deltaTime = value;
		}

		// Frames run so far.
		public static int FrameCount { get; private set; }

		// Set by Application.Quit(); OnApplicationQuit has run once HasQuit is true.
		public static bool QuitRequested { get; set; }
		public static bool HasQuit { get; private set; }

		// What the game asked for: Application.OpenURL calls and Handheld.PlayFullScreenMovie paths.
		public static IReadOnlyList<string> OpenedUrls => s_urls;
		public static IReadOnlyList<string> Movies => s_movies;

		// Strings given to Font.RequestCharactersInTexture during the current frame.
		public static IReadOnlyList<string> RequestedCharacters => Font.s_requested;

		// Exceptions thrown by callbacks. Like Unity, the loop logs them (stderr) and goes on, unless
		// RethrowExceptions is set.
		public static List<Exception> Errors { get; } = new List<Exception>();
		public static bool RethrowExceptions { get; set; }

		// A key goes down or up; GetKeyDown/GetKeyUp are true in the next frame only. Changes fed
		// between two frames are applied one per key per frame, in order.
		public static void SetKey(KeyCode key, bool down) => Input.keys.Set(key, down);

		// Same for Input.GetButtonDown/GetButtonUp by name.
		public static void SetButton(string name, bool down) => Input.buttons.Set(name, down);

		// Input.GetAxisRaw(name) answers this value until it is changed.
		public static void SetAxis(string name, float value) => Input.axes[name] = value;

		// The game controllers Input.GetJoystickNames reports as connected (none by default).
		public static void SetJoystickNames(params string[] names)
		{
			Input.joysticks.Clear();
			Input.joysticks.AddRange(names);
		}

		// A touch seen by Input.touchCount/GetTouch during the next frame only. Phases other than
		// Began are given as numbers: (TouchPhase)1 Moved, 2 Stationary, 3 Ended, 4 Canceled.
		public static void AddTouch(int fingerId, TouchPhase phase, Vector2 position) =>
			Input.pendingTouches.Add(new Touch(fingerId, phase, position));

		public static void Tick(int frames)
		{
			for (int i = 0; i < frames; i++) Tick();
		}

		// One frame: time and input advance, Start for new behaviours, Update, animations,
		// OnPreRender on the cameras' objects (by camera depth), then the screen is read.
		public static void Tick()
		{
			FrameCount++;
			Time.s_time += Time.s_deltaTime;
			Input.BeginFrame();
			Font.s_requested.Clear();

			for (int pass = 0; pass < 16; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
				{
					if (mb.started || !Runnable(mb)) continue;
					mb.started = true;
					any = true;
					Call(mb, "Start");
				}
				if (!any) break;
			}
			foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
				if (mb.started && Runnable(mb)) Call(mb, "Update");

			foreach (GameObject go in Scene.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is Animation a && a.enabled) a.Step(Time.s_deltaTime);
			}

			List<Camera> cams = Cameras();
			foreach (Camera cam in cams)
				foreach (Component c in cam.gameObject.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled) Call(mb, "OnPreRender");
			s_screen = ScreenReader.Read(Cameras());

			if (QuitRequested && !HasQuit) ApplicationQuit();
		}

		// Calls OnApplicationPause(pause) on every behaviour.
		public static void ApplicationPause(bool pause)
		{
			foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
				if (mb.awoken && !mb.destroyed) Call(mb, "OnApplicationPause", pause);
		}

		// Calls OnApplicationQuit on every behaviour (once).
		public static void ApplicationQuit()
		{
			if (HasQuit) return;
			HasQuit = true;
			foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
				if (mb.awoken && !mb.destroyed) Call(mb, "OnApplicationQuit");
		}

		// The text drawn in the last frame: runs of glyphs on one line, by camera depth, then top to
		// bottom, then left to right. Positions are screen pixels, y from the top.
		public static IReadOnlyList<TextRun> ScreenText() => s_screen;

		// ScreenText() as lines "x,y text" (x, y rounded half up).
		public static string ScreenTextDump()
		{
			StringBuilder sb = new StringBuilder();
			foreach (TextRun r in s_screen) sb.Append(r).Append('\n');
			return sb.ToString();
		}

		// Empties the scene and clears time, input, caches and records (keeps DataPath, screen size
		// and DeltaTime), e.g. between tests.
		public static void Reset()
		{
			foreach (GameObject go in Scene.objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) Object.Destroy(go);
			Scene.objects.Clear();
			Scene.behaviours.Clear();
			Time.s_time = 0;
			FrameCount = 0;
			Input.Reset();
			AssetStore.Clear();
			Font.s_requested.Clear();
			s_urls.Clear();
			s_movies.Clear();
			s_screen = new List<TextRun>();
			QuitRequested = false;
			HasQuit = false;
			Errors.Clear();
		}

		static bool Runnable(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) return false;
			if (!mb.awoken) Scene.TryAwake(mb);
			return !mb.destroyed;
		}

		// Enabled cameras on active objects, by depth (then creation order).
		static List<Camera> Cameras()
		{
			List<Camera> cams = new List<Camera>();
			foreach (GameObject go in Scene.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is Camera cam && cam.enabled) cams.Add(cam);
			}
			List<Camera> sorted = new List<Camera>(cams);
			sorted.Sort((a, b) => a.depth != b.depth ? a.depth.CompareTo(b.depth) : cams.IndexOf(a).CompareTo(cams.IndexOf(b)));
			return sorted;
		}

		// Calls a Unity message method (public or not) if the behaviour's class has one.
		internal static void Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = Callback(mb.GetType(), name, arg != null);
			if (m == null) return;
			try
			{
				m.Invoke(mb, arg == null ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Exception inner = e.InnerException ?? e;
				Errors.Add(inner);
				Console.Error.WriteLine(mb.GetType().Name + "." + name + ": " + inner);
				if (RethrowExceptions) ExceptionDispatchInfo.Capture(inner).Throw();
			}
		}

		static MethodInfo Callback(Type type, string name, bool boolArg)
		{
			lock (s_callbacks)
			{
				if (s_callbacks.TryGetValue((type, name), out MethodInfo m)) return m;
				Type[] args = boolArg ? new[] { typeof(bool) } : Type.EmptyTypes;
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
				s_callbacks[(type, name)] = m;
				return m;
			}
		}
	}

	// A run of text on the screen: screen pixels, y from the top; Depth is the camera's depth.
	public sealed class TextRun
	{
		public string Text;
		public float X;
		public float Y;
		public float Width;
		public float Height;
		public Color Color;
		public float Depth;

		public override string ToString() => $"{(int)Math.Floor(X + 0.5f)},{(int)Math.Floor(Y + 0.5f)} {Text}";
	}
}
