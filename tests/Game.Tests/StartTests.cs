using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	// Boots the game as the example does: intro message, analytics question, logo, title menu.
	static Host BootToTitle()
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
}
