using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

public class MenuTests
{
	// Boots the game and starts a new game into the field of area 20, as NewGameTests does.
	static Host NewGameToField()
	{
		Host host = NewGameTests.NewGameToField();
		Assert.Equal(13, host.App.gamPha);
		return host;
	}

	// The device's menu key opens the field menu (mnuFlg 32); Status (slot 2), Items (0) and
	// Equipment (1) open over it (mnuFlg | 16) and the back key returns; System (slot 8) → Save →
	// yes writes slot 1's file.
	[Fact]
	public void Field_menu_opens_status_items_equipment_and_back_and_save_writes_the_slot_file()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		Assert.Equal(0, app.mnuFlg);
		host.Run("press Menu");
		host.Run("frames 30");
		Assert.Equal(32, app.mnuFlg);

		// The slot icons are 160 apart from x 10, the first row at y 93 (the second slot 16 lower).
		host.Run("tap 338 101");
		host.Run("frames 30");
		Assert.Equal(2, app.selMnu);
		Assert.Equal(32 | 16, app.mnuFlg);
		Assert.Contains("ＡＴＫ", host.Screen());
		host.Run("back");
		host.Run("frames 30");
		Assert.Equal(32, app.mnuFlg);

		// Items (slot 0) and Equipment (slot 1) stay locked until the story sets scr_hensu[20] to
		// 24 (main_menu_lock_chk); the placeholder script does not, so the test does.
		host.Run("tap 18 101");
		host.Run("frames 30");
		Assert.Equal(32, app.mnuFlg);
		app.scr_hensu[20] = 24;
		host.Run("tap 18 101");
		host.Run("frames 30");
		Assert.Equal(0, app.selMnu);
		Assert.Equal(32 | 16, app.mnuFlg);
		host.Run("back");
		host.Run("frames 30");
		Assert.Equal(32, app.mnuFlg);
		host.Run("tap 178 117");
		host.Run("frames 30");
		Assert.Equal(1, app.selMnu);
		Assert.Equal(32 | 16, app.mnuFlg);
		Assert.Contains("未装備", host.Screen());
		host.Run("back");
		host.Run("frames 30");
		Assert.Equal(32, app.mnuFlg);

		// System (slot 8, second row), its first entry Save, then the question's right button, yes.
		host.Run("tap 338 277");
		host.Run("frames 30");
		Assert.Equal(8, app.selMnu);
		host.Run("tap 98 189");
		host.Run("frames 30");
		Assert.Contains("セーブをする", host.Screen());
		string file = Path.Combine(AppContext.BaseDirectory, "save", "savedata2");
		Assert.False(File.Exists(file));
		host.Run("tap 480 460");
		host.Run("frames 30");
		Assert.Contains("セーブしますか", host.Screen());
		host.Run("tap 660 363");
		host.Run("frames 30");
		Assert.True(File.Exists(file));
		Assert.Equal(14000, new FileInfo(file).Length);
		Assert.Contains("セーブしました。", host.Screen());

		// Back out to the field.
		foreach (string line in new[] { "frames 60", "back", "frames 30", "back", "frames 30", "back", "frames 30" }) host.Run(line);
		Assert.Equal(0, app.mnuFlg);
		Assert.Equal(13, app.gamPha);
	}
}
