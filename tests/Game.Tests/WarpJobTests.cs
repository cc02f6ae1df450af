using Xunit;

public class WarpJobTests
{
	// Holds a key for a cell's walk.
	static void Step(Host host, string key) => Walk(host, "hold " + key + " 4");

	// Runs a walk's command (a held key or a tap) and 120 frames; when the map script's step-count
	// battle has begun, the auto command wins it and the result screen is tapped away (as
	// example/warp.txt does).
	static void Walk(Host host, string command)
	{
		host.Run(command);
		host.Run("frames 120");
		if (host.App.gamPha == 34)
		{
			foreach (string line in new[] { "tap 18 380", "frames 200", "tap 480 320", "frames 60" }) host.Run(line);
		}
		Assert.Equal(13, host.App.gamPha);
	}

	static int[] Cell(Host host) => new int[] { host.App.gchr_x[host.App.plyIdx], host.App.gchr_y[host.App.plyIdx] };

	// From the start cell (4, 3) right through the room's door (its in-map warp on (8, 3)) to (11, 3)
	// outside the room, back by the left key (the warp on (10, 3)) onto (7, 3) and out again.
	static Host ThroughTheDoor()
	{
		Host host = NewGameTests.NewGameToField();
		for (int i = 0; i < 4; i++) Step(host, "RightArrow");
		Assert.Equal(new[] { 11 * 60, 3 * 60 }, Cell(host));
		Step(host, "LeftArrow");
		Assert.Equal(new[] { 7 * 60, 3 * 60 }, Cell(host));
		Step(host, "RightArrow");
		Assert.Equal(new[] { 11 * 60, 3 * 60 }, Cell(host));
		return host;
	}

	// A tap walks the player to (7, 3) (the step count cleared first, so no battle on the way). The map
	// script's step-count battle (its count, scr_hensu[1097], set to come three key frames on) stops
	// the player at x 465, inside the door's warp on (8, 3), before that warp is taken. After it, the
	// right key takes the player through the door to (11, 3); back on (7, 3), after the same battle the
	// left key walks it back into the room.
	[Fact]
	public void After_a_battle_in_the_door_the_next_step_takes_it_through_or_back()
	{
		Host host = NewGameTests.NewGameToField();
		void BattleInTheDoor()
		{
			Assert.Equal(new[] { 7 * 60, 3 * 60 }, Cell(host));
			host.App.scr_hensu[1097] = 8;
			Walk(host, "hold RightArrow 4");
			Assert.Equal(new[] { 465, 3 * 60 }, Cell(host));
		}
		host.App.scr_hensu[1097] = 0;
		Walk(host, "tap 630 290");
		BattleInTheDoor();
		Step(host, "RightArrow");
		Assert.Equal(new[] { 11 * 60, 3 * 60 }, Cell(host));
		Step(host, "LeftArrow");
		BattleInTheDoor();
		Step(host, "LeftArrow");
		Assert.Equal(new[] { 405, 3 * 60 }, Cell(host));
	}

	// A tap on the door's gap (9, 3) walks the player into the door and through it; from (11, 3), a
	// tap on the gap, drawn at (360, 210) by the view that follows the player, takes it back to (7, 3).
	[Fact]
	public void A_tap_on_the_door_takes_the_player_through_it_from_either_side()
	{
		Host host = NewGameTests.NewGameToField();
		Walk(host, "tap 750 290");
		Assert.Equal(new[] { 11 * 60, 3 * 60 }, Cell(host));
		Walk(host, "tap 360 210");
		Assert.Equal(new[] { 7 * 60, 3 * 60 }, Cell(host));
	}

	// Outside the room the view is bounded by the whole map (30x20 cells) and follows the player;
	// the warp on (13, 3) loads the second map (area 20 place 1) with the player on (2, 4) and its
	// name shown; its warp on (1, 4) brings the player back to (12, 3) with the first map's name.
	// A save made on the second map (System → Save, data 1), loaded by the title's ロードゲーム (its
	// first tap ends the title's logo wait, the second selects it, the third opens), resumes there.
	[Fact]
	public void A_warp_leads_to_the_second_map_and_its_warp_back()
	{
		Host host = ThroughTheDoor();
		gameSystem.GameLib app = host.App;
		Assert.Equal(30 * 60, app.scr_max_x);
		int scr = app.scr_x;
		Step(host, "RightArrow");
		Assert.True(app.scr_x > scr);
		host.Run("hold RightArrow 4");
		host.Run("frames 30");
		Assert.Equal(new[] { 20, 1, 21 }, new int[] { app.scr_hensu[299], app.scr_hensu[300], app.scr_hensu[260] });
		host.Run("frames 30");
		Assert.Contains("次のマップ１階", host.Screen());
		foreach (string line in new[] { "press Menu", "frames 30", "tap 338 277", "frames 30", "tap 98 189", "frames 30", "tap 480 460", "frames 30", "tap 660 363", "frames 90", "back", "frames 30", "back", "frames 30", "back", "frames 30" }) host.Run(line);
		host.Run("hold LeftArrow 8");
		host.Run("frames 60");
		Assert.Equal(new[] { 20, 0, 20 }, new int[] { app.scr_hensu[299], app.scr_hensu[300], app.scr_hensu[260] });
		Assert.Equal(new[] { 12 * 60, 3 * 60 }, new int[] { app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] });
		Assert.Contains("最初のマップ", host.Screen());
		// The map script's battle comes at once. Then up onto the ice: the fall puts the player back on
		// (12, 3), the cell it came into the map on, where the view takes the whole map's scroll
		// rectangle again and the player steps a cell on (down, the script's facing).
		foreach (string line in new[] { "frames 240", "tap 18 380", "frames 200", "tap 480 320", "frames 60", "hold UpArrow 4", "frames 90" }) host.Run(line);
		Assert.Equal(new[] { 12 * 60, 4 * 60 }, Cell(host));
		Assert.Equal(30 * 60, app.scr_max_x);
		foreach (string line in new[] { "back", "frames 30", "tap 636 352", "frames 5", "tap 636 352", "frames 120", "tap 762 431", "frames 5", "tap 762 431", "frames 5", "tap 762 431", "frames 60", "tap 98 189", "frames 30", "tap 480 460", "frames 30", "tap 660 363", "frames 30" }) host.Run(line);
		Assert.Equal(new[] { 20, 1, 21 }, new int[] { app.scr_hensu[299], app.scr_hensu[300], app.scr_hensu[260] });
		Assert.Contains("次のマップ１階", host.Screen());
	}

	// The raised cells (11-12, 5-6, height 2): from the stair (12, 4) the player steps down onto (12, 5);
	// the right key off their side hops it down onto (13, 5) (ply_act_go's hop by ply_act_ach_tbl), and it
	// walks on (the step count cleared before each step, so no battle on the way).
	[Fact]
	public void The_player_steps_onto_the_raised_cells_from_the_stair_and_hops_off_their_side()
	{
		Host host = ThroughTheDoor();
		void StepOn(string key)
		{
			host.App.scr_hensu[1097] = 0;
			Step(host, key);
		}
		foreach (string key in new[] { "RightArrow", "DownArrow", "DownArrow" }) StepOn(key);
		Assert.Equal(new[] { 12 * 60, 5 * 60 }, Cell(host));
		StepOn("RightArrow");
		Assert.Equal(new[] { 13 * 60, 5 * 60 }, Cell(host));
		StepOn("RightArrow");
		Assert.Equal(new[] { 14 * 60, 5 * 60 }, Cell(host));
	}

	// The ice cell (12, 2): walking up onto it from (12, 3), the player slides on onto the hole
	// (12, 1) and falls: with no pit row for it (fall_area_tbl), the player is put back on the cell
	// it came into the map on, (4, 3), in the room, and steps up from it. The fall reloads the map's
	// characters; the door's warps are made again and take the player out of the room.
	[Fact]
	public void The_ice_slides_the_player_into_the_hole_and_the_fall_puts_it_back_in_the_room()
	{
		Host host = ThroughTheDoor();
		gameSystem.GameLib app = host.App;
		Step(host, "RightArrow");
		Assert.Equal(12 * 60, app.gchr_x[app.plyIdx]);
		host.Run("hold UpArrow 4");
		host.Run("frames 10");
		Assert.Equal(new[] { 12 * 60, 1 * 60 }, new int[] { app.gchr_x[app.plyIdx] / 60 * 60, app.gchr_y[app.plyIdx] / 60 * 60 });
		host.Run("frames 30");
		Assert.Equal(new[] { 4 * 60, 2 * 60 }, new int[] { app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] });
		Assert.Equal(10 * 60, app.scr_max_x);
		foreach (string key in new[] { "DownArrow", "RightArrow", "RightArrow", "RightArrow", "RightArrow" }) Step(host, key);
		Assert.Equal(new[] { 11 * 60, 3 * 60 }, Cell(host));
	}

	// The web on (11, 2) (a placeholder cobweb_tbl row): a key held four frames walks a whole cell
	// (as onto the web from (11, 3)), but while the player's feet are in the web (cobweb_speed_down_chk)
	// a third of it: the walk on up out of it goes 20 pixels.
	[Fact]
	public void The_web_slows_the_player_walking_out_of_it_and_a_tap_on_the_hole_beyond_takes_it_in()
	{
		Host host = ThroughTheDoor();
		gameSystem.GameLib app = host.App;
		Step(host, "UpArrow");
		host.Run("hold UpArrow 4");
		Assert.Equal(2 * 60 - 20, app.gchr_y[app.plyIdx]);
		// On up to (11, 1), then right: the walk stops short of the hole (12, 1), two corners of the
		// player's box on it. A tap on the hole (the second: the first brings the step-count battle)
		// takes the player into it (talk_chk reads chr_ver_chk_tbl): the fall puts it back in the room on
		// (4, 3), and it steps a cell on.
		host.Run("hold UpArrow 8");
		Step(host, "RightArrow");
		Assert.Equal(new[] { 12 * 60 - 45, 60 }, Cell(host));
		Walk(host, "tap 525 90");
		host.Run("tap 525 90");
		host.Run("frames 120");
		Assert.Equal(new[] { 5 * 60, 3 * 60 }, Cell(host));
		Assert.Equal(10 * 60, app.scr_max_x);
	}
}
