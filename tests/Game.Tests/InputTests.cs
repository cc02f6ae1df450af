using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Touch keys and the held-key repeat (gameSystem.sys_key_touch.cs and gameSystem.katamuki_key_ctrl.cs), and the menu cursor (gameSystem.menu_ctrl.cs).
public class InputTests
{
	const int Key = 15;	// a title menu key (ヘルプ)
	const long Bit = 1L << Key;

	// The title menu, reached as the start test reaches it; returns the centre of Key on screen.
	static Host Title(out Vector2 at)
	{
		Host host = G.Start(freshSave: true);
		foreach (string line in new[] { "frames 120", "tap 480 320", "frames 20", "tap 480 490", "frames 300", "tap 480 320", "frames 10" }) host.Run(line);
		long[,] k = G.Get<long[,]>(host.Game, "sys_button_key");
		Assert.NotEqual(-1, k[Key, 0]);
		at = new Vector2(k[Key, 0] + k[Key, 2] / 2, Player.ScreenHeight - (k[Key, 1] + k[Key, 3] / 2));
		return host;
	}

	[Fact]
	public void Held_key_repeats_after_eight_frames_then_every_fourth()
	{
		Host host = Title(out Vector2 at);
		Player.AddTouch(0, TouchPhase.Began, at);
		for (int f = 0; f <= 16; f++)
		{
			Player.Tick();
			Assert.Equal(Bit, host.App.joy & Bit);
			bool repeat = f == 0 || f == 8 || f == 12 || f == 16;
			Assert.Equal(repeat ? Bit : 0, host.App.joyCnt & Bit);
			Player.AddTouch(0, TouchPhase.Moved, at);
		}
	}

	[Fact]
	public void Tap_triggers_on_release_and_sliding_off_the_key_cancels_it()
	{
		Host host = Title(out Vector2 at);
		Vector2 away = new Vector2(480, Player.ScreenHeight - 250);
		Player.AddTouch(0, TouchPhase.Began, at);
		Player.Tick();
		Player.AddTouch(0, TouchPhase.Moved, away);
		Player.Tick();
		Player.AddTouch(0, TouchPhase.Ended, away);
		Player.Tick();
		Assert.Equal(0, host.App.joyTrg & Bit);

		Player.AddTouch(0, TouchPhase.Began, at);
		Player.Tick();
		Assert.Equal(0, host.App.joyTrg & Bit);
		Player.AddTouch(0, TouchPhase.Ended, at);
		Player.Tick();
		Assert.Equal(Bit, host.App.joyTrg & Bit);
	}

	[Fact]
	public void Cursor_wraps_at_the_ends_only_in_loop_mode()
	{
		Host host = G.Start();
		int Move(int vec, int num, int max, int xlen, int loop, long key)
		{
			G.Call(host.Game, "sel_ctrl_sub_init", host.App, vec, num, max, xlen, loop);
			host.App.joyCnt = key;
			return (int)G.Call(host.Game, "sel_ctrl", host.App);
		}
		// A column: up from the top to the bottom and back; without loop it stays.
		Assert.Equal(4, Move(0, 0, 5, 1, 1, 1));
		Assert.Equal(0, Move(0, 4, 5, 1, 1, 8));
		Assert.Equal(0, Move(0, 0, 5, 1, 0, 1));
		// A row: left from the first to the last.
		Assert.Equal(2, Move(1, 0, 3, 1, 1, 128));
		// A grid 3 wide with 5 entries (0 1 2 / 3 4): up from 1 to 4, right from 4 to 3.
		Assert.Equal(4, Move(2, 1, 5, 3, 1, 1));
		Assert.Equal(3, Move(2, 4, 5, 3, 1, 64));
	}
}
