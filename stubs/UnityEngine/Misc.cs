// Part of the UnityEngine stand-in: Application, Debug, GL, Handheld, SystemInfo, AudioSource, Random.
using System;

namespace UnityEngine
{
	public static class Application
	{
		// Recorded for the host (UnityEngine.StandIn.Player.OpenedUrls).
		public static void OpenURL(string url) => StandIn.Player.s_urls.Add(url);

		// Only sets a flag (UnityEngine.StandIn.Player.QuitRequested); the player loop then calls
		// OnApplicationQuit at the end of the frame.
		public static void Quit() => StandIn.Player.QuitRequested = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
	}

	public static class GL
	{
		// No GPU: nothing to clear.
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
	}

	public static class Handheld
	{
		// Recorded for the host (UnityEngine.StandIn.Player.Movies); nothing is played.
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			StandIn.Player.s_movies.Add(path);
			return true;
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem => "Linux (UnityEngine stand-in)";
		public static string graphicsDeviceName => "No GPU (UnityEngine stand-in)";
	}

	public sealed class AudioSource : Behaviour
	{
		float m_volume = 1f;

		public float volume { get => m_volume; set => m_volume = value; }
		// No sound device: a play is counted so the host can see it.
		public int playCount;
		public void Play() { playCount++; }
	}

	// Only named by the game (`using Random = UnityEngine.Random;`); no member is used.
	public static class Random { }
}
