using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The keyboard and a game pad from the start: key and pad events reach the iCade buttons
// (icade_key_event_chk, icade_key_code_tbl), whose bits (icade_joy_tbl) walk and move cursors.
public class InputJobTests
{
	[Fact]
	public void Held_arrow_walks_the_player_and_arrows_and_Return_work_the_field_menu()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		host.Run("hold RightArrow 4");
		Assert.Equal(4 * 60 + 45, app.gchr_x[app.plyIdx]);
		Assert.Equal(3 * 60, app.gchr_y[app.plyIdx]);
		foreach (string line in new[] { "press Menu", "frames 30", "press RightArrow", "frames 5", "press RightArrow", "frames 5" }) host.Run(line);
		Assert.Equal(2, app.selMnu);
		host.Run("press Return");
		host.Run("frames 30");
		Assert.Contains("ゆき", host.Screen());
	}

	// With a controller connected, the pad's names (ama_key after the prefix) are read instead of
	// the keys: its d-pad moves the title cursor down and up, and its A button takes ニューゲーム.
	[Fact]
	public void A_connected_pad_moves_the_title_cursor_and_confirms()
	{
		Host host = StartTests.BootToTitle();
		Player.SetJoystickNames("pad");
		Player.SetAxis("Amazon_DpadY", -1);
		host.Run("frames 3");
		Assert.Equal(4, host.App.selNum);
		Player.SetAxis("Amazon_DpadY", 0);
		host.Run("frames 3");
		Player.SetAxis("Amazon_DpadY", 1);
		host.Run("frames 3");
		Assert.Equal(0, host.App.selNum);
		Player.SetAxis("Amazon_DpadY", 0);
		host.Run("frames 3");
		Player.SetButton("Amazon_A", true);
		host.Run("frames 2");
		Player.SetButton("Amazon_A", false);
		host.Run("frames 30");
		Assert.Equal(57, host.App.gamPha);
	}

	// A held arrow into the treasure chest on cell (1, 3) stops the player beside it (the blocked
	// move's look-ahead, chr_nuru_move_chk, reads nuru_chk_tbl).
	[Fact]
	public void A_held_arrow_into_the_chest_stops_beside_it()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		host.Run("hold LeftArrow 60");
		Assert.Equal(new[] { 2 * 60, 3 * 60 }, new int[] { app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] });
	}

	// A connected pad's left stick (dim_key_move_ctrl turns it into direction bits through
	// search_deg4096) walks the player and moves the field menu's cursor as the D-pad does.
	[Fact]
	public void The_stick_walks_the_player_and_moves_the_field_menu_cursor()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		host.Run("pad");
		host.Run("stick 1 0 4");
		Assert.Equal(4 * 60 + 45, app.gchr_x[app.plyIdx]);
		Assert.Equal(3 * 60, app.gchr_y[app.plyIdx]);
		foreach (string line in new[] { "press Menu", "frames 30", "stick 1 0 2", "frames 5", "stick 1 0 2", "frames 5" }) host.Run(line);
		Assert.Equal(2, app.selMnu);
		host.Run("button A");
		host.Run("frames 30");
		Assert.Contains("ゆき", host.Screen());
	}
}
