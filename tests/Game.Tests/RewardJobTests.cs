using Xunit;

public class RewardJobTests
{
	static int Sint(Host host, int idx) => (int)G.Call(host.Game, "sint_get", host.App, host.App.scr_hensu, idx);

	// The first map's script battle won as levelup.txt wins it: three cells right and back, the
	// attack on the enemy, one tap on the result screen.
	static readonly string[] Win = { "tap 630 290", "frames 60", "tap 450 290", "frames 180", "tap 900 450", "frames 10",
		"tap 788 462", "frames 10", "tap 788 462", "frames 300", "tap 480 320", "frames 150" };

	// A win adds the monster's 3 EXP and 2 gold; at 10 EXP a level the fourth raises the leader's
	// level (scr_hensu[738]), the rest carried to NEXT, and the level's stats (max HP 110 → 121).
	[Fact]
	public void Won_battles_add_gold_and_exp_and_the_fourth_raises_the_level()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		int gold = Sint(host, 308);
		foreach (string line in Win) host.Run(line);
		Assert.Equal(13, app.gamPha);
		Assert.Equal(gold + 2, Sint(host, 308));
		Assert.Equal(3, Sint(host, 808));
		Assert.Equal(7, Sint(host, 746));
		for (int i = 0; i < 3; i++) foreach (string line in Win) host.Run(line);
		Assert.Equal(13, app.gamPha);
		Assert.Equal(12, Sint(host, 808));
		Assert.Equal(2, app.scr_hensu[738]);
		Assert.Equal(8, Sint(host, 746));
		Assert.Equal(121, (int)G.Call(host.Game, "sint_get2", app, app.scr_hensu, 402, 1123));
		// Reaching level 98 adds the high-level table's 10 to what is left of NEXT, and the result
		// screen's recompute keeps it.
		app.scr_hensu[738] = 97;
		G.Call(host.Game, "sint_set", app, app.scr_hensu, 746, 1);
		foreach (string line in Win) host.Run(line);
		Assert.Equal(98, app.scr_hensu[738]);
		Assert.Equal(1 - (Sint(host, 808) - 12) + 10, Sint(host, 746));
	}

	// New Game in the じっくり mode (difficulty 2) loads the first map and reaches its field.
	[Fact]
	public void The_jikkuri_mode_reaches_the_field()
	{
		Host host = StartTests.BootToTitle();
		foreach (string line in new[] { "tap 447 431", "frames 5", "tap 447 431", "frames 30", "tap 690 421", "frames 5", "tap 690 421", "frames 30" }) host.Run(line);
		Assert.Equal(2, host.App.scr_flg[140]);
		host.Run("frames 710");
		Assert.Equal(13, host.App.gamPha);
		Assert.Contains("名前を決めてください", host.Screen());
	}
}
