using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

public class NewGameTests
{
	// ニューゲーム, the さくさく mode, the prologue and the map load reach the field of area 20.
	internal static Host NewGameToField()
	{
		Host host = StartTests.BootToTitle();
		foreach (string line in new[] { "tap 447 431", "frames 5", "tap 447 431", "frames 30" }) host.Run(line);
		Assert.Equal(57, host.App.gamPha);
		foreach (string line in new[] { "tap 243 421", "frames 5", "tap 243 421", "frames 30" }) host.Run(line);
		Assert.Equal(43, host.App.gamPha);
		host.Run("frames 500");
		host.Run("frames 60");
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
}
