// The host's part: builds what the game's Unity scene holds, ticks frames through the stand-in's
// player loop and turns typed commands into input, printing what the screen shows.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

public class Host
{
	public gameSystem Game;
	readonly TextWriter output;

	public Host(TextWriter output)
	{
		this.output = output;
		Player.RethrowExceptions = true;
		GameObject cam = new GameObject();
		cam.name = "Main Camera";
		cam.AddComponent<Camera>();
		cam.AddComponent<clear>();
		GameObject particle = new GameObject();
		particle.name = "Particle2";
		particle.AddComponent<ParticleScript2>();
		Game = cam.AddComponent<gameSystem>();
	}

	public gameSystem.GameLib App => Game.gameLibWork;

	// Screen points are layout points: (0,0) top left of the 960x640 layout.
	static Vector2 Screen(float x, float y) => new Vector2(x, Player.ScreenHeight - y);

	public void Tap(float x, float y)
	{
		Player.AddTouch(0, TouchPhase.Began, Screen(x, y));
		Player.Tick();
		Player.AddTouch(0, TouchPhase.Ended, Screen(x, y));
		Player.Tick();
	}

	public void Drag(float x1, float y1, float x2, float y2, int steps)
	{
		Player.AddTouch(0, TouchPhase.Began, Screen(x1, y1));
		Player.Tick();
		for (int i = 1; i <= steps; i++)
		{
			Player.AddTouch(0, TouchPhase.Moved, Screen(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps));
			Player.Tick();
		}
		Player.AddTouch(0, TouchPhase.Ended, Screen(x2, y2));
		Player.Tick();
	}

	public void Key(KeyCode key, int frames)
	{
		Player.SetKey(key, true);
		Player.Tick(Math.Max(1, frames));
		Player.SetKey(key, false);
		Player.Tick();
	}

	// The connected pad's axes and buttons, named as in the project's input settings.
	const string Pad = "Amazon_";

	// Holds the pad's left stick at (x, y) (-1..1, up positive) for N frames, then lets it go.
	public void Stick(float x, float y, int frames)
	{
		Player.SetAxis(Pad + "LeftStickX", x);
		Player.SetAxis(Pad + "LeftStickY", y);
		Player.Tick(Math.Max(1, frames));
		Player.SetAxis(Pad + "LeftStickX", 0);
		Player.SetAxis(Pad + "LeftStickY", 0);
		Player.Tick();
	}

	// Holds the pad button of that name (A, B, X, Y, R, L, ...) for N frames, then lets it go.
	public void Button(string name, int frames)
	{
		Player.SetButton(Pad + name, true);
		Player.Tick(Math.Max(1, frames));
		Player.SetButton(Pad + name, false);
		Player.Tick();
	}

	// The phase, then each text run of the last frame: "x,y text", with its colour when not white
	// (a highlighted entry is drawn yellow).
	public string Screen()
	{
		string s = "phase " + App.gamPha + " mode " + App.gamMod + "\n";
		foreach (TextRun r in Player.ScreenText())
		{
			string col = r.Color.r >= 0.99f && r.Color.g >= 0.99f && r.Color.b >= 0.99f ? "" :
				string.Format(" #{0:x2}{1:x2}{2:x2}", (int)(r.Color.r * 255 + 0.5f), (int)(r.Color.g * 255 + 0.5f), (int)(r.Color.b * 255 + 0.5f));
			s += (int)Math.Floor(r.X + 0.5f) + "," + (int)Math.Floor(r.Y + 0.5f) + " " + r.Text + col + "\n";
		}
		return s;
	}

	// The battle's 3D view, which the screen's text does not show: the acting character's model
	// (position, facing, scale) and the 3D camera (position, facing, field of view).
	public string Scene()
	{
		GameObject a = Game.now_act_ply_obj;
		GameObject c = Game.gcam_kp;
		string s = "actor " + (a == null ? "none" : a.name + " at " + Vec(a.transform.position) + " facing " + Facing(a.transform) + " scale " + Vec(a.transform.localScale)) + "\n";
		return s + "camera " + (c == null ? "none" : "at " + Vec(c.transform.position) + " facing " + Facing(c.transform) + " fov " + c.GetComponent<Camera>().fieldOfView.ToString("0.#")) + "\n";
	}

	public static string Vec(Vector3 v) => string.Format("({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);

	// The direction the object's forward axis (z) points to.
	public static string Facing(Transform t)
	{
		GameObject probe = new GameObject();
		probe.transform.rotation = t.rotation;
		probe.transform.Translate(new Vector3(0, 0, 1), Space.Self);
		string f = Vec(probe.transform.position);
		UnityEngine.Object.Destroy(probe);
		return f;
	}

	// Runs one command line; false when it is not understood.
	public bool Run(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		switch (w[0])
		{
		case "frames": Player.Tick(w.Length > 1 ? int.Parse(w[1]) : 1); return true;
		case "tap": Tap(float.Parse(w[1]), float.Parse(w[2])); return true;
		case "drag": Drag(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]), 5); return true;
		case "press":
		case "hold":
			KeyCode key;
			if (!Enum.TryParse(w[1], true, out key)) return false;
			Key(key, w[0] == "hold" && w.Length > 2 ? int.Parse(w[2]) : 1);
			return true;
		case "back": Key(KeyCode.Escape, 1); return true;
		case "pad": Player.SetJoystickNames("pad"); return true;
		case "stick": Stick(float.Parse(w[1]), float.Parse(w[2]), w.Length > 3 ? int.Parse(w[3]) : 1); return true;
		case "button": Button(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); return true;
		case "screen": output.WriteLine(Screen()); return true;
		case "scene": output.WriteLine(Scene()); return true;
		}
		return false;
	}
}
