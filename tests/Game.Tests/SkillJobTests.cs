using System;
using Xunit;

public class SkillJobTests
{
	static void Until(Host host, Func<bool> done, int max = 600)
	{
		for (int i = 0; i < max && !done(); i++) host.Run("frames 1");
	}

	static void Run(Host host, params string[] lines)
	{
		foreach (string line in lines) host.Run(line);
	}

	// From the command column: Skill (right-hand column, fourth), the skill at x, y of the list
	// (tapped twice), then the enemy in the picker (tapped twice) unless ally is set.
	static void Skill(Host host, int x, int y, bool ally = false)
	{
		Run(host, "frames 5", "tap 900 366", "frames 30", $"tap {x} {y}", "frames 10", $"tap {x} {y}", "frames 10");
		Run(host, ally ? new[] { "tap 890 509" } : new[] { "tap 788 462", "frames 10", "tap 788 462" });
	}

	// The visible enemy's battle (it may be fled, so ailments land): the leader's skills from the
	// battle's Skill command. The monster's attack hurts, 回復の術 heals (MP 10 → 8), the monster uses
	// its own skill (4), 異常の術 gives the monster an ailment (its icon counted, its expiry counter
	// moved on at the monster's turn), 攻撃の術 (MP - 4) kills it and the result screen follows.
	[Fact]
	public void Skills_heal_ail_and_win_a_battle()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		bool monsterSkill = false;
		void Watch(Func<bool> done) => Until(host, () =>
		{
			monsterSkill |= app.btl_act_que_tbl[0] == 1 && app.btl_pha == 4 && app.btl_effect == 24 && app.skillIdxSta == 4;
			return done();
		}, 1200);
		host.Run("tap 450 170");
		Until(host, () => app.gamPha == 34 && app.btl_pha == 2);
		for (int i = 0; i < 5 && app.btl_chr_hp[0] == app.btl_chr_hp_max[0]; i++)
		{
			Run(host, "frames 5", "tap 893 192", "frames 1");
			Watch(() => app.btl_pha == 2);
		}
		int hp = app.btl_chr_hp[0];
		Assert.True(hp < app.btl_chr_hp_max[0]);
		Run(host, "frames 5", "tap 900 366", "frames 30");
		Assert.Equal(8, app.btl_pha);
		Assert.Equal(new short[] { 1, 2, 3 }, app.have_item_list[..3]);
		Assert.Contains("攻撃の術", host.Screen());
		Skill(host, 542, 226, true);
		Watch(() => app.btl_chr_hp[0] > hp);
		Assert.Equal(8, app.btl_chr_sp[0]);
		Watch(() => app.btl_pha == 2 && monsterSkill);
		Assert.True(monsterSkill);
		Skill(host, 200, 306);
		Watch(() => (app.btl_chr_stat[1] & 0xE00) != 0);
		int stat = app.btl_chr_stat[1] & 0xE00;
		Assert.Equal(1, (int)G.Call(host.Game, "st_icon_draw_num_get", app, app.btl_chr_stat[1], 1));
		int slot = stat == 512 ? 1 : stat == 1024 ? 2 : 4;
		int count = app.btl_chr_stat_counter[1][slot];
		bool acted = false;
		Until(host, () => { acted |= app.btl_act_que_tbl[0] == 1 && app.btl_pha == 4; return app.btl_act_que_tbl[0] == 1 && app.btl_pha == 5; }, 1200);
		Assert.Equal(count + 1, app.btl_chr_stat_counter[1][slot]);
		Assert.Equal(stat == 512, acted);
		Watch(() => app.btl_pha == 2);
		int sp = app.btl_chr_sp[0];
		Skill(host, 200, 226);
		Watch(() => app.btl_pha == 19);
		Assert.Equal(19, app.btl_pha);
		Assert.Equal(sp - 4, app.btl_chr_sp[0]);
		Assert.Equal(0, app.btl_chr_hp[1]);
	}

	// A skill that costs more MP than the member has is refused when picked (skill_use_chk): the list
	// stays (btl_pha 8) and nothing is reserved.
	[Fact]
	public void A_skill_without_enough_MP_is_refused()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		Run(host, "tap 630 290", "frames 60", "tap 450 290");
		Until(host, () => app.gamPha == 34 && app.btl_pha == 2);
		app.btl_chr_sp_write[0] = 3;
		Run(host, "frames 5", "tap 900 366", "frames 30", "tap 200 226", "frames 10", "tap 200 226", "frames 10");
		Assert.Equal(8, app.btl_pha);
		Assert.Equal(0, app.btl_chr_flg[0] & 4);
		Assert.Equal(0, app.ret_btl_pha_idx);
	}
}
