using Xunit;

// Script helpers (group D): flags and variables, entered names, the damage floor.
public class ScriptTests
{
	[Fact]
	public void Vehicle_flag_is_mirrored_into_the_world_ride_flag_and_sums_stay_in_range()
	{
		Host host = G.Start();
		var app = host.App;
		int[,] ride = new int[4, 1];	// [vehicle, world]: flag index of the current world, -1 none
		ride[1, 0] = 70;
		ride[2, 0] = -1;
		G.Set(host.Game, "world_ride_map_flg_idx_tbl", ride);
		G.Call(host.Game, "scr_flg_set", app, 54, 1);
		Assert.Equal(1, app.scr_flg[54]);
		Assert.Equal(1, app.scr_flg[70]);
		G.Call(host.Game, "scr_flg_set", app, 58, 1);
		Assert.Equal(1, app.scr_flg[58]);
		Assert.Equal(0, G.Call(host.Game, "hensu_min_max_chk", 5, -3));
		Assert.Equal(32767, G.Call(host.Game, "hensu_min_max_chk", 5, 40000));
	}

	[Fact]
	public void Entered_name_is_stored_and_read_back_with_wide_characters_taking_two_places()
	{
		Host host = G.Start();
		// Name characters: ア 0, イ 1, ..., ガ 67 (codes from 67 take two places).
		G.Set(host.Game, "name_str_tbl", "アイ" + new string('・', 65) + "ガ");
		G.Call(host.Game, "name_data_set", host.App, "アガ?イ", 2);
		Assert.Equal(-1, host.App.scr_flg[1352 + 2 * 20 + 2 * 2]);	// the place after ガ is empty
		G.Call(host.Game, "name_str_set", host.App, 2);
		Assert.Equal("アガイ", host.App.ply_name_tbl[2]);
		// Ten places: a wide character that would not fit at the end is left out.
		G.Call(host.Game, "name_data_set", host.App, "アアアアアアアアアガ", 1);
		G.Call(host.Game, "name_str_set", host.App, 1);
		Assert.Equal("アアアアアアアアア", host.App.ply_name_tbl[1]);
	}

	[Fact]
	public void Damage_floor_leaves_at_least_one_hp_and_spares_members_at_one()
	{
		Host host = G.Start();
		var app = host.App;
		short[] party = { 0, 2, -1, -1, -1, -1 };
		party.CopyTo(app.scr_hensu, 269);
		int Hp(int chr) => (int)G.Call(host.Game, "sint_get2", app, app.scr_hensu, 394 + chr, 1115 + chr);
		void SetHp(int chr, int hp) => G.Call(host.Game, "sint_set2", app, app.scr_hensu, 394 + chr, 1115 + chr, hp);
		SetHp(0, 70000);
		SetHp(2, 1);
		Assert.Equal(1, G.Call(host.Game, "party_dmg", app, -1, 30));
		Assert.Equal(69970, Hp(0));
		Assert.Equal(1, Hp(2));
		Assert.Equal(1, G.Call(host.Game, "party_dmg", app, 0, 99999));
		Assert.Equal(1, Hp(0));
		Assert.Equal(0, G.Call(host.Game, "party_dmg", app, 1, 5));	// slot 1 is already at 1
	}
}
