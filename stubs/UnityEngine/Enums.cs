// Part of the UnityEngine stand-in: the engine enums the game uses, with Unity's numeric values.
namespace UnityEngine
{
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public enum CameraClearFlags { SolidColor = 2, Depth = 3 }

	public enum FilterMode { Point = 0, Bilinear = 1 }

	public enum FullScreenMovieControlMode { CancelOnInput = 2 }

	public enum FullScreenMovieScalingMode { AspectFill = 2, Fill = 3 }

	public enum QueueMode { CompleteOthers = 0 }

	public enum Space { Self = 1 }

	public enum TextureFormat { ARGB32 = 5 }

	// Other phases are fed by the host as numbers (Moved 1, Stationary 2, Ended 3, Canceled 4).
	public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }

	public enum WrapMode { Loop = 2, ClampForever = 8 }

	public enum KeyCode
	{
		Return = 13, Escape = 27,
		A = 97, B = 98, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, R = 114, T = 116, U = 117, V = 118, X = 120, Y = 121,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287,
		RightShift = 303, LeftShift = 304, Menu = 319,
	}
}
