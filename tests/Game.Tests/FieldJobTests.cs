using Xunit;

public class FieldJobTests
{
	// Boots to the title and starts a new game to the field of area 20, as NewGameTests does.
	static Host NewGameToField() => NewGameTests.NewGameToField();

	// The first map's exit marker (a type 12 character on cell (8, 1)) is marked on the minimap
	// as an exit (kind 2) when the map's characters are built (the map's chest follows it, then the
	// two cells of the room's door, marked as warps).
	[Fact]
	public void The_minimap_marks_the_exit_of_the_first_map()
	{
		Host host = NewGameToField();
		Assert.Equal(13, host.App.gamPha);
		Assert.Equal(20 << 2, G.Get<int>(host.Game, "mini_map_point_map"));
		Assert.Equal(4, G.Get<int>(host.Game, "mini_map_point_cnt"));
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

	// The map's chest (image 62, character 2, on cell (1, 3)) is marked closed (kind 3) on the
	// minimap. A tap walks the player next to it and opens it: its item (1, 回復薬) is given, it
	// shows opened (image 63, its mark kind -1), a tap closes the message, its bit (the area's first
	// chest) is set, the area counts it opened and the opened-chest count goes up; a second tap opens
	// nothing.
	[Fact]
	public void The_chest_gives_its_item_once()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		int[,] mark = G.Get<int[,]>(host.Game, "mini_map_point");
		Assert.Equal(new[] { 1 * 60, 3 * 60, 3 }, new[] { mark[1, 0], mark[1, 1], mark[1, 4] });
		host.Run("tap 270 290");
		host.Run("frames 90");
		Assert.Contains("回復薬を手に入れた！", host.Screen());
		host.Run("tap 480 320");
		host.Run("frames 30");
		Assert.Equal(1, app.scr_flg[720 + 1]);
		Assert.Equal(63, app.gchr_image_num[2]);
		Assert.DoesNotContain("回復薬を手に入れた！", host.Screen());
		Assert.Equal(-1, mark[1, 4]);
		Assert.Equal(1, app.scr_hensu[G.Get<short[][]>(host.Game, "tbx_hensu_idx_tbl")[20][0]] & 1);
		Assert.Equal(1, G.Call(host.Game, "tbx_open_num_get", app, 20));
		Assert.Equal(1, app.scr_hensu[1105]);
		host.Run("tap 270 290");
		host.Run("frames 90");
		Assert.DoesNotContain("回復薬を手に入れた！", host.Screen());
		Assert.Equal(1, app.scr_flg[720 + 1]);
		Assert.Equal(1, app.scr_hensu[1105]);
	}

	// The map's character on cell (6, 4) (placeholder story data): a tap walks the player up to it and
	// talks (event 4). Its first message sets flag 1712 and adds 1 to variable 3100 by its control
	// codes and asks a question; いいえ (the script reads the answer) ends the talk. After a step away,
	// a second talk shows the second message by the flag, which adds 1 again and points the view at
	// the character (%c(VCHAR=3), through map_stop_set), the room still drawn where taps land (no
	// map_stop_err_ofx).
	[Fact]
	public void Talking_to_the_character_sets_its_flag_and_variable()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		host.Run("tap 570 350");
		host.Run("frames 100");
		Assert.Contains("はじめまして。もう一度話す？", host.Screen());
		Assert.Equal(1, app.scr_flg[1712]);
		Assert.Equal(1, app.scr_hensu[3100]);
		// The first tap on いいえ selects it, the second confirms.
		foreach (string line in new[] { "tap 100 618", "frames 10", "tap 100 618", "frames 60" }) host.Run(line);
		Assert.Contains("またね。", host.Screen());
		Assert.Equal(1, app.scr_hensu[4]);
		host.Run("tap 480 320");
		host.Run("frames 60");
		Assert.Equal(0, app.scr_hensu[3]);
		Assert.Equal(0, app.scr_flg[36]);
		foreach (string line in new[] { "tap 510 290", "frames 30", "tap 570 350", "frames 120" }) host.Run(line);
		Assert.Contains("また会ったね。", host.Screen());
		Assert.Equal(2, app.scr_hensu[3100]);
		Assert.Equal(3, app.scr_hensu[291]);
		Assert.Equal(0, app.map_stop_err_ofx);
	}

	// Past the opening the map script allows the message history: during the second message of a
	// talk, Left Shift opens it over the message with the lines shown so far, and back closes it.
	[Fact]
	public void The_message_history_opens_during_a_talk()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		foreach (string line in new[] { "tap 570 350", "frames 100", "tap 100 580", "frames 60", "tap 480 320", "frames 120", "press LeftShift", "frames 30" }) host.Run(line);
		Assert.Equal(1, app.rireki_disp_flg);
		Assert.Contains("124,28 どうぞ。", host.Screen());
		host.Run("back");
		host.Run("frames 30");
		Assert.Equal(0, app.rireki_disp_flg);
		Assert.Contains("また会ったね。", host.Screen());
	}

	// The map's step-on event on cell (3, 4) (placeholder story data, map event 1 of area 20): the
	// player walks onto it and its map message shows; a tap closes it, the message's move path walks
	// the map's character (slot 3) one cell left and sets flag 1713 and variable 3101, a movement
	// script walks the player one cell right and the event's done flag is set. Stepping back onto the
	// cell fires nothing more.
	[Fact]
	public void Stepping_on_the_event_cell_shows_its_message_once()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		host.Run("tap 390 350");
		host.Run("frames 90");
		Assert.Equal(new[] { 3 * 60, 4 * 60 }, new int[] { app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] });
		Assert.Contains("足元で何かが光った。", host.Screen());
		host.Run("tap 480 320");
		host.Run("frames 60");
		Assert.Equal(5 * 60, app.gchr_x[3]);
		Assert.Equal(1, app.scr_flg[1713]);
		Assert.Equal(7, app.scr_hensu[3101]);
		Assert.Equal(4 * 60, app.gchr_x[app.plyIdx]);
		Assert.Equal(1, app.scr_flg[230 + 1]);
		Assert.Equal(0, app.scr_hensu[3]);
		host.Run("tap 390 350");
		host.Run("frames 60");
		Assert.Equal(3 * 60, app.gchr_x[app.plyIdx]);
		Assert.Equal(0, app.scr_hensu[3]);
		Assert.DoesNotContain("足元で", host.Screen());
	}
}
