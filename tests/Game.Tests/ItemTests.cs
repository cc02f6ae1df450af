/*
 * Drives the game's item and equipment routines directly by reflection through G, with no menus
 * involved. Each test fills only the private table rows that a routine reads, sets scr_hensu slots
 * and the per-item counts at scr_flg[720 + id], calls the routine, and then checks those same
 * arrays. Equipped builds an empty equipment state that the last four tests start from.
 */
using Xunit;

// Items and equipment (group B): the owned-item list, equipping from stock, the weapon list order,
// which accessory a weapon's slot takes.
public class ItemTests
{
	// Equipment slots in scr_hensu (+ character): weapon, armour, four accessories.
	static readonly int[] Slots = { 514, 522, 530, 466, 594, 1219 };

	[Fact]
	public void Owned_item_list_drops_used_up_items_and_appends_new_ones_in_order()
	{
		Host host = G.Start();
		var app = host.App;
		int[][] items = new int[573][];
		items[3] = new[] { 0x10 };	// listed kind
		items[4] = new[] { 0 };		// never listed
		items[7] = new[] { 0x80 };
		items[9] = new[] { 0x20 };
		G.Set(host.Game, "item_dat_tbl", items);
		G.Set(host.Game, "keyitem_dat_max", 2);
		short[] list = { 5, 9, 7 };
		app.scr_hensu[1237] = (short)list.Length;
		list.CopyTo(app.scr_hensu, 1238);
		app.scr_flg[720 + 5] = 0;
		app.scr_flg[720 + 9] = 2;
		app.scr_flg[720 + 7] = 1;
		app.scr_flg[720 + 3] = 1;
		app.scr_flg[720 + 4] = 1;
		app.scr_flg[600 + 1] = 1;	// key item 574
		// Trace: 5 has count 0 and is dropped, while 9 and 7 keep their order. Item 3 has a count
		// and a listed kind, so it is appended. Item 4 also has a count, but its kind is 0, so it
		// is not appended. The key item comes last.
		G.Call(host.Game, "have_item_list_reset", app);
		Assert.Equal(4, app.scr_hensu[1237]);
		Assert.Equal(new short[] { 9, 7, 3, 574 }, app.scr_hensu[1238..1242]);
	}

	static Host Equipped()
	{
		Host host = G.Start();
		G.Set(host.Game, "soubi_idx_tbl", Slots);
		G.Set(host.Game, "equ_up_stat_tbl", new int[473][]);
		G.Set(host.Game, "wep_str_tbl", new int[254]);
		var app = host.App;
		for (int i = 0; i < 6; i++) app.scr_hensu[269 + i] = (short)(i == 0 ? 0 : -1);
		// The tests read -1 as an empty stock entry, and the later tests rely on all 150 entries
		// from 1700 starting empty.
		for (int i = 0; i < 150; i++) app.scr_hensu[1700 + i] = -1;
		foreach (int s in Slots) app.scr_hensu[s] = -1;
		return host;
	}

	[Fact]
	public void Equipping_a_weapon_takes_it_from_stock_and_returns_the_old_one_with_its_block()
	{
		Host host = Equipped();
		var app = host.App;
		G.Get<int[][]>(host.Game, "equ_up_stat_tbl")[110 - 100] = new int[8];
		app.scr_hensu[514] = 105;	// weapon 105 with parameter block 3
		app.scr_hensu[1694] = 3;
		app.scr_hensu[1700] = (5 << 8) | (110 - 100);	// in stock: weapon 110, block 5
		// The call packs the block above bit 16 and the item id below, while a stock entry packs
		// the block above bit 8 and the id minus 100 below.
		G.Call(host.Game, "item_soubi", app, 0, (5 << 16) | 110, 0, -1, 0);
		Assert.Equal(110, app.scr_hensu[514]);
		Assert.Equal(5, app.scr_hensu[1694]);
		// The old weapon 105 goes back into the freed entry as (3 << 8) | 5, keeping its block 3
		// from scr_hensu[1694].
		Assert.Equal((3 << 8) | 5, app.scr_hensu[1700]);
		Assert.Equal(-1, app.scr_hensu[1701]);
	}

	[Fact]
	public void Equipping_an_accessory_moves_one_between_stock_and_slot()
	{
		Host host = Equipped();
		var app = host.App;
		int[][] up = G.Get<int[][]>(host.Game, "equ_up_stat_tbl");
		up[430 - 100] = new int[8];
		up[431 - 100] = new int[8];
		app.scr_hensu[Slots[3]] = 430;
		app.scr_flg[720 + 431] = 2;
		// The count of 431 drops from 2 to 1, and the replaced 430 is counted back in stock from 0
		// to 1.
		G.Call(host.Game, "item_soubi", app, 3, 431, 0, -1, 0);
		Assert.Equal(431, app.scr_hensu[Slots[3]]);
		Assert.Equal(1, app.scr_flg[720 + 431]);
		Assert.Equal(1, app.scr_flg[720 + 430]);
		// 9999 clears the slot and returns 431 to stock.
		G.Call(host.Game, "item_soubi", app, 3, 9999, 0, -1, 0);	// take it off
		Assert.Equal(-1, app.scr_hensu[Slots[3]]);
		Assert.Equal(2, app.scr_flg[720 + 431]);
	}

	[Fact]
	public void Weapon_list_sorts_by_item_then_by_attack_level_highest_first()
	{
		Host host = Equipped();
		var app = host.App;
		void Block(int b, int lv) => G.Call(host.Game, "set_wep_param", app, b, 1, lv);
		app.scr_hensu[1700] = (1 << 8) | 20;	// weapon 120 at level 10
		app.scr_hensu[1701] = (2 << 8) | 5;		// weapon 105 at level 3
		app.scr_hensu[1702] = (3 << 8) | 20;	// weapon 120 at level 40
		app.scr_hensu[514] = 105;				// equipped by character 0, level 7
		app.scr_hensu[1694] = 4;
		Block(1, 10); Block(2, 3); Block(3, 40); Block(4, 7);
		short[] list = { 99, 0, 1, 2, 150, 3 };	// 99 first stays; 3 is empty
		// Entry 150 names character 0's equipped weapon (105, level 7), and sorting starts at
		// index 1. Ids ascend, so 105 comes first at levels 7 then 3 (entries 150, 1), then 120 at
		// levels 40 then 10 (entries 2, 0). The empty entry 3 goes last.
		G.Call(host.Game, "wep_sort_list", app, list, 1, list.Length);
		Assert.Equal(new short[] { 99, 150, 1, 2, 0, 3 }, list);
	}

	[Fact]
	public void Accessory_fits_only_an_open_slot_of_its_element_and_level()
	{
		Host host = Equipped();
		var app = host.App;
		int[][] items = new int[573][];
		items[430] = new[] { 0, 3 };	// element 3
		items[431] = new[] { 0, 4 };
		G.Set(host.Game, "item_dat_tbl", items);
		byte[][] ace = new byte[149][];
		ace[430 - 424] = new byte[] { 0, 3 };	// level 3
		ace[431 - 424] = new byte[] { 0, 1 };
		G.Set(host.Game, "ace_use_skill_type_tbl", ace);
		// Element comes from item_dat_tbl[id][1] and level from ace_use_skill_type_tbl[id -
		// 424][1]. In slot 1 (level 2), 430's level 3 fails and 431's level 1 fits. In slot 2
		// (element 3, level 5), only 430 fits.
		int Fits(int slot, int item) => (int)G.Call(host.Game, "ring_soubi_ok_chk", app, 0, slot, item);
		Assert.Equal(0, Fits(1, 430));	// no weapon
		app.scr_hensu[514] = 105;
		app.scr_hensu[1694] = 1;
		void P(int mode, int v) => G.Call(host.Game, "set_wep_param", app, 1, mode, v);
		P(11, 26); P(3, 2);		// slot 1: any element, level 2
		P(12, 27 + 3); P(4, 5);	// slot 2: element 3, level 5
		Assert.Equal(0, Fits(0, 430));	// slot 0 closed
		Assert.Equal(0, Fits(1, 430));	// level too low
		Assert.Equal(1, Fits(1, 431));
		Assert.Equal(1, Fits(2, 430));
		Assert.Equal(0, Fits(2, 431));	// other element
	}
}
