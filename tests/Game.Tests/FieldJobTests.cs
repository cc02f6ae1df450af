using Xunit;

public class FieldJobTests
{
	// Boots to the title and starts a new game to the field of area 20, as NewGameTests does.
	static Host NewGameToField() => NewGameTests.NewGameToField();

	// The first map's exit marker (a type 12 character on cell (8, 1)) is marked on the minimap
	// as an exit (kind 2) when the map's characters are built.
	[Fact]
	public void The_minimap_marks_the_exit_of_the_first_map()
	{
		Host host = NewGameToField();
		Assert.Equal(13, host.App.gamPha);
		Assert.Equal(20 << 2, G.Get<int>(host.Game, "mini_map_point_map"));
		Assert.Equal(1, G.Get<int>(host.Game, "mini_map_point_cnt"));
		int[,] mark = G.Get<int[,]>(host.Game, "mini_map_point");
		Assert.Equal(new[] { 8 * 60, 1 * 60, 60, 60, 2 }, new[] { mark[0, 0], mark[0, 1], mark[0, 2], mark[0, 3], mark[0, 4] });
	}

	// The field menu's Quest slot (3) lists the quests received: the map script gives quest 0.
	[Fact]
	public void The_quest_menu_shows_the_quest_the_script_gave()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		host.Run("press Menu");
		host.Run("frames 30");
		host.Run("tap 498 101");
		host.Run("frames 30");
		Assert.Equal(3, app.selMnu);
		Assert.Equal(32 | 16, app.mnuFlg);
		Assert.Equal(1, app.have_item_list_max);
		string screen = host.Screen();
		Assert.Contains("メインクエスト０１", screen);
		Assert.Contains("クエスト１", screen);
		Assert.Contains("このクエストの説明は未作成です。", screen);
		host.Run("back");
		host.Run("frames 30");
		Assert.Equal(32, app.mnuFlg);
	}

	// Stepping on the damage floor (cell (4, 5)) takes 15 HP from the party once; walking on
	// within it takes no more.
	[Fact]
	public void The_damage_floor_hurts_the_party_once_per_step_onto_it()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		int Hp() => (int)G.Call(host.Game, "sint_get2", app, app.scr_hensu, 394, 1115);
		int hp = Hp();
		// Half a cell down the player's feet are on it, and the walk stops there.
		host.Run("tap 450 410");
		host.Run("frames 60");
		Assert.Equal(4 * 60 + 30, app.gchr_y[app.plyIdx]);
		Assert.Equal(hp - 15, Hp());
		host.Run("tap 450 410");
		host.Run("frames 60");
		Assert.Equal(5 * 60, app.gchr_y[app.plyIdx]);
		Assert.Equal(hp - 15, Hp());
	}
}
