using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

public class NewGameTests
{
	// The name entry the map script opens for the leader on the field's first frame, as in newgame.txt:
	// 削除 twice (the default name ア deleted), や three times (ゆ), か three times (き), ら twice, 削除 twice,
	// 決定 twice, はい.
	static readonly string[] NameEntry = { "tap 107 467", "frames 5", "tap 107 467", "frames 30",
		"tap 479 357", "frames 5", "tap 479 357", "frames 5", "tap 479 357", "frames 30",
		"tap 479 137", "frames 5", "tap 479 137", "frames 5", "tap 479 137", "frames 30",
		"tap 641 357", "frames 5", "tap 641 357", "frames 30", "tap 107 467", "frames 5", "tap 107 467", "frames 30",
		"tap 852 467", "frames 5", "tap 852 467", "frames 10", "tap 660 363", "frames 30" };

	// ニューゲーム, the さくさく mode, the prologue, the map load and the name entry reach the field of area 20.
	internal static Host NewGameToField()
	{
		Host host = StartTests.BootToTitle();
		foreach (string line in new[] { "tap 447 431", "frames 5", "tap 447 431", "frames 30" }) host.Run(line);
		Assert.Equal(57, host.App.gamPha);
		foreach (string line in new[] { "tap 243 421", "frames 5", "tap 243 421", "frames 30" }) host.Run(line);
		Assert.Equal(43, host.App.gamPha);
		host.Run("frames 500");
		host.Run("frames 210");
		Assert.Contains("名前を決めてください", host.Screen());
		foreach (string line in NameEntry) host.Run(line);
		return host;
	}

	[Fact]
	public void New_game_reaches_the_field_of_the_first_map_and_the_player_walks()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		Assert.Equal(13, app.gamPha);
		Assert.Equal(20, app.scr_hensu[299]);
		int x = app.gchr_x[app.plyIdx];
		int y = app.gchr_y[app.plyIdx];
		// The script puts the player on cell (4, 3).
		Assert.Equal(4 * 60, x);
		Assert.Equal(3 * 60, y);
		// The room (10x8 cells) is centred on the screen: cell (7, 3) is at 600-660, 260-320.
		// Tapping it walks the player three cells to the right.
		host.Run("tap 630 290");
		host.Run("frames 60");
		Assert.Equal(7 * 60, app.gchr_x[app.plyIdx]);
		Assert.Equal(y, app.gchr_y[app.plyIdx]);
	}

	// The name typed there is the leader's name afterwards: the status screen shows it.
	[Fact]
	public void The_name_typed_at_the_start_is_the_leaders_name()
	{
		Host host = NewGameToField();
		Assert.Equal("ゆき", host.App.ply_name_tbl[0]);
		foreach (string line in new[] { "press Menu", "frames 30", "tap 338 101", "frames 30" }) host.Run(line);
		Assert.Contains("ゆき", host.Screen());
	}
}
