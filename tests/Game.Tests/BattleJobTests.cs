using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

public class BattleJobTests
{
	// Boots to the title and starts a new game to the field of area 20, as NewGameTests does.
	static Host NewGameToField() => NewGameTests.NewGameToField();

	// Runs single frames until gamPha is phase (or done holds, when given), at most max frames.
	static void FramesUntil(Host host, int phase, int max, Func<bool> done = null)
	{
		for (int i = 0; i < max && (done != null ? !done() : host.App.gamPha != phase); i++) host.Run("frames 1");
	}

	// The first map's script asks for a battle (group 0) after ten steps: walking three cells right
	// and back leads through the battle setup (32, 49, 33, 52, 75, 76, 77) into the battle, 34, where
	// the attack command and a target start the attack. Its effects play out and end, the hit kills
	// the enemy, and after the result screen the battle goes back to the field (47, 37, 71, 13).
	[Fact]
	public void An_encounter_on_the_first_map_starts_a_battle_and_the_attack_command_attacks()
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
		// The party member is quicker and gets the command column (btl_pha 2).
		FramesUntil(host, -1, 300, () => app.btl_pha == 2);
		Assert.Equal(2, app.btl_pha);
		Assert.Equal(0, app.btl_act_que_tbl[0]);
		// Attack (right-hand column, bottom) opens the enemy picker (7); the enemy stands in area 9,
		// the picker's bottom-left slot, and a second tap on it confirms.
		host.Run("tap 900 450");
		host.Run("frames 10");
		Assert.Equal(7, app.btl_pha);
		host.Run("tap 788 462");
		host.Run("frames 10");
		host.Run("tap 788 462");
		// The attack plays out (4) until its hits wait for the numbers and the effect (0x20).
		FramesUntil(host, -1, 300, () => app.btl_pha == 0x20);
		Assert.Equal(0x20, app.btl_pha);
		Assert.Equal(34, app.gamPha);
		// The effect ends and gives its count back, so the action ends (5) and the damage lands: the
		// weak enemy dies of the one hit.
		FramesUntil(host, -1, 300, () => app.btl_pha == 5);
		Assert.Equal(5, app.btl_pha);
		Assert.Equal(0, app.btl_chr_hp[app.btl_ply_max]);
		// Victory: the result screen (19).
		FramesUntil(host, -1, 300, () => app.btl_pha == 19);
		Assert.Equal(19, app.btl_pha);
		Assert.Equal(34, app.gamPha);
		// Taps on the result screen end the battle; the way back to the field passes 47, 37 and 71.
		var phases = new System.Collections.Generic.List<int>();
		for (int i = 0; i < 10 && app.gamPha == 34; i++)
		{
			host.Run("tap 480 320");
			FramesUntil(host, -1, 60, () => app.gamPha != 34);
		}
		FramesUntil(host, -1, 300, () => { if (phases.Count == 0 || phases[phases.Count - 1] != app.gamPha) phases.Add(app.gamPha); return app.gamPha == 13; });
		Assert.Equal(13, app.gamPha);
		Assert.Equal(new[] { 47, 37, 71, 13 }, phases.ToArray());
	}
}
