using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

public class ArenaJobTests
{
	static void Run(Host host, params string[] lines)
	{
		foreach (string line in lines) host.Run(line);
	}

	static void Until(Host host, Func<bool> done)
	{
		for (int i = 0; i < 900 && !done(); i++) host.Run("frames 1");
	}

	// The field menu's System → Save to data n (1 or 2: the list opens at data 1, a drag goes on),
	// then back to the field menu's top.
	static void Save(Host host, int n)
	{
		Run(host, "press Menu", "frames 30", "tap 338 277", "frames 30", "tap 98 189", "frames 30");
		if (n == 2) Run(host, "drag 700 300 200 300", "frames 30");
		Run(host, "tap 480 460", "frames 30", "tap 660 363", "frames 90", "back", "frames 30", "back", "frames 30");
	}

	// After the first battle the story is at quest 1 and the field menu's slot 4 (unlocked by it) asks
	// and warps the party to the arena, area 29, at cell (9, 16), keeping where it was; the arena's
	// exit keeper (cell (7, 16)) takes it back there.
	[Fact]
	public void The_field_menus_warp_goes_to_the_arena_and_its_keeper_back()
	{
		Host host = MenuTests.AfterFirstBattle();
		gameSystem.GameLib app = host.App;
		Assert.Equal(2, app.scr_flg[400]);
		Assert.Equal(1, app.scr_flg[401]);
		int x = app.gchr_x[app.plyIdx], y = app.gchr_y[app.plyIdx];
		Run(host, "press Menu", "frames 30", "tap 660 125", "frames 30", "tap 660 125", "frames 30");
		Assert.Contains("よろしいですか？", host.Screen());
		Run(host, "tap 660 363", "frames 5", "tap 660 363", "frames 200");
		Assert.Equal(13, app.gamPha);
		Assert.Equal(29, app.scr_hensu[299]);
		Assert.Equal(new[] { 540, 960 }, new int[] { app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] });
		Assert.Equal(20, app.scr_hensu[1229]);
		Run(host, "tap 570 550", "frames 120");
		Assert.Contains("入口へ戻ります。", host.Screen());
		Run(host, "tap 480 320", "frames 200");
		Assert.Equal(13, app.gamPha);
		Assert.Equal(20, app.scr_hensu[299]);
		Assert.Equal(new[] { x, y }, new int[] { app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] });
	}

	// A save at quest 0 (data 1) and one after the first battle (data 2); a second start, the title's
	// バトル: data 1 is refused, data 2 loads into the arena. Its clerk's first course (初級) fights two
	// battles, the result screen heading each with the course and the count, the first asking for the
	// next; after the last the party is back in the arena's field, whose keeper takes it to the first map.
	[Fact]
	public void The_titles_battle_loads_a_save_into_the_arena_and_fights_a_course()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		Save(host, 1);
		Run(host, "back", "frames 30", "tap 630 290", "frames 60", "tap 450 290");
		Until(host, () => app.gamPha == 34 && app.btl_pha == 2);
		Run(host, "frames 5", "tap 900 450", "frames 10", "tap 788 462", "frames 10", "tap 788 462");
		Until(host, () => app.btl_pha == 19);
		for (int i = 0; i < 10 && app.gamPha == 34; i++) Run(host, "tap 480 320", "frames 30");
		Until(host, () => app.gamPha == 13);
		Run(host, "frames 30");
		Save(host, 2);

		Player.Reset();
		host = new Host(TextWriter.Null);
		app = host.App;
		Run(host, "frames 120", "tap 480 320", "frames 60", "tap 760 560", "frames 5", "tap 760 560", "frames 30");
		Assert.Contains("データ．２", host.Screen());
		Run(host, "drag 200 300 700 300", "frames 30", "tap 480 460", "frames 30");
		Assert.Contains("どこでもバトルに使用できないセーブデータです。", host.Screen());
		Run(host, "tap 480 320", "frames 30", "drag 700 300 200 300", "frames 30", "tap 480 460", "frames 30", "tap 660 363", "frames 300");
		Assert.Equal(13, app.gamPha);
		Assert.Equal(29, app.scr_hensu[299]);
		Run(host, "tap 690 310", "frames 120", "tap 480 320", "frames 60", "tap 100 540", "frames 60", "tap 480 320");
		for (int n = 1; n <= 2; n++)
		{
			Until(host, () => app.gamPha == 34 && app.btl_pha == 2);
			Assert.Equal(2, app.scr_flg[142]);
			Run(host, "frames 5", "tap 900 450", "frames 10", "tap 788 462", "frames 10", "tap 788 462");
			Until(host, () => app.btl_pha == 19);
			Run(host, "frames 30");
			Assert.Contains("どこでもバトル　コース：初級　" + (n == 1 ? "１" : "２") + "戦目", host.Screen());
			Run(host, "tap 480 320", "frames 60");
			if (n == 1)
			{
				Assert.Contains("次の戦いに進みますか？", host.Screen());
				Run(host, "tap 660 363");
			}
		}
		Until(host, () => app.gamPha == 13);
		Assert.Equal(29, app.scr_hensu[299]);
		Assert.Equal(0, app.scr_flg[142]);
		Assert.Equal(2, app.tougijyou_btl_cnt);
		// The keeper's message closes after the battles too, and the party is back where data 2 was saved.
		Run(host, "tap 570 550", "frames 120", "tap 480 320", "frames 200");
		Assert.Equal(20, app.scr_hensu[299]);
	}
}
