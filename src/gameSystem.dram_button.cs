/*
 * Drives menu input: dram_button_ctrl turns each call's drag_ctrl result for one drag slot into
 * list scrolling, with live drag, flick inertia and eased snapping to a whole column or row. It
 * stores the resulting index and pixel offsets, which dram_button_draw_ctrl then applies to draw
 * positions, so the control call must come before the draw call for the same drag_id. flick_chk
 * and the double touch methods track touches per key slot or per finger. key_buf_clear wipes all
 * key, button and touch buffers. The dim key methods manage a 10 by 10 cursor table whose cells
 * name button slots.
 */
using UnityEngine;

public partial class gameSystem
{
	private int	check_key_dim_min_x;
	private int	check_key_dim_sx;
	private int	check_key_dim_sy;
	private bool	double_touch_chk_flg;
	private float[]	double_touch_chk_time				= new float[3];
	private int[]	double_touch_stat					= new int[3];
	private int[]	flick_start_x						= new int[4];
	private int[]	flick_start_y						= new int[4];
	private int[]	flick_time							= new int[4];
	private int[]	drag_btn_list_all_num				= new int[3];
	private int[]	drag_btn_select_idx					= new int[3];
	private int[]	drag_btn_select_roll_cnt				= new int[3];
	private int	sys_menu_csr_add_x_old;
	private int	sys_menu_csr_add_y_old;
	/// <summary>
	/// Returns the touched item index when drag_ctrl reports code 18 (or when a queued one-row roll
	/// finishes), else -1; list_start receives the first visible index and list_idx the selected
	/// item once the list is at rest. Mode 0 scrolls horizontally by btn_w and clamps at the ends;
	/// any other mode scrolls vertically by btn_h rows of retu items and wraps around all_num.
	/// </summary>
	private int dram_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, long key)
	{
		int add_idx = 0;
		int pos_x = 0;
		int pos_y = 0;
		int touch_idx = 0;
		int work_y = 0;
		int drag_val = 0;
		int work_x = 0;
		int result = -1;
		int move_flg = 0;
		int reset_flg = 0;
		int reset_x = 0;
		int reset_y = 0;
		int abs_pos = 0;
		int abs_add = 0;
		int key_roll_flg = 0;
		// A slot with drag_set_flg 0 is inactive: no state is touched and both ref outputs are
		// left as passed in.
		if (this.drag_set_flg[drag_id] == 0)
		{
			return -1;
		}
		int btn_w = this.drag_btn_width[drag_id];
		int btn_h = this.drag_btn_height[drag_id];
		int all_num = this.drag_btn_list_all_num[drag_id];
		int retu = this.drag_btn_retu[drag_id];
		int gyo = this.drag_btn_gyo[drag_id];
		this.drag_btn_stat[drag_id] = 0;
		int drag_dir = this.drag_ctrl(drag_id, out pos_x, out pos_y, out touch_idx, out work_y, out drag_val, flick_on, 7, 6);
		// Nothing scrolls when every item fits on screen (all_num <= retu * gyo) or while
		// dram_roll_move_flg is set; only code 18 still passes through.
		if ((all_num <= retu * gyo && drag_dir != 18) || (this.dram_roll_move_flg[drag_id] != 0 && drag_dir != 18))
		{
			return -1;
		}
		// Code 18 is dropped to 0 when, during a roll, it misses the selected slot, or, otherwise,
		// when it lands two or more slots from the selected one. A touch exactly one slot away
		// survives and is turned into a one-row roll further down.
		if (drag_dir == 18 && this.drag_btn_select_idx[drag_id] != -1 && ((this.dram_roll_move_flg[drag_id] != 0 && this.drag_btn_select_idx[drag_id] != touch_idx) || (this.dram_roll_move_flg[drag_id] == 0 && (this.drag_btn_select_idx[drag_id] - 1 > touch_idx || this.drag_btn_select_idx[drag_id] + 1 < touch_idx))))
		{
			drag_dir = 0;
		}
		if (drag_dir == 19)
		{
			drag_dir = 0;
		}
		this.drag_btn_stat[drag_id] = drag_dir;
		add_idx = 0;
		// Three exclusive phases follow: inertia (spd nonzero), easing to the snap point (hosei
		// nonzero), or idle, where new drags, flicks, keys and taps are read.
		if (this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0)
		{
			// A new touch during inertia stops it; the distance travelled so far is folded into
			// the index in the reset_flg block below.
			if (this.drag_start_x[drag_id] != -1 || this.drag_start_y[drag_id] != -1)
			{
				move_flg = 1;
				reset_flg = 1;
				reset_x = this.drag_btn_addx[drag_id];
				reset_y = this.drag_btn_addy[drag_id];
				this.drag_btn_spdx[drag_id] = 0;
				this.drag_btn_spdy[drag_id] = 0;
				this.drag_btn_addx[drag_id] = 0;
				this.drag_btn_addy[drag_id] = 0;
				this.drag_btn_select_roll_cnt[drag_id] = 0;
			}
			else if (this.drag_btn_spdx[drag_id] != 0)
			{
				// Horizontal inertia moves addx by the speed, then lowers the speed by 5 toward
				// zero. A start of 30 travels 30+25+20+15+10+5 = 105 px before the speed falls
				// under 5 and snapping begins.
				this.drag_btn_addx[drag_id] += this.drag_btn_spdx[drag_id];
				if (this.drag_btn_spdx[drag_id] > 0)
				{
					this.drag_btn_spdx[drag_id] -= 5;
				}
				else if (this.drag_btn_spdx[drag_id] < 0)
				{
					this.drag_btn_spdx[drag_id] += 5;
				}
				pos_x = this.drag_btn_addx[drag_id];
				if (this.drag_btn_spdx[drag_id] < 5 && this.drag_btn_spdx[drag_id] > -5)
				{
					this.drag_btn_addx[drag_id] = 0;
					this.drag_btn_spdx[drag_id] = 0;
					work_x = pos_x;
					pos_x = 0;
					// Snap after a leftward fling, e.g. btn_w 100, work_x -230: idx += 2,
					// remainder 30 is not over 50, so hoseix = -30 eases back by +10. With -280
					// the remainder 80 is over 50, so idx += 3 and hoseix = 20 eases by -10.
					if (work_x < 0 && this.drag_btn_idx[drag_id] < all_num - gyo)
					{
						this.drag_btn_idx[drag_id] += work_x * -1 / btn_w;
						if (this.drag_btn_idx[drag_id] > all_num - gyo)
						{
							this.drag_btn_idx[drag_id] = all_num - gyo;
						}
						else
						{
							if (work_x * -1 % btn_w > btn_w / 2)
							{
								this.drag_btn_idx[drag_id]++;
								work_x = btn_w + work_x % btn_w;
								this.drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								this.drag_btn_hosei_addx[drag_id] = 10;
							}
							this.drag_btn_hoseix[drag_id] = work_x % btn_w;
							pos_x = this.drag_btn_hoseix[drag_id];
							move_flg = 1;
						}
					}
					else if (work_x > 0 && this.drag_btn_idx[drag_id] > 0)
					{
						// Rightward fling, e.g. btn_w 100, work_x 130: idx += -1 - 1 = -2 and
						// work_x becomes 30 - 100 = -70. Since 70 > 50, idx is raised back by one
						// (net -1) and hoseix = 30 eases by -10.
						this.drag_btn_idx[drag_id] += work_x * -1 / btn_w - 1;
						work_x = work_x % btn_w - btn_w;
						if (this.drag_btn_idx[drag_id] < 0)
						{
							this.drag_btn_idx[drag_id] = 0;
						}
						else
						{
							if (work_x * -1 % btn_w > btn_w / 2)
							{
								this.drag_btn_idx[drag_id]++;
								work_x = btn_w + work_x % btn_w;
								this.drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								this.drag_btn_hosei_addx[drag_id] = 10;
							}
							this.drag_btn_hoseix[drag_id] = work_x % btn_w;
							pos_x = this.drag_btn_hoseix[drag_id];
							move_flg = 1;
						}
					}
				}
				else
				{
					move_flg = 1;
				}
			}
			else
			{
				// Vertical speed is kept multiplied by 65535 so the 85% decay per call keeps its
				// fraction; dividing by 65535 gives whole pixels.
				this.drag_btn_addy[drag_id] += this.drag_btn_spdy[drag_id] / 65535;
				this.drag_btn_spdy[drag_id] = this.drag_btn_spdy[drag_id] * 85 / 100;
				pos_y = this.drag_btn_addy[drag_id];
				// Below 5 px per call the inertia ends, and the last pixel speed (at least 1)
				// becomes the easing step, so the snap continues at the fling's final pace.
				if (this.drag_btn_spdy[drag_id] / 65535 < 5 && this.drag_btn_spdy[drag_id] / 65535 > -5)
				{
					int hosei_spd = this.drag_btn_spdy[drag_id] / 65535;
					if (hosei_spd < 0)
					{
						hosei_spd *= -1;
					}
					else if (hosei_spd == 0)
					{
						hosei_spd = 1;
					}
					this.drag_btn_addy[drag_id] = 0;
					this.drag_btn_spdy[drag_id] = 0;
					work_x = pos_y;
					pos_y = 0;
					if (work_x < 0)
					{
						// Upward residue rounds to the next whole row, e.g. btn_h 60, retu 2,
						// work_x -130: idx += 4, then the -10 remainder adds another 2 (6), and
						// hoseiy = 60 - 10 = 50. The index wraps by all_num because vertical lists
						// loop.
						this.drag_btn_idx[drag_id] += work_x * -1 / btn_h * retu;
						if (work_x % btn_h != 0)
						{
							this.drag_btn_idx[drag_id] += retu;
						}
						work_x = btn_h + work_x % btn_h;
						this.drag_btn_hosei_addy[drag_id] = -hosei_spd;
						if (this.drag_btn_idx[drag_id] >= this.drag_btn_list_all_num[drag_id])
						{
							this.drag_btn_idx[drag_id] -= this.drag_btn_list_all_num[drag_id];
						}
						this.drag_btn_hoseiy[drag_id] = work_x % btn_h;
						pos_y = this.drag_btn_hoseiy[drag_id];
						move_flg = 1;
					}
					else if (work_x > 0 && (this.drag_btn_idx[drag_id] > 0 || this.drag_btn_add_idx[drag_id] < 0))
					{
						// Downward residue also rounds to the next row above; a negative index
						// wraps by adding all_num.
						if (work_x % btn_h != 0)
						{
							this.drag_btn_idx[drag_id] += work_x * -1 / btn_h * retu - retu;
						}
						else
						{
							this.drag_btn_idx[drag_id] += work_x * -1 / btn_h * retu;
						}
						work_x = work_x % btn_h - btn_h;
						if (this.drag_btn_idx[drag_id] < 0)
						{
							this.drag_btn_idx[drag_id] += this.drag_btn_list_all_num[drag_id];
						}
						this.drag_btn_hosei_addy[drag_id] = hosei_spd;
						this.drag_btn_hoseiy[drag_id] = work_x % btn_h;
						pos_y = this.drag_btn_hoseiy[drag_id];
						move_flg = 1;
					}
				}
				else
				{
					move_flg = 1;
				}
			}
		}
		else if (this.drag_btn_hoseix[drag_id] != 0 || this.drag_btn_hoseiy[drag_id] != 0)
		{
			// A touch during easing cancels it the same way inertia is cancelled, carrying the
			// unfinished offset into the reset step.
			if (this.drag_start_x[drag_id] != -1 || this.drag_start_y[drag_id] != -1)
			{
				move_flg = 1;
				reset_flg = 2;
				reset_x = this.drag_btn_hoseix[drag_id];
				reset_y = this.drag_btn_hoseiy[drag_id];
				this.drag_btn_hoseix[drag_id] = 0;
				this.drag_btn_hoseiy[drag_id] = 0;
				this.drag_btn_hosei_addx[drag_id] = 0;
				this.drag_btn_hosei_addy[drag_id] = 0;
				this.drag_btn_select_roll_cnt[drag_id] = 0;
			}
			else
			{
				if (this.drag_btn_hoseix[drag_id] != 0)
				{
					this.drag_btn_hoseix[drag_id] += this.drag_btn_hosei_addx[drag_id];
					abs_pos = this.drag_btn_hoseix[drag_id];
					if (abs_pos < 0)
					{
						abs_pos *= -1;
					}
					// Horizontal easing stops within 10 px of the column edge or after passing a
					// full btn_w; either way the offset is set to zero.
					if (abs_pos < 10 || abs_pos >= btn_w)
					{
						this.drag_btn_hoseix[drag_id] = 0;
						this.drag_btn_hosei_addx[drag_id] = 0;
					}
					pos_x = this.drag_btn_hoseix[drag_id];
					move_flg = 1;
				}
				if (this.drag_btn_hoseiy[drag_id] != 0)
				{
					this.drag_btn_hoseiy[drag_id] += this.drag_btn_hosei_addy[drag_id];
					abs_pos = this.drag_btn_hoseiy[drag_id];
					if (abs_pos < 0)
					{
						abs_pos *= -1;
					}
					abs_add = this.drag_btn_hosei_addy[drag_id];
					if (abs_add < 0)
					{
						abs_add *= -1;
					}
					// Vertical easing stops once the offset is smaller than one step, or has
					// reached a full btn_h.
					if (abs_pos < abs_add || abs_pos >= btn_h)
					{
						this.drag_btn_hoseiy[drag_id] = 0;
						this.drag_btn_hosei_addy[drag_id] = 0;
					}
					pos_y = this.drag_btn_hoseiy[drag_id];
					move_flg = 1;
				}
			}
		}
		else
		{
			// A roll queued for an adjacent touch has now finished, so the selected slot is
			// reported as a tap; it then skips the roll test below and reaches result.
			if (this.drag_btn_select_roll_cnt[drag_id] > 0)
			{
				this.drag_btn_select_roll_cnt[drag_id] = 0;
				touch_idx = this.drag_btn_select_idx[drag_id];
				this.drag_btn_stat[drag_id] = 18;
				drag_dir = 18;
			}
			if (drag_dir == 0 || (drag_dir == 18 && this.drag_btn_select_idx[drag_id] != -1 && (this.drag_btn_select_idx[drag_id] - 1 >= touch_idx || this.drag_btn_select_idx[drag_id] + 1 <= touch_idx)))
			{
				// Bit 1 of key scrolls +10 px and the other bit of mask 9 scrolls -10 px. This
				// only happens when no drag offset is pending, and key_roll_flg forces a full-row
				// step.
				if ((key & 9L) != 0L && pos_x == 0 && pos_y == 0)
				{
					if ((key & 1L) != 0L)
					{
						pos_y = 10;
					}
					else
					{
						pos_y = -10;
					}
					key_roll_flg = 1;
				}
				else if (drag_dir == 18 && this.drag_btn_select_idx[drag_id] != -1)
				{
					// A touch one slot before the selected slot scrolls +10 and one after scrolls
					// -10. roll_select_cnt then fires the tap once the snap is done.
					if (this.drag_btn_select_idx[drag_id] - 1 >= touch_idx)
					{
						pos_y = 10;
					}
					else if (this.drag_btn_select_idx[drag_id] + 1 <= touch_idx)
					{
						pos_y = -10;
					}
					key_roll_flg = 1;
					drag_dir = 0;
					this.drag_btn_stat[drag_id] = drag_dir;
					this.drag_btn_select_roll_cnt[drag_id] = 1;
				}
				if (pos_x != 0 || pos_y != 0)
				{
					work_x = pos_x;
					work_y = pos_y;
					pos_x = 0;
					pos_y = 0;
					// Mode 0 turns the released drag offset into whole columns plus an eased
					// remainder, with the same rounding traced in the horizontal inertia snap.
					if (this.drag_btn_mode[drag_id] == 0)
					{
						if (work_x < 0 && this.drag_btn_idx[drag_id] < all_num - gyo)
						{
							this.drag_btn_idx[drag_id] += work_x * -1 / btn_w;
							if (this.drag_btn_idx[drag_id] > all_num - gyo)
							{
								this.drag_btn_idx[drag_id] = all_num - gyo;
							}
							else
							{
								if (work_x * -1 % btn_w > btn_w / 2)
								{
									this.drag_btn_idx[drag_id]++;
									work_x = btn_w + work_x % btn_w;
									this.drag_btn_hosei_addx[drag_id] = -10;
								}
								else
								{
									this.drag_btn_hosei_addx[drag_id] = 10;
								}
								this.drag_btn_hoseix[drag_id] = work_x % btn_w;
								pos_x = this.drag_btn_hoseix[drag_id];
								move_flg = 1;
							}
						}
						else if (work_x > 0 && this.drag_btn_idx[drag_id] > 0)
						{
							this.drag_btn_idx[drag_id] += work_x * -1 / btn_w - 1;
							work_x = work_x % btn_w - btn_w;
							if (this.drag_btn_idx[drag_id] < 0)
							{
								this.drag_btn_idx[drag_id] = 0;
							}
							else
							{
								if (work_x * -1 % btn_w > btn_w / 2)
								{
									this.drag_btn_idx[drag_id]++;
									work_x = btn_w + work_x % btn_w;
									this.drag_btn_hosei_addx[drag_id] = -10;
								}
								else
								{
									this.drag_btn_hosei_addx[drag_id] = 10;
								}
								this.drag_btn_hoseix[drag_id] = work_x % btn_w;
								pos_x = this.drag_btn_hoseix[drag_id];
								move_flg = 1;
							}
						}
					}
					else if (work_y < 0)
					{
						this.drag_btn_idx[drag_id] += work_y * -1 / btn_h * retu;
						// Vertical rounding goes to the nearer row unless key_roll_flg is set,
						// which always takes the full next row so a 10 px key step moves exactly
						// one row.
						if (work_y * -1 % btn_h > btn_h / 2 || key_roll_flg != 0)
						{
							if (work_y % btn_h != 0)
							{
								this.drag_btn_idx[drag_id] += retu;
							}
							if (this.drag_btn_idx[drag_id] >= this.drag_btn_list_all_num[drag_id])
							{
								this.drag_btn_idx[drag_id] -= this.drag_btn_list_all_num[drag_id];
							}
							work_y = btn_h + work_y % btn_h;
							this.drag_btn_hosei_addy[drag_id] = -10;
						}
						else
						{
							this.drag_btn_hosei_addy[drag_id] = 10;
						}
						this.drag_btn_hoseiy[drag_id] = work_y % btn_h;
						pos_y = this.drag_btn_hoseiy[drag_id];
						move_flg = 1;
					}
					else if (work_y > 0)
					{
						if (work_y % btn_h != 0)
						{
							this.drag_btn_idx[drag_id] += work_y * -1 / btn_h * retu - retu;
						}
						else
						{
							this.drag_btn_idx[drag_id] += work_y * -1 / btn_h * retu;
						}
						work_y = work_y % btn_h - btn_h;
						if (this.drag_btn_idx[drag_id] < 0)
						{
							this.drag_btn_idx[drag_id] += this.drag_btn_list_all_num[drag_id];
						}
						// The extra row is taken back when more than half a row remains, except
						// for key rolls, which keep the full step.
						if (work_y * -1 % btn_h > btn_h / 2 && key_roll_flg == 0)
						{
							this.drag_btn_idx[drag_id] += retu;
							work_y = btn_h + work_y % btn_h;
							this.drag_btn_hosei_addy[drag_id] = -10;
						}
						else
						{
							this.drag_btn_hosei_addy[drag_id] = 10;
						}
						this.drag_btn_hoseiy[drag_id] = work_y % btn_h;
						pos_y = this.drag_btn_hoseiy[drag_id];
						move_flg = 1;
					}
				}
			}
			else if (drag_dir >= 2 && drag_dir <= 17)
			{
				// Codes 2 to 17 are flicks: move_flg 3 lets the block below start inertia from the
				// current offset; code 1 is a live drag (move_flg 2).
				move_flg = 3;
			}
			else if (drag_dir == 1)
			{
				move_flg = 2;
			}
			else if (drag_dir == 18)
			{
				result = touch_idx;
			}
		}
		if (reset_flg != 0)
		{
			work_x = reset_x;
			work_y = reset_y;
			move_flg = 1;
			if (this.drag_btn_mode[drag_id] == 0)
			{
				// The carried offset becomes whole steps of the index, and the negated remainder
				// is passed to drag_ctrl_start_pos_set so the new touch continues from the current
				// offset.
				this.drag_btn_idx[drag_id] += work_x * -1 / btn_w;
				pos_x = work_x % btn_w;
				this.drag_ctrl_start_pos_set(drag_id, -pos_x, 0);
			}
			else
			{
				this.drag_btn_idx[drag_id] += work_y * -1 / btn_h * retu;
				pos_y = work_y % btn_h;
				this.drag_ctrl_start_pos_set(drag_id, 0, -pos_y);
			}
			if (this.drag_btn_idx[drag_id] >= this.drag_btn_list_all_num[drag_id])
			{
				this.drag_btn_idx[drag_id] -= this.drag_btn_list_all_num[drag_id];
			}
			else if (this.drag_btn_idx[drag_id] < 0)
			{
				this.drag_btn_idx[drag_id] += this.drag_btn_list_all_num[drag_id];
			}
			// drag_btn_stat takes drag_mode here instead of the code chosen earlier.
			this.drag_btn_stat[drag_id] = this.drag_mode[drag_id];
		}
		if (move_flg != 0)
		{
			work_x = pos_x;
			work_y = pos_y;
			if (this.drag_btn_mode[drag_id] == 0)
			{
				if (pos_x < 0)
				{
					add_idx = pos_x * -1 / btn_w;
					pos_x %= btn_w;
					// Horizontal lists clamp at all_num - gyo and 0 instead of wrapping. During a
					// live drag the start point is shifted by the offset, so dragging further past
					// the end has no effect.
					if (this.drag_btn_idx[drag_id] + add_idx >= all_num - gyo)
					{
						pos_x = 0;
						this.drag_btn_idx[drag_id] = all_num - gyo;
						add_idx = 0;
						if (move_flg == 2)
						{
							this.drag_start_x[drag_id] = work_x + this.drag_start_x[drag_id];
							this.drag_start_y[drag_id] = work_y + this.drag_start_y[drag_id];
						}
					}
				}
				else if (pos_x > 0)
				{
					add_idx = pos_x * -1 / btn_w - 1;
					pos_x = pos_x % btn_w - btn_w;
					if (this.drag_btn_idx[drag_id] + add_idx < 0)
					{
						pos_x = 0;
						this.drag_btn_idx[drag_id] = 0;
						add_idx = 0;
						if (move_flg == 2)
						{
							this.drag_start_x[drag_id] = work_x + this.drag_start_x[drag_id];
							this.drag_start_y[drag_id] = work_y + this.drag_start_y[drag_id];
						}
					}
				}
				// Flick codes set horizontal inertia: 10 to 13 give -30, 2 to 5 give +30, and
				// codes 11 and 3 double it.
				if (drag_dir >= 10 && drag_dir <= 13)
				{
					this.drag_btn_spdx[drag_id] = -30;
					if (drag_dir == 11)
					{
						this.drag_btn_spdx[drag_id] *= 2;
					}
					this.drag_btn_addx[drag_id] = work_x;
				}
				else if (drag_dir >= 2 && drag_dir <= 5)
				{
					this.drag_btn_spdx[drag_id] = 30;
					if (drag_dir == 3)
					{
						this.drag_btn_spdx[drag_id] *= 2;
					}
					this.drag_btn_addx[drag_id] = work_x;
				}
			}
			else
			{
				if (pos_y < 0)
				{
					add_idx = pos_y * -1 / btn_h * retu;
					pos_y %= btn_h;
					// row_all rounds all_num up to whole rows, e.g. all_num 7, retu 2 gives 8.
					// This clamp only applies while inertia runs; with gyo 5 it stops at 8 - 3 * 2
					// = 2.
					int row_all = (all_num + (retu - 1)) / retu * retu;
					if (this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0)
					{
						if (this.drag_btn_idx[drag_id] + add_idx >= row_all - (gyo - gyo / 2) * retu && this.drag_btn_idx[drag_id] < row_all - (gyo - gyo / 2) * retu - retu)
						{
							pos_y = 0;
							this.drag_btn_idx[drag_id] = row_all - (gyo - gyo / 2) * retu;
							add_idx = 0;
							this.drag_btn_addy[drag_id] = 0;
							this.drag_btn_spdy[drag_id] = 0;
							if (move_flg == 2)
							{
								this.drag_start_x[drag_id] = work_x + this.drag_start_x[drag_id];
								this.drag_start_y[drag_id] = work_y + this.drag_start_y[drag_id];
							}
						}
					}
				}
				else if (pos_y > 0)
				{
					add_idx = pos_y * -1 / btn_h * retu - retu;
					pos_y = pos_y % btn_h - btn_h;
					if (this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0)
					{
						// The opposite inertia clamp works from gyo / 2 rows before the start and
						// rebases the index by all_num.
						if (this.drag_btn_idx[drag_id] + add_idx < gyo / 2 * retu * -1)
						{
							pos_y = 0;
							this.drag_btn_idx[drag_id] = gyo / 2 * retu * -1 + all_num;
							add_idx = 0;
							this.drag_btn_addy[drag_id] = 0;
							this.drag_btn_spdy[drag_id] = 0;
							if (move_flg == 2)
							{
								this.drag_start_x[drag_id] = work_x + this.drag_start_x[drag_id];
								this.drag_start_y[drag_id] = work_y + this.drag_start_y[drag_id];
							}
						}
					}
				}
				// Flick codes 6 to 9 give upward speeds of 20 to 50 px and 14 to 17 downward ones,
				// in steps of 10, scaled by 65535.
				if (drag_dir >= 6 && drag_dir <= 9)
				{
					this.drag_btn_spdy[drag_id] = (-(20 + (drag_dir - 6) * 10) * 65535);
					this.drag_btn_addy[drag_id] = work_y;
				}
				else if (drag_dir >= 14 && drag_dir <= 17)
				{
					this.drag_btn_spdy[drag_id] = (20 + (drag_dir - 14) * 10) * 65535;
					this.drag_btn_addy[drag_id] = work_y;
				}
			}
		}
		list_start = this.drag_btn_idx[drag_id];
		if (pos_x == 0 && pos_y == 0)
		{
			// The selection is only resolved at rest, and it wraps once past all_num.
			list_idx = list_start + this.drag_btn_select_idx[drag_id];
			if (list_idx >= all_num)
			{
				list_idx -= all_num;
			}
		}
		// These three values are read by dram_button_draw_ctrl; add_idx counts the whole steps not
		// yet added to drag_btn_idx.
		this.drag_btn_add_idx[drag_id] = add_idx;
		this.drag_btn_add_posx[drag_id] = pos_x;
		this.drag_btn_add_posy[drag_id] = pos_y;
		return result;
	}
	/// <summary>
	/// Returns 1 and shifts x or y (by mode) while the list is dragged, flung or easing, with
	/// list_start including the pending add_idx. Otherwise it returns 0 with the base index and
	/// leaves x and y alone.
	/// </summary>
	private int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
	{
		int move_flg = 0;
		int add_x;
		int add_y;
		if (this.drag_set_flg[drag_id] == 0)
		{
			return 0;
		}
		add_x = (add_y = 0);
		if (this.drag_btn_stat[drag_id] == 1 || this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0 || this.drag_btn_hoseix[drag_id] != 0 || this.drag_btn_hoseiy[drag_id] != 0)
		{
			if (this.drag_btn_mode[drag_id] == 0)
			{
				add_x = this.drag_btn_add_posx[drag_id];
			}
			else
			{
				add_y = this.drag_btn_add_posy[drag_id];
			}
			move_flg = 1;
		}
		if (move_flg != 0 || this.drag_btn_stat[drag_id] == 1)
		{
			x += add_x;
			y += add_y;
			list_start = this.drag_btn_idx[drag_id] + this.drag_btn_add_idx[drag_id];
			return 1;
		}
		list_start = this.drag_btn_idx[drag_id];
		return 0;
	}
	/// <summary>
	/// key_idx is offset by 50 into the per-slot flick arrays. On release it returns 0 or 2 for a
	/// horizontal flick (x rising or falling) or 3 or 1 for a vertical one (y rising or falling),
	/// else -1.
	/// </summary>
	public int flick_chk(int key_idx, int x, int y, int wh, int ht, int st_x, int st_y, int st_wh, int st_ht)
	{
		int idx = key_idx - 50;
		int result = -1;
		this.flick_end_flg = 0;
		// Any joy bit in mask 201 cancels the flick being tracked for this slot.
		if ((this.gameLibWork.joy & 201L) != 0L)
		{
			this.flick_start_x[idx] = -1;
			this.flick_start_y[idx] = -1;
			this.flick_time[idx] = 0;
			return -1;
		}
		if (this.touch_pos_x[0] != -1)
		{
			int tx = this.touch_pos_x[0];
			int ty = this.touch_pos_y[0];
			// A touch strictly inside the start rectangle, in screen-offset coordinates, records
			// its start on the first frame and holds flick_time at 1.
			if (tx - this.screen_ofx > st_x && tx - this.screen_ofx < st_x + st_wh && ty - this.screen_ofy > st_y && ty - this.screen_ofy < st_y + st_ht)
			{
				if (this.flick_time[idx] == 0)
				{
					this.flick_start_x[idx] = tx;
					this.flick_start_y[idx] = ty;
				}
				this.flick_time[idx] = 1;
			}
			else if (this.flick_time[idx] < 10)
			{
				// Outside the rectangle the timer counts up to 10; at 10 the flick has gone stale
				// and release ignores it.
				this.flick_time[idx]++;
			}
		}
		else
		{
			if (this.flick_start_x[idx] >= 0 && this.flick_time[idx] < 10 && this.last_touch_pos_x[0] != -1)
			{
				int dx = this.flick_start_x[idx] - this.last_touch_pos_x[0];
				if (dx < 0)
				{
					dx *= -1;
				}
				int dy = this.flick_start_y[idx] - this.last_touch_pos_y[0];
				if (dy < 0)
				{
					dy *= -1;
				}
				// A flick needs more than 20 px on some axis; ties go to horizontal. Example:
				// start (100,50), release (60,58) gives dx 40 > dy 8, and x fell, so the result is
				// 2.
				if (dx > 20 || dy > 20)
				{
					if (dx >= dy)
					{
						result = 2;
						if (this.flick_start_x[idx] - this.last_touch_pos_x[0] < 0)
						{
							result = 0;
						}
					}
					else
					{
						result = 1;
						if (this.flick_start_y[idx] - this.last_touch_pos_y[0] < 0)
						{
							result = 3;
						}
					}
				}
				// flick_end_flg marks any qualifying release, even one too short to return a
				// direction.
				this.flick_end_flg = 1;
			}
			this.flick_start_x[idx] = -1;
			this.flick_start_y[idx] = -1;
			this.flick_time[idx] = 0;
		}
		return result;
	}
	private void key_buf_clear()
	{
		this.shared_data.analog_key_dir_flg = 0L;
		this.shared_data.analog_key_dir_flg_old = 0L;
		this.shared_data.analog_key_dir_idx_old = 0;
		gameSystem.sys_key_old_cnt = 0L;
		gameSystem.sys_key_old_cnt_w = 0L;
		// touch_ctrl_init is called to reset touch state along with the key buffers.
		this.touch_ctrl_init();
		gameSystem.sys_on_key_buff[0] = 0L;
		// Off buffers use -1 (all bits set) while on, last and up buffers use 0.
		gameSystem.sys_off_key_buff[0] = -1L;
		gameSystem.sys_on_key_buff[1] = 0L;
		gameSystem.sys_off_key_buff[1] = -1L;
		gameSystem.last_sys_key_buff[0] = 0L;
		gameSystem.last_sys_key_buff[1] = 0L;
		gameSystem.up_sys_key_buff[0] = 0L;
		gameSystem.up_sys_key_buff[1] = 0L;
		gameSystem.sys_key_buff_idx = 0L;
		// All 120 button slots lose their key bindings (columns 0 to 7 and 12), analog values,
		// move targets, procs and set index.
		for (int i = 0; i < 120; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				sys_button_key[i, j] = -1L;
			}
			gameSystem.sys_key_ana[i, 0] = 0;
			gameSystem.sys_key_ana[i, 1] = 0;
			for (int j = 0; j < 3; j++)
			{
				for (int k = 0; k < 2; k++)
				{
					gameSystem.sys_button_set_move[i, j, k] = -1;
				}
			}
			gameSystem.sys_key_proc[i] = 0;
			gameSystem.sys_key_draw_proc[i] = 0;
			gameSystem.sys_button_set_idx[i] = -1;
			sys_button_key[i, 12] = -1L;
		}
		for (int i = 0; i < 3; i++)
		{
			this.old_mv_x[i] = -1;
			this.old_mv_y[i] = -1;
			this.old_mv_x2[i] = -1;
			this.old_mv_y2[i] = -1;
		}
	}
	/// <summary>
	/// Enables or disables double tap detection and clears the timers and states of fingers 0 to 2.
	/// </summary>
	private void double_touch_init(bool mode)
	{
		this.double_touch_chk_flg = mode;
		for (int i = 0; i < 3; i++)
		{
			this.double_touch_chk_time[i] = 0f;
			this.double_touch_stat[i] = 0;
		}
	}
	/// <summary>
	/// tid 0 to 2 checks that finger; any other value reports whether any of the three fingers has
	/// a double tap this call.
	/// </summary>
	private bool double_touch_chk(int tid)
	{
		bool result = false;
		if (this.double_touch_chk_flg)
		{
			if (tid >= 0 && tid < 3)
			{
				if (this.double_touch_stat[tid] == 2)
				{
					result = true;
				}
			}
			else
			{
				for (int i = 0; i < 3; i++)
				{
					if (this.double_touch_stat[i] == 2)
					{
						result = true;
						break;
					}
				}
			}
		}
		return result;
	}
	private void double_touch_ctrl()
	{
		if (this.double_touch_chk_flg)
		{
			for (int i = 0; i < 3; i++)
			{
				// State 2 lasts one call only, so double_touch_chk must be read between two
				// double_touch_ctrl calls.
				if (this.double_touch_stat[i] == 2)
				{
					this.double_touch_stat[i] = 0;
				}
			}
			int touchCount = Input.touchCount;
			for (int i = 0; i < touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				int fingerId = touch.fingerId;
				// Only finger ids 0 to 2 are tracked; other touches are ignored.
				if (fingerId < 3)
				{
					if (this.double_touch_stat[fingerId] == 1)
					{
						// A second Began within 0.3 s of real time sets state 2. The timeout is
						// only checked while that finger is in the touch list.
						if (Time.realtimeSinceStartup - this.double_touch_chk_time[fingerId] < 0.3f)
						{
							if (touch.phase == TouchPhase.Began)
							{
								this.double_touch_stat[fingerId] = 2;
								this.double_touch_chk_time[fingerId] = 0f;
							}
						}
						else
						{
							this.double_touch_stat[fingerId] = 0;
							this.double_touch_chk_time[fingerId] = 0f;
						}
					}
					else if (touch.phase == TouchPhase.Began)
					{
						// State 1 marks a first tap and records when it began.
						this.double_touch_stat[fingerId] = 1;
						this.double_touch_chk_time[fingerId] = Time.realtimeSinceStartup;
					}
				}
			}
		}
	}
	/// <summary>
	/// Allocates the 10 by 10 cursor table; check_dim_csr_idx needs this before any lookup.
	/// </summary>
	private void dim_key_work_init()
	{
		for (int i = 0; i < 10; i++)
		{
			this.check_key_dim_tbl[i] = new int[10];
		}
	}
	/// <summary>
	/// Releases the rows; the table must be set up again before further cursor lookups.
	/// </summary>
	private void dim_key_work_free()
	{
		for (int i = 0; i < 10; i++)
		{
			this.check_key_dim_tbl[i] = null;
		}
	}
	private void dim_key_reset()
	{
		this.sys_key_flg = (this.sys_key_wait = 0);
		this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
		this.sys_menu_csr_add_x_old = (this.sys_menu_csr_add_y_old = 0);
	}
	private void check_dim_key_init()
	{
		this.check_key_dim_sx = (this.check_key_dim_sy = 0);
		// 9999 and -1 act as "none found yet" starting values for the minimum-distance search
		// fields.
		this.check_key_dim_min_x = 9999;
		this.check_key_dim_min_y = 9999;
		this.check_key_dim_min_idx = -1;
		this.sys_menu_csr_select = 0;
		this.sys_menu_csr_add_x = 0;
		this.sys_menu_csr_add_y = 0;
		this.sys_menu_csr_add_x_old = (this.sys_menu_csr_add_y_old = 0);
		this.check_dim_key_csr_init();
		this.dim_key_flg = 0;
		this.icade_btn_num = (this.icade_btn_num_trg = -1);
		this.icade_cur_snd_ok = 1;
		this.icade_cur_loop_typ = 0;
		this.menu_ok_wait = 0;
	}
	private void check_dim_key_csr_init()
	{
		this.check_dim_key_csr_x = (this.check_dim_key_csr_y = 0);
		this.check_dim_key_csr_num = -1;
		this.check_dim_key_csr_num_chg_wait = 0;
	}
	/// <summary>
	/// Stores a cursor target number and a wait count; check_dim_key_csr_init resets them to -1 and
	/// 0.
	/// </summary>
	private void check_dem_key_csr_pos_set(int num, int wait)
	{
		this.check_dim_key_csr_num = num;
		this.check_dim_key_csr_num_chg_wait = wait;
	}
	/// <summary>
	/// The cell at the cursor's x and y holds a button slot index (0 to 119). Its column 12 value,
	/// narrowed to int, is returned.
	/// </summary>
	private int check_dim_csr_idx()
	{
		int idx = this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
		return (int)sys_button_key[idx, 12];
	}
}
