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
		// 24 (main_menu_lock_chk); the map script does after the first battle, here the test does.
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

	// As share.txt: System → Options (fourth entry), next page, its first row turns sharing on
	// (sys_save[72]); back in the field menu the share button opens the prompt, はい hands the text
	// to the share service, いいえ (selected, then confirmed) closes it.
	[Fact]
	public void Options_turn_sharing_on_and_the_field_menus_share_button_shares()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		Do(host, "press Menu", "tap 338 277", "tap 578 219", "tap 920 320", "tap 653 206");
		Assert.Equal(1, app.sys_save[72]);
		Do(host, "back", "back", "tap 378 468");
		Assert.Contains("ゆきたちと冒険中！", host.Screen());
		int posts = Share.requests.Count;
		Do(host, "tap 660 363");
		Assert.Equal(posts + 1, Share.requests.Count);
		Assert.Equal("ゆきたちと冒険中！", Share.requests[posts]);
		Do(host, "tap 480 320", "tap 378 468", "tap 300 363");
		Assert.Contains("ツイッターに投稿しますか？", host.Screen());
		Do(host, "tap 300 363");
		Assert.DoesNotContain("ツイッターに投稿しますか？", host.Screen());
		Assert.Equal(posts + 1, Share.requests.Count);
		Assert.Equal(32, app.mnuFlg);
	}

	// System → Options, next page: a tap selects the message speed row and a second sets 速い
	// (sys_save[6], which sets the message speed); the controls row set to touch without route
	// (sys_save[28] 1) keeps a tap on the field walking the player. The last page's row opens the
	// pad position menu.
	[Fact]
	public void Options_set_the_message_speed_and_the_controls_and_open_the_pad_position()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		Do(host, "press Menu", "tap 338 277", "tap 578 219", "tap 920 320", "tap 653 308", "tap 653 308");
		Assert.Equal(1, app.sys_save[6]);
		Do(host, "tap 653 512", "tap 653 512");
		Assert.Equal(1, app.sys_save[28]);
		Do(host, "tap 920 320", "tap 653 206", "tap 653 206");
		Assert.Contains("操作パッド、ボタンの透明度設定", host.Screen());
		Do(host, "back", "back", "back", "back");
		Assert.Equal(0, app.mnuFlg);
		int x = app.gchr_x[app.plyIdx];
		Do(host, "tap 630 290", "frames 30");
		Assert.True(app.gchr_x[app.plyIdx] > x);
	}

	// Runs the lines, each tap or key followed by 30 frames.
	static void Do(Host host, params string[] lines)
	{
		foreach (string line in lines) { host.Run(line); host.Run("frames 30"); }
	}

	// The first battle (as battle.txt: ten steps, attack, the result screen) and back in the field,
	// where the map script has unlocked Items and Equipment and given the healing item and the weapon.
	internal static Host AfterFirstBattle()
	{
		Host host = NewGameToField();
		gameSystem.GameLib app = host.App;
		void Until(Func<bool> done) { for (int i = 0; i < 600 && !done(); i++) host.Run("frames 1"); }
		foreach (string line in new[] { "tap 630 290", "frames 60", "tap 450 290" }) host.Run(line);
		Until(() => app.gamPha == 34 && app.btl_pha == 2);
		foreach (string line in new[] { "frames 5", "tap 900 450", "frames 10", "tap 788 462", "frames 10", "tap 788 462" }) host.Run(line);
		Until(() => app.btl_pha == 19);
		for (int i = 0; i < 10 && app.gamPha == 34; i++) Do(host, "tap 480 320");
		Until(() => app.gamPha == 13);
		host.Run("frames 30");
		Assert.Equal(13, app.gamPha);
		Assert.Equal(24, app.scr_hensu[20]);
		return host;
	}

	// After the first battle the map script gave the weapon 100: Equipment puts it on from stock
	// (ATK rises by its attack, 10), and the list's 装備を外す puts it back.
	[Fact]
	public void Equipment_puts_the_weapon_on_and_takes_it_off()
	{
		Host host = AfterFirstBattle();
		gameSystem.GameLib app = host.App;
		int Atk() => (int)G.Call(host.Game, "chr_para_get", app, 0, 0);
		Do(host, "press Menu");
		Assert.Equal(-1, app.scr_hensu[514]);
		Assert.Equal(100, (app.scr_hensu[1700] & 0xFF) + 100);	// in stock (low byte: id - 100)
		Assert.Equal(10, Atk());
		// Equipment (slot 1), its weapon slot (selected, so one tap opens the list), the sword.
		Do(host, "tap 178 117", "tap 200 260", "tap 146 236");
		Assert.Equal(100, app.scr_hensu[514]);
		Assert.Equal(-1, app.scr_hensu[1700]);
		Assert.Equal(20, Atk());
		Do(host, "tap 200 260");
		Assert.Contains("装備を外す", host.Screen());
		Do(host, "tap 146 251");
		Assert.Equal(-1, app.scr_hensu[514]);
		Assert.Equal(100, (app.scr_hensu[1700] & 0xFF) + 100);
		Assert.Equal(10, Atk());
	}

	// Items (slot 0) lists the script's three healing items; used on the party member (hurt by the
	// damage floor, cell (4, 5)) it heals and one is gone. Back in the field, a tap walks.
	[Fact]
	public void Items_uses_the_healing_item_on_the_party_member()
	{
		Host host = AfterFirstBattle();
		gameSystem.GameLib app = host.App;
		int Hp() => (int)G.Call(host.Game, "chr_para_get", app, 0, 6);
		host.Run("tap 450 410");
		host.Run("frames 60");
		Assert.Equal(95, Hp());
		Do(host, "press Menu", "tap 18 101");
		Assert.Equal(1, app.have_item_list_max);
		Assert.Equal(1, app.have_item_list[0]);
		Assert.Equal(3, app.scr_flg[720 + 1]);
		Do(host, "tap 146 240");
		Assert.Contains("だれに使いますか？", host.Screen());
		Do(host, "tap 480 374");
		Assert.Equal(110, Hp());
		Assert.Equal(2, app.scr_flg[720 + 1]);
		// Out of the menus the field takes taps again (the list's flick ended with the release).
		Do(host, "back", "back", "back");
		Assert.Equal(0, app.mnuFlg);
		int x = app.gchr_x[app.plyIdx];
		Do(host, "tap 630 290");
		Assert.NotEqual(x, app.gchr_x[app.plyIdx]);
	}

	// Skills (slot 6) lists the skills the shown member can use (use_skill_list_set): the leader's
	// three. The healing one (tapped twice, then the member) heals the member hurt on the damage floor
	// and costs its MP.
	[Fact]
	public void Skills_lists_the_members_skills()
	{
		Host host = AfterFirstBattle();
		gameSystem.GameLib app = host.App;
		int Para(int n) => (int)G.Call(host.Game, "chr_para_get", app, 0, n);
		host.Run("tap 450 410");
		host.Run("frames 60");
		Assert.Equal(95, Para(6));
		Do(host, "press Menu", "tap 18 277");
		Assert.Equal(6, app.selMnu);
		Assert.Equal(32 | 16, app.mnuFlg);
		Assert.Equal(new short[] { 1, 2, 3 }, app.have_item_list[..3]);
		Assert.Equal(3, app.have_item_list_max);
		Assert.Contains("回復の術", host.Screen());
		Do(host, "tap 542 226", "tap 542 226");
		Assert.Contains("だれに使いますか？", host.Screen());
		Do(host, "tap 480 374");
		Assert.Equal(110, Para(6));
		Assert.Equal(10 - 2, Para(7));
	}

	// Custom (slot 5): weapon forging, the member, the sword to forge from (its table entry makes it
	// into weapon 101 for one healing item), the new weapon twice, 錬成する, はい: the stock entry is
	// weapon 101 and a healing item is gone.
	[Fact]
	public void Custom_forges_the_sword_into_the_next_weapon()
	{
		Host host = AfterFirstBattle();
		gameSystem.GameLib app = host.App;
		Do(host, "press Menu", "tap 818 101");
		Assert.Equal(5, app.selMnu);
		Assert.Contains("だれの装備にしますか？", host.Screen());
		Do(host, "tap 480 374");
		Assert.Contains("ベースとなる武器を選択してください。", host.Screen());
		Do(host, "tap 148 223", "tap 540 225", "tap 540 225", "tap 479 53");
		Assert.Contains("錬成しますか？", host.Screen());
		Do(host, "tap 660 363");
		Assert.Contains("錬成しました。", host.Screen());
		Assert.Equal(101, (app.scr_hensu[1700] & 0xFF) + 100);
		Assert.Equal(2, app.scr_flg[720 + 1]);
	}

	// In the next battle the Item command (right-hand column, middle) lists the healing item; it and
	// the party member in the ally picker use it: one fewer, a heal of 50 (item_heal_hp_add_tbl).
	[Fact]
	public void Battle_item_command_uses_the_healing_item()
	{
		Host host = AfterFirstBattle();
		gameSystem.GameLib app = host.App;
		for (int i = 0; i < 4 && app.gamPha == 13; i++) Do(host, i % 2 == 0 ? "tap 630 290" : "tap 450 290");
		for (int i = 0; i < 600 && app.btl_pha != 2; i++) host.Run("frames 1");
		Assert.Equal(34, app.gamPha);
		Do(host, "tap 900 283");
		Assert.Equal(9, app.btl_pha);
		Assert.Equal(1, app.have_item_list[0]);
		Do(host, "tap 200 230");
		Assert.Equal(6, app.btl_pha);
		host.Run("tap 890 509");
		Assert.Equal(4, app.btl_pha);
		Assert.Equal(3, app.btl_com_dat);
		Assert.Equal(2, app.scr_flg[720 + 1]);
		Assert.Equal(50, app.btl_damage_point);
	}
}
