using Xunit;

// Number helpers: full-width numbers (gameSystem.num_draw_save_words.cs), headings and speeds (gameSystem.gctrl_view_minimap.cs),
// play record counters (gameSystem.scr_init_ice_floor.cs), Shift-JIS script text (gameSystem.image_load_shapes.cs).
public class NumberTests
{
	[Fact]
	public void Large_numbers_are_full_width_and_zero_padded()
	{
		Host host = G.Start();
		string N(long n, int zeros) => (string)G.Call(host.Game, "get_str_large_num", host.App, n, zeros);
		Assert.Equal("１２０", N(120, 1));
		Assert.Equal("０７", N(7, 2));
		Assert.Equal("０", N(0, 1));
		Assert.Equal("－４５", N(-45, 1));
	}

	[Fact]
	public void Heading_to_a_target_gives_a_speed_towards_it()
	{
		Host host = G.Start();
		short Deg(int x, int y) => (short)G.Call(host.Game, "sub_deg_get", host.App, 100, 100, x, y);
		// 0 right, 90 up the screen (smaller y), 180 left, 270 down: the facings 0-3 of the field.
		Assert.Equal(new short[] { 0, 90, 180, 270, 45 }, new[] { Deg(160, 100), Deg(100, 40), Deg(40, 100), Deg(100, 160), Deg(160, 40) });
		Assert.Equal(5, G.Call(host.Game, "sub_dis_get", host.App, 0, 0, 3, 4));
		int[] sin = new int[91];	// the rows the case reads, 1.0 = 65536
		sin[45] = 46341;
		G.Set(host.Game, "sin90_tbl", sin);
		G.Call(host.Game, "chr_spd_set", host.App, 0, Deg(160, 40), 320);
		Assert.Equal(226, host.App.gchr_spd_x[0]);
		Assert.Equal(-226, host.App.gchr_spd_y[0]);
	}

	[Fact]
	public void Play_counters_stop_at_their_limits_and_the_best_combo_keeps_the_highest()
	{
		Host host = G.Start();
		void Add(int idx, long n) => G.Call(host.Game, "Update_Counter", host.App, idx, n);
		Add(1101, 99999990L);
		Add(1101, 20L);
		Assert.Equal(99999999, G.Call(host.Game, "sint_get", host.App, host.App.scr_hensu, 1101));
		host.App.scr_hensu[1009] = 32760;
		Add(1009, 100L);
		Assert.Equal(short.MaxValue, host.App.scr_hensu[1009]);
		Add(1012, 40L);
		Add(1012, 25L);
		Assert.Equal(40, host.App.scr_hensu[1012]);
	}

	[Fact]
	public void Shift_jis_script_text_decodes_one_and_two_byte_codes()
	{
		Host host = G.Start();
		// "A", half-width ｱ, ゲーム, "1", read from offset 1 for 9 bytes; the byte before is skipped.
		byte[] raw = { 0x5A, 0x41, 0xB1, 0x83, 0x51, 0x81, 0x5B, 0x83, 0x80, 0x31, 0x32 };
		sbyte[] buf = System.Array.ConvertAll(raw, b => (sbyte)b);
		Assert.Equal("Aｱゲーム1", G.Call(host.Game, "sjis_to_unicode", buf, 1, 9));
	}
}
