/*
 * Interprets the byte-coded event script that is stored in app.scr_data and shared through the
 * app's flag array scr_flg and variable array scr_hensu. scr_action_chk_sub walks condition/action
 * blocks. It calls chk_flg, chk_hensu and chk_data to test conditions, applies the block's
 * actions, and either returns the first block that passes or records every block's outcome into
 * the mak* lists. chk_scr_msg, built on chk_scr_dat, finds numbered message labels. cmd_dat_get
 * parses parenthesised KEY=value lists, which msg_game_set turns into battle setup. msg_jmp_chk
 * then turns a chosen jump into a label search on the current map or a warp to another map.
 */
using UnityEngine;
using System;


public partial class gameSystem
{
    /// <summary>
    /// Returns the value that a variable comparison tests against. Usually this is
    /// scr_hensu[hensu_no], but a few variable numbers are computed live from other state instead,
    /// and any number not listed here falls through to the stored value.
    /// </summary>
    private int hensu_chk_data_get(gameSystem.GameLib app, int hensu_no, int num)
    {
        int i;
        int dat = app.scr_hensu[hensu_no];
        switch (hensu_no)
        {
            // Membership test: the result is num itself when any of scr_hensu[0x10d..0x112] equals
            // num, and -1 otherwise. For example, num 4 with 4 in slot 0x10f gives 4, so an
            // equality check against 4 passes.
            case 0x5b:
                {
                    dat = -1;
                    for (i = 0; i < 6; i++)
                    {
                        if (app.scr_hensu[0x10d + i] == num)
                        {
                            dat = num;
                            break;
                        }
                    }
                    break;
                }
            case 0x5c:
                {
                    // When the stored value differs from the player's facing, the live facing is
                    // used, masked to its low byte. When they are equal, the stored value is kept
                    // as it is.
                    if (dat != app.gchr_muki[app.plyIdx])
                        dat = app.gchr_muki[app.plyIdx] & 0xff;
                    break;
                }
            // Picks which of the four values scr_hensu[0x27..0x2a] is largest. The result is that
            // value's offset 0..3 when it reaches the threshold, and 99 otherwise.
            case 0x2b:
                {
                    int[] tbl = new int[] { 0, 1, 2, 3 };
                    int c = 85;
                    int i0;
                    int k;
                    int l;
                    int m;
                    int n;
                    // A bubble sort of the offsets by their values, largest first. It swaps only
                    // when the earlier value is strictly smaller, so on a tie the lower offset
                    // stays in front. For example, the values 40, 90, 90, 10 sort to offsets 1, 2,
                    // 0, 3.
                    for (n = tbl.Length, i = 0; i < (n - 1); ++i)
                    {
                        for (m = n - 1; m > i; --m)
                        {
                            i0 = app.scr_hensu[0x27 + tbl[m]];
                            k = app.scr_hensu[0x27 + tbl[m - 1]];
                            if (k < i0)
                            {
                                l = tbl[m];
                                tbl[m] = tbl[m - 1];
                                tbl[m - 1] = (short)l;
                            }
                        }
                    }
                    // The threshold is 85, raised to 100 while flag 0xbb is set. With a best value
                    // of 90, the result is that offset normally, but 99 while the flag is set.
                    if (app.scr_flg[0xbb] != 0)
                        c = 100;
                    if (app.scr_hensu[0x27 + tbl[0]] >= c)
                        dat = tbl[0];
                    else
                        dat = 99;
                    break;
                }
            case 0x22:
                {
                    // 1 when the weapons held have reached or passed the current carrying limit,
                    // and 0 otherwise.
                    dat = 0;
                    if (get_have_wep_num(app) >= get_now_wep_have_max(app))
                        dat = 1;
                    break;
                }
            case 0x20:
                {
                    // Always reads as 1, whatever is stored.
                    dat = 1;
                    break;
                }
        }
        return (dat);
    }

	/// <summary>
	/// Compares the value from hensu_chk_data_get with num. It returns 1 when the mode's relation
	/// holds and 0 otherwise, including for an unknown mode. The modes are 0xfb &gt;=, 0xfa &lt;=,
	/// 0xf9 &gt;, 0xf8 &lt;, 0xf7 == and 0xf6 !=.
	/// </summary>
	private int chk_hensu(gameSystem.GameLib app, int hensu_no, int num, int mode)
	{
		int n_data3 = this.hensu_chk_data_get(app, hensu_no, num);
		switch (mode)
		{
		case 0xfb:
		{
			if (n_data3 >= num)
			{
				return (1);
			}
			break;
		}
		case 0xfa:
		{
			if (n_data3 <= num)
			{
				return (1);
			}
			break;
		}
		case 0xf9:
		{
			if (n_data3 > num)
			{
				return (1);
			}
			break;
		}
		case 0xf8:
			{
				if (n_data3 < num)
				{
					return (1);
				}
				else
				{
					break;
				}
			}
		case 0xf7:
			{
				if (n_data3 == num)
				{
					return (1);
				}
				else
				{
					break;
				}
			}
		case 0xf6:
			{
				if (n_data3 != num)
				{
					return (1);
				}
				else
				{
					break;
				}
			}
		// Digit test. The lowest non-zero decimal digit of num picks a digit place, and the
		// value's digit at that same place is compared with it. Mode 230 passes when the two
		// digits are equal, and 229 passes when they differ.
		case 0xe5:
		case 0xe6:
		{
			int n_data2;
			int n_data = 0;
			// Scans the places 1, 10, ... 10000. For example, num 300 stops at place 100 with
			// digit 3, and a value of 1345 has 1345/100%10 = 3, so mode 230 passes. If num has no
			// non-zero digit in those places, the loop ends with place 100000 and digit 0.
			for (n_data2 = 1; n_data2 <= 10000; n_data2 *= 10)
			{
				n_data = num / n_data2 % 10;
				if (n_data != 0)
				{
					break;
				}
			}
			int n_data1 = n_data3 / n_data2 % 10;
			if (mode != 230)
			{
				if (n_data1 != n_data)
				{
					return 1;
				}
				else
				{
					break;
				}
			}
			else if (n_data1 == n_data)
			{
				return (1);
			}
			break;
		}
		}
		return 0;
	}

	/// <summary>
	/// Item condition: returns 1 when item_chk in mode 2 gives exactly param for chk_code, and 0
	/// otherwise.
	/// </summary>
	private int chk_data(gameSystem.GameLib app, int chk_code, int param, int cnt)
	{
		int n_result = 0;
		// item_chk reads the count from app.item_chk_cnt, so the count has to be stored before the
		// call.
		app.item_chk_cnt = cnt;
		if (this.item_chk(app, chk_code, 2) == param)
		{
			n_result = 1;
		}
		return (n_result);
	}

	/// <summary>
	/// Flag counterpart of chk_hensu: it compares scr_flg[flg_no] with num. The modes are 0xf5
	/// &gt;=, 0xf4 &lt;=, 0xf3 &gt;, 0xf2 &lt;, 0xf1 == and 0xf0 !=. It returns 1 on a match and 0
	/// otherwise.
	/// </summary>
	private int chk_flg(gameSystem.GameLib app, int flg_no, int num, int mode)
	{
		int n_flag = app.scr_flg[flg_no];
		switch (mode)
		{
		case 0xf5:
		{
			if (n_flag >= num)
			{
				return (1);
			}
			break;
		}
		case 0xf4:
		{
			if (n_flag <= num)
			{
				return (1);
			}
			break;
		}
		case 0xf3:
		{
			if (n_flag > num)
			{
				return (1);
			}
			break;
		}
		case 0xf2:
			{
				if (n_flag < num)
				{
					return (1);
				}
				else
				{
					break;
				}
			}
		case 0xf1:
			{
				if (n_flag == num)
				{
					return (1);
				}
				else
				{
					break;
				}
			}
		case 0xf0:
			{
				if (n_flag != num)
				{
					return (1);
				}
				else
				{
					break;
				}
			}
		}
		return 0;
	}

    private int scr_action_chk(gameSystem.GameLib app, int start_idx, int base_size, int makFlg)
    {
        // Runs the block walker in chk_mode 0, which is the only mode where actions (party list,
        // flag, variable, item and character writes) take effect.
        return scr_action_chk_sub(app, start_idx, base_size, makFlg, 0);
    }

	/// <summary>
	/// Walks blocks starting at start_idx. Each block starts with a header byte of 255, 254 or 228,
	/// followed by base_size bytes, and then commands; bytes of 228 and above end a command's
	/// argument list. makFlg 1 scans every block and records each block's header index (0 if it
	/// failed) into the mak* lists. Other modes return the header index of the first block whose
	/// conditions all pass, or -1 once the 254 end is reached. makFlg 2 resumes from scr_hensu[2]
	/// and saves where to continue.
	/// </summary>
	private int scr_action_chk_sub(gameSystem.GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
	{
		int idx;
		int num;
		int num15 = 0;
		int num1 = 0;
		int num13 = 0;
        bool lockFlg = false;

        // Indexes are kept to 16 bits, so a negative start wraps into the 0..0xffff range.
        start_idx &= 0xffff;
        // The recorded counts and the party-list flag restart on every call, so the lists describe
        // only this walk.
        app.set_par_flg = 0;
        app.makFlgCnt = 0;
        app.makWorpCnt = 0;
        app.makObjCnt = 0;
        app.makMstCnt = 0;
        app.makMedalCnt = 0;
		// Resume mode takes its start from scr_hensu[2]. num15 marks that the actor in
		// scr_hensu[11] is neither the player nor 200, which later fails any block that does not
		// test characters.
		if (makFlg == 2)
		{
			start_idx = app.scr_hensu[2] & 0xffff;
			app.scr_hensu[3] = 0;
			if ((app.scr_hensu[11] != app.plyIdx) && (app.scr_hensu[11] != 200))
			{
				num15 = 1;
			}
		}
        idx = start_idx;
        num = get_byte_code(app, start_idx);
        // A resume position that already points at the 254 end clears the saved position and
        // reports that no block matched.
        if ((makFlg == 2) && (num == 254))
        {
            app.scr_hensu[2] = 0;
            return -1;
        }
        // num10 holds the block's condition result, starting true. num11 set to 1 suppresses the
        // block's write actions while scr_flg[2] is set and the byte after the header is 13.
        int num10 = 1; int num11 = 0;
        if (get_byte_code(app, start_idx + 1) == 13 && app.scr_flg[2] != 0)
        {
            num11 = 1;
        }
        // Skips the header and its fixed-size data to reach the first command.
        start_idx += base_size;
        while (true)
        {
            int num17 = get_byte_code(app, start_idx);
            // Reaching the next header closes the current block, whose result is now final.
            if (num17 == 255 || num17 == 254 || num17 == 228)
            {
                // With a non-player actor, a block fails unless a 237/238 character test or a 232
                // mode-0 reset inside it set num1.
                if (num10 == 1 && num15 == 1 && num1 == 0)
                {
                    num10 = 0;
                }
                num1 = 0;
                // Keeps walking when recording (makFlg 1), or when this block failed and more
                // blocks follow. Otherwise it stops and returns.
                if (makFlg == 1 || num10 == 0 && num17 != 254)
                {
                    if (makFlg == 1)
                    {
                        // For a 228 header, the high nibble of the byte at header+3 picks the
                        // list: 13 goes to the warp list, 1 to the monster list, and anything else
                        // to the object list.
                        if (num == 228)
                        {
                            int num7 = (int)get_byte_code(app, idx + 3);
                            num7 >>= 4;
                            if (num13 == 0 || num7 == 13)
                            {
                                switch (num7)
                                {
                                    case 13:
                                        app.makWorpIdx[app.makWorpCnt] = num10 == 1 ? idx : 0;
                                        app.makWorpCnt++;
                                        break;
                                    case 1:
                                        app.makMstIdx[app.makMstCnt] = num10 == 1 ? idx : 0;
                                        app.makMstCnt++;
                                        break;
                                    default:
                                        app.makObjIdx[app.makObjCnt] = num10 == 1 ? idx : 0;
                                        app.makObjCnt++;
                                        break;
                                }
                            }
                        }
                        else if (app.makFlgCnt < 180)
                        {
                            // Other headers go into the flag list, capped at 180 entries. Further
                            // blocks are walked but no longer recorded.
                            app.makFlgIdx[app.makFlgCnt++] = num10 == 1 ? idx : 0;
                        }
                        // When recording, the 254 byte ends the script.
                        if (num17 == 254)
                        {
                            return 0;
                        }
                    }
                    // The terminator just read becomes the next block's header, so the block state
                    // resets and the walk moves past the new header's base_size bytes.
                    num10 = 1;
                    num11 = 0;
                    if (get_byte_code(app, start_idx + 1) == 13 && app.scr_flg[2] != 0)
                    {
                        num11 = 1;
                    }
                    idx = start_idx;
                    start_idx += base_size;
                    num = num17;
                    num13 = 0;
                }
                else
                {
                    // Saves the header position of the block after this one, so the next resume
                    // call continues from there.
                    if (makFlg == 2)
                    {
                        app.scr_hensu[2] = (short)start_idx;
                    }
                    // A passing block returns its own header index. Reaching 254 after a failed
                    // block returns -1.
                    if (num10 != 0)
                    {
                        num17 = idx;
                        return num17;
                    }
                    num17 = -1;
                    return num17;
                }
            }
            else
            {
                // num3 becomes the length of the command, including its code byte, and is used to
                // step to the next command.
                int num9 = 0;
                int num3 = 0;
                switch (num17)
                {
                    // Flag list: 253 needs every listed flag to be set and 252 needs every one to
                    // be 0. The numbers follow until a byte of 228 or above.
                    case 252:
                    case 253:
                        {
                            int num14 = -1;
                            num9 = (num17 == 253) ? 1 : 0;
                            num3 = 1;
                            do
                            {
                                // Each pass checks the flag number read on the previous pass, so
                                // the last number is checked just before the loop sees the end
                                // byte.
                                if (num14 != -1)
                                {
                                    if (num9 != 0)
                                    {
                                        // For flags 6..9 the expected value is the flag byte with
                                        // bit scr_flg[10] forced on, so the test passes only when
                                        // that bit is already set. Other flags must equal 1.
                                        if ((num14 >= 6) && (num14 <= 9))
                                        {
                                            num9 = app.scr_flg[num14] | (1 << app.scr_flg[10]);
                                        }
                                        else
                                        {
                                            num9 = 1;
                                        }
                                    }
                                    // Flags 54, 65 and 58 are read through world_flg_ride_map_get
                                    // with 1, 3 and 2 instead of from scr_flg.
                                    if (num14 == 54)
                                    {
                                        if (world_flg_ride_map_get(app, 1) != num9)
                                        {
                                            num10 = 0;
                                        }
                                    }
                                    else if (num14 == 65)
                                    {
                                        if (world_flg_ride_map_get(app, 3) != num9)
                                        {
                                            num10 = 0;
                                        }
                                    }
                                    else if (num14 == 58)
                                    {
                                        if (world_flg_ride_map_get(app, 2) != num9)
                                        {
                                            num10 = 0;
                                        }
                                    }
                                    else if (app.scr_flg[num14] != num9)
                                    {
                                        num10 = 0;
                                    }
                                }
                                num17 = get_byte_code(app, start_idx + num3);
                                if (num17 < 228)
                                {
                                    num14 = get_byte_code(app, start_idx + num3);
                                    num3++;
                                }
                            }
                            while (num17 < 228);
                            break;
                        }
                    // Flag compare with 3 bytes: code, flag number and value, where the code
                    // itself is the chk_flg mode, for example 241 for ==.
                    case 240:
                    case 241:
                    case 242:
                    case 243:
                    case 244:
                    case 245:
                        {
                            int num8 = num17;
                            int num6 = get_byte_code(app, start_idx + 1);
                            int num5 = get_byte_code(app, start_idx + 2);
                            if (chk_flg(app, num6, num5, num8) == 0)
                            {
                                num10 = 0;
                            }
                             num3 = 3;
                            break;
                        }
                    // Variable compare with 3 bytes: code, variable number and value, where the
                    // code is the chk_hensu mode.
                    case 229:
                    case 230:
                    case 246:
                    case 247:
                    case 248:
                    case 249:
                    case 250:
                    case 251:
                        {
                            bool flag3 = true;
                            int num23 = num17;
                            int hensu_no = get_byte_code(app, start_idx + 1);
                            int num4 = get_byte_code(app, start_idx + 2);
                            // An equality test on variable 0x133 first refreshes it. It becomes
                            // chk_event(4, scr_hensu[0x12b]) while flag 230+value is clear, and
                            // 0x270f once that flag is set.
                            if ((hensu_no == 0x133) && (num23 == 247))
                            {
                                if (app.scr_flg[230 + num4] == 0)
                                {
                                    app.scr_hensu[0x133] = (short)chk_event(app, 4, app.scr_hensu[0x12b]);
                                }
                                else
                                {
                                    app.scr_hensu[0x133] = 0x270f;
                                }
                            }
                            if (flag3 && (this.chk_hensu(app, hensu_no, num4, num23) == 0))
                            {
                                num10 = 0;
                            }
                            num3 = 3;
                            break;
                        }
                    // Item test: group, offset within the group's item_base_tbl range, and
                    // expected result. An optional count follows and defaults to 1.
                    case 239:
                        {
                            int num26 = 1;
                            int num24 = get_byte_code(app, start_idx + 1);
                            int num22 = get_byte_code(app, start_idx + 2);
                            int num21 = get_byte_code(app, start_idx + 3);
                            num3 = 4;
                            int num20 = get_byte_code(app, start_idx + 4);
                            // A following byte below 228 is a count rather than the next command,
                            // so it is read and the command grows by one byte.
                            if (num20 < 228)
                            {
                                num26 = num20;
                                num3++;
                            }
                            if (this.chk_data(app, this.item_base_tbl[num24] + num22, num21, num26) == 0)
                            {
                                num10 = 0;
                            }
                            break;
                        }
                    case 238:
                        {
                            // 238 tests the same as 237 but also marks the block as a character
                            // test, which lets it pass the non-player actor rule.
                            num1 = 1;
                            goto case 237;
                        }
                    case 237:
                        {
                            // 237 compares the character number in scr_hensu[10] with the listed
                            // numbers, and 238 compares scr_hensu[11].
                            int num28 = num17 - 0xed;
                            num3 = 1;
                            bool flag5 = false;
                            app.chkChrHit = -1;
                            while (true)
                            {
                                int num25 = get_byte_code(app, start_idx + num3);
                                if (num25 < 228)
                                {
                                    // chkChrHit keeps the 0-based list position of the last match.
                                    // For example, a list 5, 7, 5 with character 5 leaves it at 2.
                                    if (app.scr_hensu[10 + num28] == (short)num25)
                                    {
                                        flag5 = true;
                                        app.chkChrHit = num3 - 1;
                                    }
                                }
                                else
                                {
                                    // A match only keeps an already-true block true, and no match
                                    // fails it.
                                    if (num10 != 0)
                                    {
                                        num10 = flag5 ? 1 : 0;
                                    }
                                    break;
                                }
                                num3++;
                            }
                            break;
                        }
                    // Position test against scr_hensu[294] and [295], with tile values multiplied
                    // by 60. The low nibble 1 of the sub-byte adds a width and height and tests an
                    // inclusive area; otherwise the position must match exactly.
                    case 231:
                        {
                            num17 = get_byte_code(app, start_idx + 1);
                            lockFlg = false;
                            num3 = 4;
                            int num12 = get_byte_code(app, start_idx + 2) * 60;
                            int num4 = get_byte_code(app, start_idx + 3) * 60;
                            // For example, the bytes 1, 2, 3, 1, 1 give x 120..180 and y 180..240,
                            // so position (150, 240) passes. The command is 6 bytes long, against
                            // 4 bytes for an exact test.
                            if ((num17 & 15) == 1)
                            {
                                num3 = 6;
                                int num16 = get_byte_code(app, start_idx + 4) * 60;
                                int num6 = get_byte_code(app, start_idx + 5) * 60;
                                if ((app.scr_hensu[294] >= num12) && (app.scr_hensu[294] <= (num12 + num16)) && (app.scr_hensu[295] >= num4) && (app.scr_hensu[295] <= (num4 + num6)))
                                {
                                    lockFlg = true;
                                }
                            }
                            else if ((app.scr_hensu[294] == num12) && (app.scr_hensu[295] == num4))
                            {
                                lockFlg = true;
                            }
                            if (!lockFlg)
                            {
                                num10 = 0;
                            }
                            break;
                        }
                    case 236:
                        {
                            // Sets set_par_flg on any still-true block, whatever the chk_mode. The
                            // list itself is filled only in chk_mode 0.
                            if (num10 != 0)
                            {
                                app.makParCnt = 0;
                                app.set_par_flg = 1;
                            }
                            num3 = 1;
                            while (true)
                            {
                                num17 = get_byte_code(app, start_idx + num3);
                                if (num17 < 228)
                                {
                                    // Values are collected into makParDat in order, which gives
                                    // the party member list for this block.
                                    if ((chk_mode == 0) && (num10 != 0))
                                    {
                                        app.makParDat[app.makParCnt++] = (sbyte)num17;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                                num3++;
                            }
                            break;
                        }
                    // Flag write, applied only while the block is still true, in chk_mode 0 and
                    // not suppressed by num11. Writes take effect at once, so a condition later in
                    // the same block can still fail it after the write.
                    case 235:
                        {
                            if (((chk_mode == 0) && (num10 != 0)) && (num11 == 0))
                            {
                                num17 = get_byte_code(app, start_idx + 1);
                                int num5 = get_byte_code(app, start_idx + 2);
                                // Flags 6..9 are bit sets: a non-zero value sets bit scr_flg[10],
                                // and zero clears it, leaving the other bits alone.
                                if ((num17 >= 6) && (num17 <= 9))
                                {
                                    if (num5 != 0)
                                    {
                                        num5 = app.scr_flg[num17] | (int)(1 << app.scr_flg[10]);
                                    }
                                    else
                                    {
                                        num5 = app.scr_flg[num17] & ~(1 << app.scr_flg[10]);
                                    }
                                }
                                app.scr_flg[num17] = (sbyte)num5;
                                // chrMakChk marks that a write changed state that depends on
                                // characters.
                                app.chrMakChk = true;
                            }
                            num3 = 3;
                            break;
                        }
                    // Variable write with the same gating as the flag write: variable number, then
                    // value.
                    case 234:
                        {
                            if (((chk_mode == 0) && (num10 != 0)) && (num11 == 0))
                            {
                                num17 = get_byte_code(app, start_idx + 1);
                                int num5 = get_byte_code(app, start_idx + 2);
                                app.scr_hensu[num17] = (short)num5;
                                app.chrMakChk = true;
                            }
                            num3 = 3;
                            break;
                        }
                    // Item action that passes code and value straight to item_chk, with the same
                    // gating.
                    case 233:
                        {
                            if (((chk_mode == 0) && (num10 != 0)) && (num11 == 0))
                            {
                                num17 = get_byte_code(app, start_idx + 1);
                                int num5 = get_byte_code(app, start_idx + 2);
                                this.item_chk(app, num17, num5);
                            }
                            num3 = 3;
                            break;
                        }
                    case 232:
                        {
                            // The first byte is a mode, applied to every character number that
                            // follows. Mode 0 clears bit 0x10, resets the character and re-indexes
                            // it at its position.
                            int num18 = get_byte_code(app, start_idx + 1);
                            num3 = 2;
                            while (true)
                            {
                                num17 = get_byte_code(app, start_idx + num3);
                                if (num17 < 228)
                                {
                                    if (((chk_mode == 0) && (num10 != 0)) && (num11 == 0))
                                    {
                                        if (num18 == 0)
                                        {
                                            app.gchr_flg[num17] = (short)((short)app.gchr_flg[num17] & ~0x10);
                                            this.gchr_Reset(app, num17);
                                            this.chr_idx_search(app, num17, app.gchr_x[num17], app.gchr_y[num17], 1);
                                            app.map_rewrite_flg = 1;
                                            // This also counts as a character operation for the
                                            // non-player actor rule.
                                            num1 = 1;
                                        }
                                        else if (num18 == 1)
                                        {
                                            // Mode 1 sets bits 0xc2 and mode 2 clears bits 0xc3.
                                            app.gchr_flg[num17] = (short)((short)app.gchr_flg[num17] | 0xc2);
                                        }
                                        else if (num18 == 2)
                                        {
                                            app.gchr_flg[num17] = (short)((short)app.gchr_flg[num17] & ~0xc3);
                                        }
                                    }
                                    num3++;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            break;
                        }
                }
                // Moves to the next command. Every case above sets num3, including the list
                // commands, whose loops stop on the end byte.
                start_idx += num3;
            }
        }
	}


	/// <summary>
	/// Scans forward byte by byte for the first code equal to the low byte of chk_dat. It returns
	/// that index, or -1 at a 0xff byte followed by 0xfc, which is checked first so the end mark
	/// wins.
	/// </summary>
	private int chk_scr_dat(gameSystem.GameLib app, int start_idx, int chk_dat)
	{
		int dat;
		int offset = chk_dat & 0xff;
		while (true)
		{
			dat = get_scr_code(app, start_idx, 0);
			if (((dat == 0xff) && ((app.scr_data[start_idx + 1] & 0xff) == 0xfc)))
			{
				return -1;
			}
			if (dat == offset)
			{
				return start_idx;
			}
			start_idx++;
		}
	}

	/// <summary>
	/// Finds the label numbered chknum, a 92 byte followed by decimal digits and a 0 byte, and
	/// returns the index just after that 0. It also stores the label number in scr_now_chk_msg.
	/// Label 0x270f matches any chknum, and the search stops at the first match, so a wildcard
	/// label reached first is taken.
	/// </summary>
	private int chk_scr_msg(gameSystem.GameLib app, int start, int chknum)
	{
		int dat1;
		int num2;
		int result = -1;
		System.Text.StringBuilder n_data = new System.Text.StringBuilder(String.Empty);
		app.scr_now_chk_msg = -1;
		// A negative start is wrapped into 16 bits rather than failing.
		if (start < 0)
		{
			start &= 0xffff;
		}
		do
		{
			start = chk_scr_dat(app, start, 92);
			if (start >= 0)
			{
				num2 = 1;
				int num1 = 0;
				n_data.Length = 0;
				// Collects digits (48..57) after the marker; num2 ends at the first non-digit.
				do
				{
					dat1 = get_scr_code(app, start + num2, 0);
					if ((dat1 < 48) || (dat1 > 57))
					{
						num1 = 1;
					} else {
						n_data.Append((char)dat1);
						num2++;
					}
				}
				while (num1 == 0);
				// Only a digit run ended by 0 is a label. Other runs are skipped and the search
				// continues one byte later.
				if (dat1 == 0)
				{
					// A digit run that int.Parse rejects is read as label 0.
					try
					{
						dat1 = int.Parse(n_data.ToString());
					}
					catch (Exception)
					{
						dat1 = 0;
					}
					n_data.Length = 0;
					if ((dat1 == chknum) || (dat1 == 0x270f))
					{
						// For example, the bytes 92 '1' '2' 0 at index s give label 12, num2 = 3,
						// and a return of s+4.
						result = (start + num2) + 1;
						app.scr_now_chk_msg = dat1;
					}
				}
				// Continues past this marker so the next search cannot find it again.
				start++;
            }
		}
        while ((result == -1 && start >= 0));
		return result;
	}

	/// <summary>
	/// Reads one KEY=value pair, with the key in app.get_cmd and the value in app.get_dat. It sets
	/// app.str_num_idx to where the next call should start. It returns 0 when another pair follows,
	/// after ',' or a new '(', and 1 when the group ended with ')' and the 92 byte was reached.
	/// </summary>
	private int cmd_dat_get(gameSystem.GameLib app, sbyte[] str, int idx, int mode = 0)
	{
		int idxMem;
		int flg = 0;
		int num = 1;
		int dat6;
		String cmd1 = string.Empty;
		app.str_num_idx = idxMem = idx;
		app.str_end_cod = '\0';
		do
		{
			dat6 = str[idx];
			switch (flg)
			{
			case 0:
			{
				// State 0 waits for '(' or ','. The key then starts on the byte after it.
				if ((dat6 == 40) || (dat6 == 44))
				{
					idxMem = idx;
					flg = 1;
				}
				idxMem++;
				break;
			}
			case 1:
			{
				// State 1 ends the key at '='. The value starts after it.
				if (dat6 == 61)
				{
					app.get_cmd = sjis_to_unicode(str, idxMem, idx - idxMem);
					idxMem = idx + 1;
					flg = 2;
				}
				else if (mode == 1)
				{
					// In mode 1 a bare value with no '=' is allowed: the key is set to empty and
					// the text since the opening delimiter is parsed as the value.
					if ((dat6 == 44) || (dat6 == 41))
					{
						app.get_cmd = String.Empty;
						goto case 2;
					}
				}
				break;
			}
			case 2:
			{
				if ((dat6 == 44) || (dat6 == 41))
				{
					// The value text includes its closing delimiter, which str_num_get takes as
					// the end.
					cmd1 = sjis_to_unicode(str, idxMem, idx - idxMem + 1);
					app.get_dat = str_num_get(app, cmd1, 0, ",)");
					// After ',' the next call starts on that comma, which state 0 matches at once.
					if (dat6 == 44)
					{
						app.str_num_idx = idx;
						num = 0;
						flg = 4;
					}
					else {
						flg = 3;
					}
				}
				break;
			}
			case 3:
			{
				// After ')' the scan continues, either to the 92 end mark (return 1) or to another
				// '(' group (return 0).
				if (dat6 == 92)
				{
					app.str_num_idx = idx;
					flg = 4;
				}
				else if (dat6 == 40)
				{
					app.str_num_idx = idx;
					flg = 4;
					num = 0;
				}
				break;
			}
			}
			idx++;
		}
        while (flg < 4);
		return num;
	}

	/// <summary>
	/// Applies a battle setup message. It reads pairs until cmd_dat_get returns 1, stores each
	/// known key into battle state, and then positions scr_msg_idx after the message.
	/// </summary>
	private void msg_game_set(gameSystem.GameLib app)
	{
		int n_data2;
		int num = -1;
		int num1 = 0;
		this.btl_wait_jyoken_reset(app);
        this.initMessageGameWait(app);
		// Steps past the byte at scr_msg_idx so parsing starts just after it.
		app.scr_msg_idx++;
		app.scr_hensu[276] = 2;
		int n_data = 0;
		while (n_data == 0)
		{
			// num1 switches to mode 1, which allows bare values, once a key is handed to
			// setParaMessageGameWait.
			n_data = this.cmd_dat_get(app, app.scr_data, app.scr_msg_idx, num1);
			if (app.get_cmd == "G")
			{
				app.scr_hensu[277] = (short)app.get_dat;
				num = app.get_dat;
			}
            else if (app.get_cmd == "P")
            {
                app.scr_hensu[317] = (short)app.get_dat;
            }
			else if (app.get_cmd == "F")
			{
                app.scr_btl_field = (short)app.get_dat;
            } else if (app.get_cmd == "W")
            {
                // W opens a new wait condition slot. D, C and L then fill the current slot, so
                // they must come after its W.
                app.scr_btl_wait_idx++;
                app.scr_btl_wait[app.scr_btl_wait_idx] = (short)app.get_dat;
            } else if (app.get_cmd == "D")
            {
                app.scr_btl_wait_dat[app.scr_btl_wait_idx] = app.get_dat;
            } else if (app.get_cmd == "C")
            {
                app.scr_btl_wait_chr[app.scr_btl_wait_idx] = (short)btl_chr_idx_get(app, app.get_dat);
            } else if (app.get_cmd == "L")
            {
                app.scr_btl_wait_label[app.scr_btl_wait_idx] = app.get_dat;
            } else {
				// I, KS and EX are accepted but have no effect here.
				if ((app.get_cmd != "I") && (app.get_cmd != "KS") && (app.get_cmd != "EX"))
				{
                    if ((app.get_cmd == "K") || (app.get_cmd == "TOP") || (app.get_cmd == "NXT")) {
                        // Only character values 210..223 are placed. NXT goes to queue slot 1
                        // instead of 0, and battle phase 5 shifts either slot up by one.
                        if ((app.get_dat >= 210) && (app.get_dat <= 223)) {
                            n_data2 = btl_chr_idx_get(app, app.get_dat);
                            int n_pos = 0;
                            if (app.get_cmd == "NXT") {
                                n_pos = 1;
                            }
                            if (app.btl_pha == 5) {
                                n_pos++;
                            }
                            app.btl_que_chr_pos_ini[n_pos] = n_data2;
                            this.btl_que_chr_pos_set(app, n_data2, n_pos);
                        }
                    } else if (app.get_cmd == "COM") {
                        // COM codes: 2 and 4 lock the strategy (4 also turns on btl_tut_flg); 3
                        // and 9 unlock it (9 turns the tutorial flag off). 5 and 6 are stored as
                        // btl_last_flg, and 7 sets que_irekae_lock.
                        switch (app.get_dat) {
                            case 4:
                                app.btl_tut_flg = 1;
                                goto case 2;
                            case 2:
                                app.scr_btl_sakusen_lock = 1;
                                break;
                            case 9:
                                app.btl_tut_flg = 0;
                                goto case 3;
                            case 3:
                                app.scr_btl_sakusen_lock = 0;
                                break;
                            case 5:
                            case 6:
                                app.btl_last_flg = (short)app.get_dat;
                                break;
                            case 7:
                                app.que_irekae_lock = 1;
                                break;
                        }
                    } else if (app.get_cmd == "US") {
                        app.btl_skl_use_select = (short)app.get_dat;
					} else if (app.get_cmd == "ND") {
						n_data2 = btl_chr_idx_get( app, app.get_dat);
						// ND, OD and SC set one bit per character. The index is masked to 0..31 so
						// the shift stays within an int.
						app.btl_chr_no_death |= (1 << (n_data2 & 0x1f));
					} else if (app.get_cmd == "OD") {
						n_data2 = btl_chr_idx_get(app, app.get_dat);
						app.btl_chr_one_death |= (1 << (n_data2 & 0x1f));
					} else if (app.get_cmd == "EC") {
						n_data2 = btl_chr_idx_get(app, app.get_dat);
						app.btl_end_chr = n_data2;
					} else if (app.get_cmd == "TGT") {
						n_data2 = btl_chr_idx_get(app, app.get_dat);
						app.btl_eve_target = (short)n_data2;
					} else if (app.get_cmd == "SC") {
						n_data2 = this.btl_chr_idx_get(app, app.get_dat);
						app.btl_menu_sel_chr |= (1 << (n_data2 & 0x1f));
					} else if (app.get_cmd == "TK0US")
                    {
                        app.toki_btl_skl_use_select[0] = (short) app.get_dat;
                    } else if (app.get_cmd == "TK1US")
                    {
                        app.toki_btl_skl_use_select[1] = (short) app.get_dat;
                    } else if (num == 12)
                    {
                        // Unknown keys are passed on as wait parameters, but only when an earlier
                        // G key in this message was 12.
                        setParaMessageGameWait(app, app.get_cmd, app.get_dat);
                        num1 = 1;
                    }
                }
            }
            // Continues from the delimiter that cmd_dat_get stopped on.
            app.scr_msg_idx = app.str_num_idx;
		}
		// Looks at the byte after the end mark. Byte 75 skips two bytes and carries on. Byte 69
		// saves the position in scr_msg_idx_mem and sets scr_msg_idx to -1, which msg_jmp_chk
		// restores.
		int num2 = app.scr_data[app.scr_msg_idx + 1] & 0xff;
		if (num2 == 75)
		{
			app.scr_msg_idx += 2;
        }
		else if (num2 == 69)
		{
			app.scr_msg_idx_mem = app.scr_msg_idx;
			app.scr_msg_idx = -1;
		}
		if (app.scr_hensu[0x115] != 5)
		{
			// The name window code is set to 0x3e7 unless scr_hensu[0x115] is 5.
			app.name_win_cod = 0x3e7;
		}
		this.bup_set(app, 0, 3);
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	/// <summary>
	/// Turns a pending jump into movement. A selected choice in msg_if_jyoken is first copied into
	/// the msg_jmp_* fields. A jump on the current map then finds its label, or uses a direct
	/// index, and may move the player. A jump to another map sets up a warp instead.
	/// </summary>
	private void msg_jmp_chk(gameSystem.GameLib app)
	{
		int num2;
		if (app.msg_if_jyoken != -1)
		{
			// Only choices 0 and 1 that have a jump entry (index below msg_if_jmp_cnt) and a
			// positive label are taken. A stored address selects flag 3, a direct index, and
			// otherwise flag 1 searches for the label.
			if ((app.msg_if_jyoken >= 0) && (app.msg_if_jyoken <= 1) && ((app.msg_if_jyoken < app.msg_if_jmp_cnt) && (app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0)))
			{
				if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0)
				{
					app.msg_jmp_flg = 3;
				}
				else
				{
					app.msg_jmp_flg = 1;
				}
				app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
				app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
				app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
				app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
				app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
			}
			// The choice is used up, and the selection input state is cleared whether or not a
			// jump was taken.
			app.msg_if_jyoken = -1;
			// app1..app4 all refer to the same object, so the chained assignment zeroes four
			// fields of app.
			gameSystem.GameLib app1 = app;
			gameSystem.GameLib app2 = app;
			gameSystem.GameLib app3 = app;
			gameSystem.GameLib app4 = app;
			int num1 = 0;
            short red = (short)num1;
			app4.uin_cnt_max = (short)num1;
			app1.uin_sindo = app2.sel_idx = app3.uin_cnt = red;
        }
		if (app.msg_jmp_flg != 0)
		{
			if (app.msg_jmp_flg != 3)
			{
				// Labels 10000..10169 are event labels. For example, 10005 closes the current
				// event with flg_eve_sys_set and makes 5 the new map event.
				num2 = app.msg_jmp_lavel - 10000;
				if ((num2 >= 0) && (num2 < 170))
				{
					this.flg_eve_sys_set(app, app.scr_hensu[275]);
					app.map_msg_eve = app.scr_hensu[275] = (short)num2;
				}
				app.scr_hensu[293] = (short)app.msg_jmp_lavel;
			}
			// The target map equals the current one in scr_hensu[299], so the jump stays within
			// the current map's script.
			if (app.msg_jmp_map == app.scr_hensu[299])
			{
				// Restores the position that msg_game_set cleared to -1 with byte 69, so the
				// search does not start from -1.
				if (app.scr_msg_idx == -1)
				{
					app.scr_msg_idx = app.scr_msg_idx_mem;
				}
				// Flag 3 uses the label value as the script index. Flag 2 searches from
				// scr_hensu[306], and any other flag searches forward from the current position.
				if (app.msg_jmp_flg == 3)
				{
					app.scr_msg_idx = app.msg_jmp_lavel;
				}
				else if (app.msg_jmp_flg == 2)
				{
					app.scr_msg_idx = (int)this.chk_scr_msg(app, app.scr_hensu[306], app.msg_jmp_lavel);
				}
				else
				{
					app.scr_msg_idx = this.chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
				}
				if (app.msg_jmp_x >= 0)
				{
					// Tile coordinates are multiplied by 60 to give positions. If emy_pos_area_set
					// returns non-zero for the new position, the enemies are re-initialised and
					// spawned again.
					this.chara_worp(app, (short)(app.msg_jmp_x * 60), (short)(app.msg_jmp_y * 60), (sbyte)app.msg_jmp_muki);
					if (this.emy_pos_area_set(app, app.msg_jmp_x * 60, app.msg_jmp_y * 60) != 0)
					{
						this.emy_data_init(app, 1);
						this.emy_all_pop(app);
					}
					// x is set back to -1 so that a later jump without coordinates leaves the
					// player where they are.
					app.msg_jmp_x = -1;
				}
				app.scr_hensu[293] = 9999;
			}
			else
			{
				// Sets up a warp for the map change, with the same ×60 coordinates. In this case
				// scr_hensu[293] keeps the label rather than being set to 9999.
				app.scr_hensu[6] = 6;
				app.worpPosX = app.msg_jmp_x * 60;
				app.worpPosY = app.msg_jmp_y * 60;
				app.worpMuki = (sbyte)app.msg_jmp_muki;
				app.worpMap = app.msg_jmp_map;
				app.worpFlg = 2;
				app.mes_worp_flg = 1;
			}
			// The jump is consumed and the input state is zeroed again through the same aliases.
			app.msg_jmp_flg = 0;
			gameSystem.GameLib app5 = app;
			gameSystem.GameLib app6 = app;
			gameSystem.GameLib app7 = app;
			gameSystem.GameLib app8 = app;
			int num3 = 0;
            short red1 = (short)num3;
			app8.uin_cnt_max = (short)num3;
			app5.uin_sindo = app6.sel_idx = app7.uin_cnt = red1;
		}
	}
}
