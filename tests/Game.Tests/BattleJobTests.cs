using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

public class BattleJobTests
{
	// Boots to the title and starts a new game to the field of area 20, as NewGameTests does.
	static Host NewGameToField()
	{
		Player.Reset();
		string save = Path.Combine(AppContext.BaseDirectory, "save");
		if (Directory.Exists(save)) Directory.Delete(save, true);
		Host host = new Host(TextWriter.Null);
		foreach (string line in new[] { "frames 120", "tap 480 320", "frames 20", "tap 480 490", "frames 300", "tap 480 320", "frames 10" }) host.Run(line);
		foreach (string line in new[] { "tap 447 431", "frames 5", "tap 447 431", "frames 30" }) host.Run(line);
		foreach (string line in new[] { "tap 243 421", "frames 5", "tap 243 421", "frames 30" }) host.Run(line);
		host.Run("frames 500");
		host.Run("frames 60");
		return host;
	}

	// Runs single frames until gamPha is phase, at most max frames.
	static void FramesUntil(Host host, int phase, int max)
	{
		for (int i = 0; i < max && host.App.gamPha != phase; i++) host.Run("frames 1");
	}

	// The first map's script asks for a battle (group 0) after ten steps: walking three cells right
	// and back leads through the battle setup (32, 49, 33, 52, 75, 76, 77) into the battle, 34.
	[Fact]
	public void Walking_on_the_first_map_meets_an_encounter_and_the_battle_starts()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		Assert.Equal(13, app.gamPha);
		host.Run("tap 630 290");
		host.Run("frames 60");
		Assert.Equal(13, app.gamPha);
		host.Run("tap 450 290");
		FramesUntil(host, 34, 300);
		Assert.Equal(34, app.gamPha);
		Assert.Equal(0, app.scr_hensu[317]);
		// One party member and one enemy.
		Assert.Equal(1, app.btl_ply_max);
		Assert.True(app.btl_chr_hp[app.btl_ply_max] > 0);
	}
}
