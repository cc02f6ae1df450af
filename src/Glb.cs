/*
 * The game's globals: the running gameSystem, the main camera and the movie flags (Wk), and the
 * blend constants of the 2D draw requests (Def).
 */
using UnityEngine;

public static class Glb
{
	public static class Wk
	{
		public static gameSystem game_system;
		public static Camera main_camear;
		public static int mv_req_flg;		// set to 1 when a movie is asked for
		public static int mv_nexus_flg;		// 0 plays movies AspectFill, any other value Fill
	}

	public static class Def
	{
		// Values of the blend field of req_flg (mask 0x0f0, dblend = field >> 4): normal is 0 and
		// additive is KEY_DIR_2 (16). drawLine stores the value as it comes (gameSystem.image_load_shapes.cs:639), so it must
		// already be the field value.
		public const int SPR_BLEND_NORMAL = 0;
		public const int SPR_BLEND_ADD = 16;
	}
}
