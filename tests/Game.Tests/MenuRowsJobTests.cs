using Xunit;

// Field menu paths that read the question and label rows: formation and tactics (slot 7),
// Equipment's 最強装備, System → Options' デフォルトに戻す and System → タイトルに戻る.
public class MenuRowsJobTests
{
	static void Do(Host host, params string[] lines)
	{
		foreach (string line in lines) { host.Run(line); host.Run("frames 30"); }
	}

	// Slot 7 opens formation (the member's picture, the 陣形 and 作戦 buttons): the leader moves to
	// the back row. 作戦, the leader, a tactic: it is kept. Back closes it to the field menu.
	[Fact]
	public void Formation_and_tactics_open_keep_a_choice_and_close()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		Do(host, "press Menu", "tap 178 293");
		Assert.Contains("作戦", host.Screen());
		Do(host, "tap 400 150", "tap 530 150");
		Assert.Equal(1, app.scr_hensu[538]);
		Do(host, "tap 660 590", "tap 150 220", "tap 150 220", "tap 600 400", "tap 600 400");
		Assert.Contains("体力に気をつけろ！", host.Screen());
		Assert.Equal(3, app.scr_hensu[1013]);
		Do(host, "back");
		Assert.Equal(32, app.mnuFlg);
	}

	// Equipment's 最強装備 for the shown member, はい: the sword in stock goes on; a tap closes the
	// message.
	[Fact]
	public void Best_gear_puts_the_held_weapon_on()
	{
		Host host = MenuTests.AfterFirstBattle();
		gameSystem.GameLib app = host.App;
		Do(host, "press Menu", "tap 178 117", "tap 129 495");
		Assert.Contains("装備を最強にしますか？", host.Screen());
		Do(host, "tap 660 363", "tap 660 363");
		Assert.Contains("装備を最強にしました。", host.Screen());
		Assert.Equal(100, app.scr_hensu[514]);
		Do(host, "tap 480 320");
		Assert.Equal(32 | 16, app.mnuFlg);
	}

	// System → Options: デフォルトに戻す's 実行 (a tap selects, a second asks its question, row 8),
	// はい sets the volumes back to BGM 40 and effects 60, and the rows show them.
	[Fact]
	public void Options_back_to_defaults_asks_and_sets_the_volumes()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		Do(host, "press Menu", "tap 338 277", "tap 578 219", "tap 660 461", "tap 660 461");
		Assert.Contains("音量を初期値に戻しますか？", host.Screen());
		Do(host, "tap 636 352");
		Assert.Equal(new sbyte[] { 40, 60 }, new[] { app.sys_save[2], app.sys_save[26] });
		Assert.Contains("902,244 ４０", host.Screen());
		Assert.Contains("902,346 ６０", host.Screen());
	}

	// System (slot 8) → タイトルに戻る (its fifth entry), はい: the title menu.
	[Fact]
	public void System_returns_to_the_title()
	{
		Host host = NewGameTests.NewGameToField();
		Do(host, "press Menu", "tap 338 277", "tap 738 189");
		Assert.Contains("タイトルに戻りますか？", host.Screen());
		Do(host, "tap 660 363", "tap 660 363");
		host.Run("frames 300");
		Do(host, "tap 480 320");
		Assert.Contains("ニューゲーム", host.Screen());
	}
}
