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
	// The map's visible enemy (slot 0), taken off as when beaten, comes back between the script's
	// message asking for the battle (scr_hensu[317] = 0) and the battle's start, which keeps group 0.
	[Fact]
	public void An_encounter_on_the_first_map_starts_a_battle_and_the_attack_command_attacks()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		Assert.Equal(13, app.gamPha);
		G.Call(host.Game, "emy_pop_kill", app, 0);
		host.Run("tap 630 290");
		host.Run("frames 60");
		Assert.Equal(13, app.gamPha);
		host.Run("tap 450 290");
		FramesUntil(host, -1, 300, () => app.scr_hensu[317] == 0);
		app.emy_repop_time[0] = 1;
		FramesUntil(host, 34, 300);
		Assert.Equal(1, app.emy_active[0]);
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
		// weak enemy dies of the one hit and leaves its area.
		FramesUntil(host, -1, 300, () => app.btl_pha == 5);
		Assert.Equal(5, app.btl_pha);
		Assert.Equal(0, app.btl_chr_hp[app.btl_ply_max]);
		Assert.Equal(-1, app.area_emy_idx_tbl[9 - 5]);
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

	// The battle of the first map (as above) at the party member's first command column (btl_pha 2).
	static Host InBattle()
	{
		Host host = NewGameToField();
		host.Run("tap 630 290");
		host.Run("frames 60");
		host.Run("tap 450 290");
		FramesUntil(host, -1, 600, () => host.App.gamPha == 34 && host.App.btl_pha == 2);
		Assert.Equal(2, host.App.btl_pha);
		host.Run("frames 5");	// the columns slide in
		return host;
	}

	// Defend (right-hand column, second from the top), then frames until the next command column,
	// or until the monster's attack is under way when stop is set, or the battle is left.
	static void Defend(Host host, bool stop = false)
	{
		gameSystem.GameLib app = host.App;
		host.Run("frames 5");
		host.Run("tap 893 192");
		FramesUntil(host, -1, 600, () => app.gamPha != 34 || app.btl_pha == 2 || (stop && app.btl_pha == 4 && app.btl_act_que_tbl[0] == 1));
	}

	// Defends until the party is wiped out and the game-over menu is up (gamPha 39).
	static Host Wiped()
	{
		Host host = InBattle();
		for (int i = 0; i < 10 && host.App.gamPha == 34; i++) Defend(host);
		FramesUntil(host, 39, 60);
		Assert.Equal(39, host.App.gamPha);
		host.Run("frames 10");	// the menu comes up
		return host;
	}

	// The monster's gauge starts further from its turn than the party member's; defending, after
	// 回復の術 on the member (Skill, right-hand column fourth), lets it fill: it attacks the party
	// member (btl_effect 20), the skill's target gone from the table, and its one hit, halved by the
	// guard, is taken when the action ends.
	[Fact]
	public void The_monster_attacks_on_its_turn_and_its_damage_is_taken()
	{
		Host host = InBattle();
		gameSystem.GameLib app = host.App;
		foreach (string line in new[] { "tap 900 366", "frames 30", "tap 542 226", "frames 10", "tap 542 226", "frames 10", "tap 890 509" }) host.Run(line);
		FramesUntil(host, -1, 600, () => app.btl_pha == 2 && app.skillIdxSta == 0);
		for (int i = 0; i < 5 && app.btl_pha == 2; i++) Defend(host, true);
		Assert.Equal(4, app.btl_pha);
		Assert.Equal(20, app.btl_effect);
		Assert.Equal(0, app.Attack_Target);
		Assert.Equal(1, app.tag_set_idx_max);
		int hp = app.btl_chr_hp[0];
		FramesUntil(host, -1, 300, () => app.btl_pha == 2);
		Assert.Equal(2, app.btl_pha);
		Assert.InRange(app.btl_chr_hp[0], 1, hp - 1);
		Assert.Equal(app.btl_chr_hp[0], app.btl_chr_hp_write[0]);
	}

	// A wiped-out party gets the game-over menu; its second entry, confirmed with yes, restarts the
	// battle from its setup (gamPha 49) with the party whole.
	[Fact]
	public void A_wiped_out_party_retries_the_battle_from_its_start()
	{
		Host host = Wiped();
		gameSystem.GameLib app = host.App;
		string s = host.Screen();
		Assert.Contains("ゲームオーバー", s);
		Assert.Contains("戦闘の始めから再挑戦する", s);
		// A tap selects the entry, a second confirms; the question's yes likewise.
		foreach (string line in new[] { "tap 480 340", "frames 10", "tap 480 340", "frames 10" }) host.Run(line);
		Assert.Contains("この戦闘の始めから再挑戦します。", host.Screen());
		foreach (string line in new[] { "tap 480 335", "frames 10", "tap 480 335" }) host.Run(line);
		FramesUntil(host, 49, 60);
		Assert.Equal(49, app.gamPha);
		FramesUntil(host, -1, 300, () => app.gamPha == 34 && app.btl_pha == 2);
		Assert.Equal(2, app.btl_pha);
		Assert.Equal(app.btl_chr_hp_max[0], app.btl_chr_hp[0]);
		Assert.True(app.btl_chr_hp[1] > 0);
	}

	// The game-over menu's last entry goes back to the title.
	[Fact]
	public void A_wiped_out_party_can_go_back_to_the_title()
	{
		Host host = Wiped();
		foreach (string line in new[] { "tap 480 420", "frames 10", "tap 480 420", "frames 10", "tap 480 335", "frames 10", "tap 480 335" }) host.Run(line);
		FramesUntil(host, 7, 60);
		Assert.Equal(7, host.App.gamPha);
	}

	// With 50 points (the billing stand-in sells none, so the test sets them) the first entry revives
	// the party in place: the battle goes on from the turn end with everyone whole.
	[Fact]
	public void A_wiped_out_party_with_50_points_is_revived_and_fights_on()
	{
		Host host = Wiped();
		gameSystem.GameLib app = host.App;
		app.kakin_hensu[0] = 50;
		foreach (string line in new[] { "frames 2", "tap 480 260", "frames 10", "tap 480 260", "frames 10", "tap 480 335", "frames 10", "tap 480 335" }) host.Run(line);
		FramesUntil(host, 34, 60);
		Assert.Equal(34, app.gamPha);
		FramesUntil(host, -1, 300, () => app.btl_pha == 2);
		Assert.Equal(2, app.btl_pha);
		Assert.Equal(app.btl_chr_hp_max[0], app.btl_chr_hp[0]);
		Assert.Equal(-50, app.btl_shouhi_agp_num);
	}

	// Auto (left-hand column, middle) lets the party member choose for itself: it attacks and wins.
	[Fact]
	public void Auto_battle_attacks_and_wins()
	{
		Host host = InBattle();
		gameSystem.GameLib app = host.App;
		host.Run("tap 18 380");
		Assert.True(app.btl_auto_flg);
		FramesUntil(host, -1, 300, () => app.btl_pha == 19);
		Assert.Equal(19, app.btl_pha);
		Assert.Equal(0, app.btl_chr_hp[1]);
	}

	// The map's encounter layer puts one visible enemy (map group 0) two cells above the player; a tap
	// there walks into it and starts its battle. Unlike the script's battle it may be fled: the flee
	// command (left-hand column, top) asks yes or no (49), and yes leaves (16) for the field, where
	// the enemy still stands.
	[Fact]
	public void Walking_into_the_field_enemy_starts_a_battle_that_can_be_fled()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		Assert.Equal(1, app.map_emy_flg);
		Assert.Equal(new[] { 0, 1, 4, 1 }, new[] { app.emy_group_no[0], app.emy_active[0], app.emy_pos_x[0], app.emy_pos_y[0] });
		Assert.Equal(-1, app.emy_group_no[1]);
		host.Run("tap 450 170");
		FramesUntil(host, -1, 600, () => app.gamPha == 34 && app.btl_pha == 2);
		Assert.Equal(2, app.btl_pha);
		Assert.Equal(0, app.btl_emy_pos_num);
		Assert.True(app.btl_esc_flg);
		foreach (string line in new[] { "frames 5", "tap 18 296", "frames 10" }) host.Run(line);
		Assert.Equal(49, app.btl_pha);
		Assert.Contains("戦闘から離脱しますか？", host.Screen());
		host.Run("tap 292 363");
		FramesUntil(host, 13, 300);
		Assert.Equal(13, app.gamPha);
		Assert.Equal(16, app.btl_pha);
		Assert.Equal(1, app.emy_active[0]);
	}

	// Beaten, the field enemy leaves the field (emy_pop_kill); when its count of 100 frames has run
	// out and the player has left its cell, it comes back (emy_repop).
	[Fact]
	public void A_beaten_field_enemy_comes_back_after_its_count()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		host.Run("tap 450 170");
		FramesUntil(host, -1, 600, () => app.gamPha == 34 && app.btl_pha == 2);
		foreach (string line in new[] { "tap 900 450", "frames 10", "tap 788 462", "frames 10", "tap 788 462" }) host.Run(line);
		FramesUntil(host, -1, 600, () => app.btl_pha == 19);
		for (int i = 0; i < 10 && app.gamPha == 34; i++)
		{
			host.Run("tap 480 320");
			FramesUntil(host, -1, 60, () => app.gamPha != 34);
		}
		FramesUntil(host, 13, 300);
		host.Run("frames 150");
		Assert.Equal(0, app.emy_active[0]);
		Assert.Equal(0, app.emy_repop_time[0]);
		host.Run("tap 450 290");
		FramesUntil(host, -1, 150, () => app.emy_active[0] != 0);
		Assert.Equal(1, app.emy_active[0]);
	}

	// Beating the first enemy (record 1099) sets trophy 0: its bit in save/gc_save and its banner. The
	// report fails while no one is signed in; in Records (field menu, System, third entry) the host
	// lets the sign-in button sign in, and the achievements button reports the trophy and opens the list.
	[Fact]
	public void Beating_the_first_enemy_sets_a_trophy_reported_after_sign_in()
	{
		string file = Path.Combine(AppContext.BaseDirectory, "save", "gc_save");
		GameService.signed_in = false;
		GameService.achievements.Clear();
		GameService.shown = 0;
		try
		{
			Host host = InBattle();
			gameSystem.GameLib app = host.App;
			foreach (string line in new[] { "tap 900 450", "frames 10", "tap 788 462", "frames 10", "tap 788 462" }) host.Run(line);
			FramesUntil(host, -1, 300, () => host.Screen().Contains("トロフィー１"));
			Assert.Contains("敵を１体倒した", host.Screen());
			Assert.Equal(new byte[] { 1, 0 }, new[] { File.ReadAllBytes(file)[0], File.ReadAllBytes(file)[8] });
			FramesUntil(host, -1, 600, () => app.btl_pha == 19);
			// Record 1103 (damage dealt) takes the one hit once, not on every frame it is shown.
			Assert.Equal(app.btl_damage_max, app.scr_hensu[1103]);
			// The result's 1行動最大与ダメージ: the one action's damage.
			Assert.Equal(app.btl_damage_max, app.btl_high_total_dam2);
			for (int i = 0; i < 10 && app.gamPha == 34; i++)
			{
				host.Run("tap 480 320");
				FramesUntil(host, -1, 60, () => app.gamPha != 34);
			}
			FramesUntil(host, 13, 300);
			foreach (string line in new[] { "frames 120", "press Menu", "frames 30", "tap 338 277", "frames 30", "tap 418 189", "frames 30" }) host.Run(line);
			Assert.Empty(GameService.achievements);
			GameService.sign_in_allowed = true;
			foreach (string line in new[] { "tap 814 47", "frames 10", "tap 480 587", "frames 30" }) host.Run(line);
			Assert.True(GameService.signed_in);
			Assert.Equal(100f, GameService.achievements["achievement_0"]);
			Assert.Equal(1, GameService.shown);
			Assert.Equal(1, File.ReadAllBytes(file)[8]);
		}
		finally
		{
			GameService.sign_in_allowed = false;
			GameService.signed_in = false;
		}
	}
}
