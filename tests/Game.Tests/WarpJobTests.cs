using Xunit;

public class WarpJobTests
{
	// Holds a key for a cell's walk; when the map script's step-count battle has begun, the auto
	// command wins it and the result screen is tapped away (as example/warp.txt does).
	static void Step(Host host, string key)
	{
		host.Run("hold " + key + " 4");
		host.Run("frames 120");
		if (host.App.gamPha == 34)
		{
			foreach (string line in new[] { "tap 18 380", "frames 200", "tap 480 320", "frames 60" }) host.Run(line);
		}
		Assert.Equal(13, host.App.gamPha);
	}

	// From the start cell (4, 3) right through the room's door (9, 3) to (11, 3) outside the room.
	static Host ThroughTheDoor()
	{
		Host host = NewGameTests.NewGameToField();
		for (int i = 0; i < 5; i++) Step(host, "RightArrow");
		Assert.Equal(new[] { 11 * 60, 3 * 60 }, new int[] { host.App.gchr_x[host.App.plyIdx], host.App.gchr_y[host.App.plyIdx] });
		return host;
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
		foreach (string line in new[] { "frames 240", "tap 18 380", "frames 200", "tap 480 320", "frames 60", "back", "frames 30", "tap 636 352", "frames 5", "tap 636 352", "frames 120", "tap 762 431", "frames 5", "tap 762 431", "frames 5", "tap 762 431", "frames 60", "tap 98 189", "frames 30", "tap 480 460", "frames 30", "tap 660 363", "frames 30" }) host.Run(line);
		Assert.Equal(new[] { 20, 1, 21 }, new int[] { app.scr_hensu[299], app.scr_hensu[300], app.scr_hensu[260] });
		Assert.Contains("次のマップ１階", host.Screen());
	}

	// The ice cell (12, 2): walking up onto it from (12, 3), the player slides on onto the hole
	// (12, 1) and falls: with no pit row for it (fall_area_tbl), the player is put back on the cell
	// it came into the map on, (4, 3), in the room, and steps up from it.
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
	}

	// The web on (11, 2) (a placeholder cobweb_tbl row): a key held four frames walks a whole cell
	// (as onto the web from (11, 3)), but while the player's feet are in the web (cobweb_speed_down_chk)
	// a third of it: the walk on up out of it goes 20 pixels.
	[Fact]
	public void The_web_slows_the_player_walking_out_of_it()
	{
		Host host = ThroughTheDoor();
		gameSystem.GameLib app = host.App;
		Step(host, "UpArrow");
		host.Run("hold UpArrow 4");
		Assert.Equal(2 * 60 - 20, app.gchr_y[app.plyIdx]);
	}
}
