/*
 * Checks battle arithmetic without playing a battle. Each test builds a bare game through
 * Battle(), calls one battle routine by name through G.Call, and reads the script variables and
 * battle arrays that routine wrote. Tables a routine reads are replaced with small ones through
 * G.Set, so only the rows filled in matter. Slot 0 is the party member and slot 1 the enemy,
 * because btl_ply_max is 1 of btl_chr_max 2.
 */
using Xunit;

// Battle (group C): the BP gauge, the cannon pips, the combo count, heal power, the turn end.
public class BattleTests
{
	/// <summary>
	/// Each call makes a new host, so no test shares battle state; the turn-end test calls it
	/// twice.
	/// </summary>
	static Host Battle()
	{
		Host host = G.Start();
		var app = host.App;
		app.btl_ply_max = 1;
		app.btl_chr_max = 2;
		app.scr_hensu[269] = 3;	// party slot 0 is character 3
		return host;
	}

	[Fact]
	public void Bp_gauge_stays_between_zero_and_its_maximum()
	{
		Host host = Battle();
		var app = host.App;
		app.scr_hensu[792 + 3] = 100;
		app.scr_hensu[800 + 3] = 90;
		// 90 + 30 = 120 is cut to the 100 set at 792 + 3, and the drawn copy follows; then 100 -
		// 250 is cut to 0.
		G.Call(host.Game, "ply_charge", app, 0, 30);
		Assert.Equal(100, app.scr_hensu[800 + 3]);
		Assert.Equal(100, app.btl_chr_bp_write[0]);
		G.Call(host.Game, "ply_charge", app, 0, -250);
		Assert.Equal(0, app.scr_hensu[800 + 3]);
		G.Call(host.Game, "ply_charge", app, 1, 50);	// an enemy slot has no gauge
		Assert.Equal(0, app.btl_chr_bp_write[1]);
	}

	[Fact]
	public void Cannon_fills_empty_pips_then_raises_the_lowest_and_is_ready_when_full()
	{
		Host host = Battle();
		var app = host.App;
		G.Set(host.Game, "taihou_charge_hosei_tbl", new long[3]);	// three charge levels
		void Charge(int kill) => G.Call(host.Game, "taihou_ply_charge", app, 0, kill);
		Charge(0);
		Assert.Equal(0, app.scr_hensu[1050]);	// the gauge is not open yet
		app.scr_hensu[20] = 75;
		Charge(0);
		// Into empty pips the first charge writes 1 and the charge with kill 1 writes 2, leaving
		// the third pip empty.
		Charge(1);
		Assert.Equal(new short[] { 1, 2, 0 }, app.scr_hensu[1050..1053]);
		Assert.Equal(0, app.scr_hensu[1055]);
		Charge(0);
		Assert.Equal(1, app.scr_hensu[1055]);
		// With all three pips filled (1, 2, 1), another charge raises the first of the lowest, pip
		// 0, from 1 to 2.
		Charge(0);
		Assert.Equal(new short[] { 2, 2, 1 }, app.scr_hensu[1050..1053]);
	}

	[Fact]
	public void Combo_count_stops_at_999()
	{
		Host host = Battle();
		var app = host.App;
		app.scr_hensu[514 + 3] = app.scr_hensu[522 + 3] = app.scr_hensu[530 + 3] = -1;
		app.scr_hensu[466 + 3] = app.scr_hensu[594 + 3] = app.scr_hensu[1219 + 3] = -1;
		app.skl_combo_num = 998;
		G.Call(host.Game, "skl_combo_num_add", app, 0);
		// The second add would reach 1000 and stays at the cap.
		G.Call(host.Game, "skl_combo_num_add", app, 0);
		Assert.Equal(999, app.skl_combo_num);
	}

	[Fact]
	public void Heal_power_grows_with_magic_and_cures_heal_nothing()
	{
		Host host = Battle();
		short[][] skills = new short[3][];
		skills[0] = new short[] { 0, 0, 10, 0, 0, 0, 0, 100, 0, 0 };	// heal, power 100
		skills[1] = new short[] { 0, 0, 10, 0, 0, 0, 0, 100, 22, 0 };	// revival
		skills[2] = new short[] { 0, 0, 3, 0, 0, 0, 0, 100, 0, 0 };	// not a heal
		G.Set(host.Game, "skill_data_tbl", skills);
		int Heal(int mnd, int skl) => (int)G.Call(host.Game, "heel_hp_damage_get", host.App, mnd, skl, -1);
		Assert.Equal(300, Heal(50, 0));
		// Mind 30000 is cut to 99999; the revival row (field 8 set) and kind 3 instead of 10 both
		// give 0.
		Assert.Equal(99999, Heal(30000, 0));
		Assert.Equal(0, Heal(50, 1));
		Assert.Equal(0, Heal(50, 2));
	}

	[Fact]
	public void Turn_end_wins_when_the_enemies_are_down_and_loses_when_the_party_is()
	{
		Host host = Battle();
		var app = host.App;
		app.btl_chr_hp[0] = 10;
		app.btl_chr_hp[1] = 0;
		int[][] items = new int[586][];
		items[584] = items[585] = new int[4];	// the result's bonus items, not held
		G.Set(host.Game, "item_dat_tbl", items);
		G.Call(host.Game, "btl_turn_end", app);
		Assert.True(app.btl_end_flg);
		Assert.NotEqual(38, app.gamPha);

		host = Battle();
		app = host.App;
		app.btl_chr_hp[0] = 0;
		app.btl_chr_hp[1] = 5;
		// The enemy in battle area 0 (btl_chr_area - 5), size code 0, image 0: where its model goes.
		app.btl_chr_area[1] = 5;
		app.monster_dat_tbl[0] = new int[2];
		G.Set(host.Game, "btl_mon_pos_dat", new float[1, 3]);
		G.Set(host.Game, "monster_pos_hosei", new[] { new float[3] });
		G.Call(host.Game, "btl_turn_end", app);
		Assert.True(app.zenmetu_flg);
		Assert.Equal(38, app.gamPha);
	}
}
