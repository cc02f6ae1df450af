using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	// Boots the game as the example does: intro message, analytics question, logo, title menu.
	internal static Host BootToTitle()
	{
		Player.Reset();
		string save = Path.Combine(AppContext.BaseDirectory, "save");
		if (Directory.Exists(save)) Directory.Delete(save, true);
		Host host = new Host(TextWriter.Null);
		foreach (string line in new[] { "frames 120", "tap 480 320", "frames 20", "tap 480 490", "frames 300", "tap 480 320", "frames 10" })
		{
			host.Run(line);
		}
		return host;
	}

	[Fact]
	public void Boot_reaches_the_title_menu()
	{
		Host host = BootToTitle();
		Assert.Equal(7, host.App.gamPha);
		string screen = host.Screen();
		Assert.Contains("ニューゲーム", screen);
		Assert.Contains("オプション", screen);
		Assert.Contains("ヘルプ", screen);
	}

	// The title's Options and Help open their screens (placeholder rows), and the back key (Escape,
	// the "戻る" soft label of sftKeyTbl[3]) brings the title back.
	[Fact]
	public void Options_and_help_open_from_the_title_and_the_back_key_returns()
	{
		Host host = BootToTitle();
		foreach (string line in new[] { "tap 447 560", "frames 5", "tap 447 560", "frames 30" }) host.Run(line);
		Assert.Equal(19, host.App.gamPha);
		Assert.Contains("BGM音量", host.Screen());
		host.Run("back");
		host.Run("frames 30");
		Assert.Equal(7, host.App.gamPha);

		foreach (string line in new[] { "tap 96 560", "frames 5", "tap 96 560", "frames 30" }) host.Run(line);
		Assert.Equal(18, host.App.gamPha);
		Assert.Contains("項目１０", host.Screen());
		host.Run("back");
		host.Run("frames 30");
		Assert.Equal(7, host.App.gamPha);
		Assert.Contains("ヘルプ", host.Screen());
	}

	// The back key on the title asks whether to quit: "no" keeps the title, "yes" quits; a second
	// start finds the first start's saves and goes to the logo without the first-start screens.
	[Fact]
	public void Back_on_the_title_asks_to_quit_and_a_second_start_skips_the_first_start_screens()
	{
		Host host = BootToTitle();
		host.Run("back");
		host.Run("frames 10");
		Assert.Contains("ゲームを終了しますか？", host.Screen());
		foreach (string line in new[] { "tap 296 360", "frames 3", "tap 296 360", "frames 10" }) host.Run(line);
		Assert.Equal(0, host.App.game_end_flg);
		Assert.False(Player.QuitRequested);
		foreach (string line in new[] { "back", "frames 10", "tap 652 360", "frames 3", "tap 652 360", "frames 3" }) host.Run(line);
		Assert.True(Player.QuitRequested);

		Player.Reset();
		host = new Host(TextWriter.Null);
		host.Run("frames 30");
		Assert.Equal(4, host.App.gamPha);
	}
}
