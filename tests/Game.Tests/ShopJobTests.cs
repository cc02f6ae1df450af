using Xunit;

public class ShopJobTests
{
	static void Run(Host host, params string[] lines) { foreach (string line in lines) host.Run(line); }
	static int Gold(Host host) => (int)G.Call(host.Game, "sint_get", host.App, host.App.scr_hensu, 308);

	// The shopkeeper on cell (7, 5) (placeholder story data, event 25): a tap walks the player next to
	// it and its message asks 買う/売る/やめる; 買う opens shop 0 (\G(G=1,P=1)), whose healing item
	// (10G) is bought twice by its row, 2 in the count roll and はい; the back key leaves the shop and
	// ends the talk. A second talk, 売る: one sold at half price. The exchange counter on (8, 4)
	// (event 32): 換金 trades it for a medal, 交換 the medal back for one.
	[Fact]
	public void The_shops_buy_sell_and_exchange()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		Run(host, "tap 630 410", "frames 100", "tap 480 320", "frames 60");
		Assert.Contains("買う", host.Screen());
		Run(host, "tap 100 545", "frames 60");
		Assert.Contains("回復薬", host.Screen());
		Run(host, "tap 200 262", "frames 30", "tap 461 413", "frames 30", "tap 660 363", "frames 30");
		Assert.Contains("購入しました。", host.Screen());
		Assert.Equal(280, Gold(host));
		Assert.Equal(2, app.scr_flg[720 + 1]);
		Run(host, "tap 480 320", "frames 30", "back", "frames 30");
		Assert.Equal(0, app.scr_hensu[301]);
		Assert.Equal(0, app.scr_flg[36]);
		Run(host, "tap 630 410", "frames 100", "tap 480 320", "frames 60", "tap 100 583", "frames 10", "tap 100 583", "frames 60",
			"tap 200 262", "frames 30", "tap 461 353", "frames 30", "tap 660 363", "frames 30");
		Assert.Contains("売却しました。", host.Screen());
		Assert.Equal(285, Gold(host));
		Assert.Equal(1, app.scr_flg[720 + 1]);
		Run(host, "tap 480 320", "frames 30", "back", "frames 30", "tap 690 350", "frames 100", "tap 480 320", "frames 60",
			"tap 100 583", "frames 10", "tap 100 583", "frames 60", "tap 200 262", "frames 30", "tap 461 353", "frames 30", "tap 660 363", "frames 30");
		Assert.Equal(1, (int)G.Call(host.Game, "sint_get2", app, app.scr_hensu, 255, 1233));
		Assert.Equal(0, app.scr_flg[720 + 1]);
		Run(host, "tap 480 320", "frames 30", "back", "frames 30", "tap 690 350", "frames 100", "tap 480 320", "frames 60",
			"tap 100 545", "frames 60", "tap 200 262", "frames 30", "tap 461 353", "frames 30", "tap 660 363", "frames 30");
		Assert.Equal(0, (int)G.Call(host.Game, "sint_get2", app, app.scr_hensu, 255, 1233));
		Assert.Equal(1, app.scr_flg[720 + 1]);
	}

	// With less gold than the price, a tap on the row opens no count roll and buys nothing.
	[Fact]
	public void Not_enough_gold_buys_nothing()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		G.Call(host.Game, "sint_set", app, app.scr_hensu, 308, 5);
		Run(host, "tap 630 410", "frames 100", "tap 480 320", "frames 60", "tap 100 545", "frames 60", "tap 200 262", "frames 30");
		Assert.Equal(0, app.shop_sel_flg);
		Assert.DoesNotContain("いくつ購入しますか？", host.Screen());
		Assert.Equal(5, Gold(host));
		Assert.Equal(0, app.scr_flg[720 + 1]);
	}
}
