#!/usr/bin/env python3
"""Writes the first map's data files into src/Data (formats: shared/reference/data.md sections 3-4):
area 20 place 0, a 10x8 room of floor (chip 0) walled by chip 1 with one damage floor cell (chip 2),
its own scroll rectangle, and a script that makes the player, a treasure chest, a character to talk
to and a step-on event, and starts a battle after STEPS steps; the map around the room (W x H, past
the screen) reached by a door of in-map warps, with raised cells, a stair, an ice cell and a warp
to the second map (area 20 place 1, a room with a warp back; its files and script scr_20_1). Run
from the project root: python3 tools/map_data.py"""
import os, struct

W, H = 30, 20		# placeholder: larger than the 960x640 screen (16 x 10.7 cells), so the view scrolls
ROOM = (10, 8)		# the first room, at the top left: its own scroll rectangle keeps it centred on the screen
START = (4, 3)		# player's cell
DOWN = 3
STEPS = 10		# steps walked before the encounter
DMG = (4, 5)		# a damage floor cell (chip 2, map_dmg_ptn_tbl)
EXIT = (8, 1)		# an exit marker character (type 12, shown on the minimap)
ENC_GROUP = 0		# its monster group (monster_group_tbl row)
ENEMY = (4, 1)		# the one cell of the visible enemy (encounter layer group 0)
TALKER = (6, 4)		# a character to talk to (image 1), off the walks of the examples
CHEST = (1, 3)		# a treasure chest (image 62), off the walks of the examples
STEP = (3, 4)		# a step-on event (an unseen type 2 character), off the walks of the examples
STEP_EVE = 1		# its map event number (table kind 4; done flag scr_flg[230 + STEP_EVE])
SHOP = (7, 5)		# a shopkeeper (image 1, buy and sell), off the walks of the examples
EXCHANGE = (8, 4)	# an exchange counter (image 1), off the walks of the examples
# Placeholder cells of the added part (outside the room), and the second map (area 20 place 1).
DOOR = ((8, 3), (10, 3))	# the cells each side of the gap (9, 3) in the room's right wall: in-map warps (kind 4) to each other, a cell apart so that neither's rectangle, grown by 15 pixels in gctrl_worp_hit_chk, reaches the other's cell
STAIR = (12, 4)		# a stair chip (3, attribute 23): the one cell from which the raised cells are stepped onto
HIGH = ((11, 5), (12, 5), (11, 6), (12, 6))	# raised cells, height 2
WARP = (13, 3)		# the warp to the second map
MAP1, MAP2 = 20 << 2, 20 << 2 | 1	# map codes (area << 2 | place)
NAME1, NAME2 = 20, 21	# their names (map_str rows, scr_hensu[260])
W2, H2 = 12, 9		# the second map: a room
WARP2 = (1, 4)		# its warp back to the first map
ARRIVE = ((2, 4), (12, 3))	# where each warp puts the player: on the second map, back on the first
WARP_EVE = 5		# the event type of a warp (placeholder): its handler runs op 0x21
ICE = (12, 2)		# an ice floor chip (4, KyukaTbl): a step onto it slides on a cell
HOLE = (12, 1)		# a hole chip (5, attribute 3), past the ice: a walk stops short of it, a slide falls in


def layout():
	cells = []
	for y in range(H):
		for x in range(W):
			cells.append(1 if x in (0, W - 1) or y in (0, H - 1) or room_wall(x, y) else 2 if (x, y) == DMG else added_chip(x, y))
	return struct.pack("<HH", W, H) + b"".join(struct.pack("<H", c) for c in cells)


def heights():
	# Two cells a byte, high nibble first; every cell height 1 but the raised cells (HIGH).
	return pack_heights(W, H, HIGH)


def stops():
	# Two scroll rectangles (min x, min y, max x, max y in cells; the first holding the player wins):
	# the room, smaller than the screen (so centred, as before the map grew), then the whole map.
	return bytes([2]) + struct.pack("<HHHH", 0, 0, ROOM[0], ROOM[1]) + struct.pack("<HHHH", 0, 0, W, H)


def encounters():
	# Placeholder: the encounter layer (kind 1, read by map_load_emy_get): W, H, then one signed byte
	# a cell, row-major; -1 no encounter, else the map monster group (map_monster_group_tbl row) whose
	# visible enemy may stand there. One cell of group 0, away from the walks of the examples.
	return bytes([W, H]) + bytes(0 if (x, y) == ENEMY else 0xFF for y in range(H) for x in range(W))


def chip_attributes():
	# 123 header bytes, then one attribute code per chip: 0 floor, 20 wall, 0 the damage floor, 23
	# the stair (toti_kaidan_chk: a one-level step up from it, or down onto it, is allowed), 0 the
	# ice (a floor; KyukaTbl names its chip), 3 the hole and 21 a hole's edge (placed nowhere:
	# map_fal_chk's range runs from group 21's last chip to group 3's, and without one it would
	# start at the floor chip before the hole).
	return bytes(123) + bytes([0, 20, 0, 23, 0, 3, 21])


# Script bytes: a label (0xFF 0xFC n), a 16-bit word, Shift-JIS text.
def label(n):
	return bytes([0xFF, 0xFC, n])


def imm(v):
	return struct.pack("<H", v)


def sj(t):
	return t.encode("cp932")


def script():
	def op_hensu(h, v):
		return bytes([0x18]) + struct.pack("<HH", h, v)
	# Placeholder story data: after the first battle (fought while the story is below 20, with the
	# weakened early monsters, btl_chr_make), once, the story variable that unlocks the field menu's
	# Items and Equipment (main_menu_lock_chk: 24), three of the healing item 1 and the weapon 100
	# (op 0x24: item_chk(id, 1) with the count); label 10 is past them.
	gift = (bytes([0x1A]) + imm(0xFB) + imm(20) + imm(24) + bytes([0xFC, 10]) + op_hensu(20, 24)
		+ bytes([0x24]) + imm(1) + imm(1) + imm(3) + bytes([0x24]) + imm(100) + imm(1) + imm(1) + quest_step() + label(10))
	quest = bytes([0x19]) + imm(401) + imm(1) + bytes([0xFC, 11]) + bytes([0x17]) + imm(400) + imm(1) + label(11)		# placeholder story data: quest 0 received (scr_flg[400 + quest]) unless quest 1 is (quest_step)
	# Name entry for character 0, once (placeholder flag 1711 marks it asked): message 31, \G(G=4,P=0)
	# (msg_game_set: 277 = 4, the name screen; 317 = the character); label 30 is past it.
	name = bytes([0x19]) + imm(1711) + imm(1) + bytes([0xFC, 30, 0x17]) + imm(1711) + imm(1) + bytes([0x02, 0xFC, 31]) + label(30)
	# Past the opening, the message skip and the message history (game_data_init sets scr_flg[137], [177]) are allowed.
	name += bytes([0x17]) + imm(137) + imm(0) + bytes([0x17]) + imm(177) + imm(0)
	talk = bytes([0x1A]) + imm(0xF7) + imm(3) + imm(4) + bytes([0xFC, 40])		# a talk event (type 4) goes to label 40
	head_len = 3 + 5 + 5 + len(quest) + 10 + 3 + len(name)		# label 0, two variable sets, the quest, the map events, build characters, name entry
	# The chest's event (type 13, set when it is talked to): op 0x27 opens it and puts its item id into
	# the cell of label 8, op 0x24 gives that item (mode 1, the chest's count 1), message 9 names it;
	# then the event ends (scr_hensu[3], scr_hensu[0], scr_flg[36]).
	chest = (label(7) + bytes([0x27, 0xFC, 8, 0x24, 0xFC, 8]) + imm(1) + imm(1) + bytes([0x02, 0xFC, 9])
		+ op_hensu(3, 0) + op_hensu(0, 0) + bytes([0x17]) + imm(36) + imm(0) + bytes([0x01, 0xFC, 0x01]))
	# End of frame; a chest event goes to label 7, a talk to label 40, a map message (type 22) to label
	# 58; after STEPS steps (the step count 1097-1098 that encounter_chk adds to) an encounter: the
	# count is cleared and message 6 asks for the battle; the gift; then jump to label 1.
	loop = (label(1) + bytes([0x00, 0x1A]) + imm(0xF7) + imm(3) + imm(13) + bytes([0xFC, 0x07])
		+ talk + warp_check() + bytes([0x1A]) + imm(0xF7) + imm(3) + imm(22) + bytes([0xFC, 58])
		+ bytes([0x1A]) + imm(0xF7) + imm(3) + imm(25) + bytes([0xFC, 60]) + bytes([0x1A]) + imm(0xF7) + imm(3) + imm(32) + bytes([0xFC, 65])
		+ bytes([0x1A]) + imm(0xFB) + imm(1097) + imm(STEPS) + bytes([0xFC, 0x05])
		+ bytes([0x01, 0xFC, 0x01])
		+ label(5) + op_hensu(1097, 0) + op_hensu(1098, 0) + bytes([0x02, 0xFC, 0x06]) + gift
		+ bytes([0x00, 0x01, 0xFC, 0x01]))
	# The battle request: \G(G=0,P=group,F=0) (msg_game_set: 277 = 0, a field battle; 317 = group;
	# scr_btl_field = background 0, as the first battle takes it while scr_btl_field is still 0).
	battle_msg = label(6) + b"\\G(G=0,P=%d,F=0)\\E" % ENC_GROUP
	chr_tbl_adr = head_len + len(loop) + len(chest) + 3
	player = bytes([0xFF, 1, DOWN, 0x00, START[0], START[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	# The exit marker: type 12, image 1 (the only character sets the tables hold), alpha 1 (unseen).
	exit_chr = bytes([0xFF, 1, DOWN, 0xC0, EXIT[0], EXIT[1], 0, 1, 1, 0, 0, 0, 0, 0, 1, 0])
	# The chest: image 62 (a closed chest), no type; its content is the event table's.
	chest_chr = bytes([0xFF, 62, DOWN, 0x00, CHEST[0], CHEST[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	talker = bytes([0xFF, 1, DOWN, 0x00, TALKER[0], TALKER[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	# The step-on event: type 2 (talk_chk mode 0 finds it under the player), alpha 1 (unseen).
	step = bytes([0xFF, 1, DOWN, 0x20, STEP[0], STEP[1], 0, 1, 1, 0, 0, 0, 0, 0, 1, 0])
	shop = bytes([0xFF, 1, DOWN, 0x00, SHOP[0], SHOP[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	exchange = bytes([0xFF, 1, DOWN, 0x00, EXCHANGE[0], EXCHANGE[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	chr_tbl = label(2) + player + exit_chr + chest_chr + talker + step + shop + exchange + warp_chrs(WARP, ARRIVE[0], 0, MAP2, NAME2) + bytes([0xFE])
	eve_tbl_adr = chr_tbl_adr + len(chr_tbl)
	# One block: talking to character 2 (the chest) is event 13, its content one of item kind 0
	# offset 1 (item 1).
	eve_tbl = label(3) + bytes([0xFF, 13, 0xED, 2, 0xEC, 0, 1, 1, 0xFE])
	# One more block, before the table's end: talking to the TALKER (its slot in the character table) is event 4.
	eve_tbl = eve_tbl[:-1] + bytes([0xFF, 4, 0xED, (chr_tbl.find(talker) - 3) // 16, 0xFE])
	# And stepping on the STEP character is event 22, a map message (eve_msg_go_chk, step_script()).
	eve_tbl = eve_tbl[:-1] + bytes([0xFF, 22, 0xED, (chr_tbl.find(step) - 3) // 16, 0xFE])
	# Talking to the SHOP is event 25 and to the EXCHANGE event 32 (the types a shop opened outside a
	# message sets on its exit, gameSystem.shop_select_ctrl.cs; shop_script()).
	eve_tbl = eve_tbl[:-1] + bytes([0xFF, 25, 0xED, (chr_tbl.find(shop) - 3) // 16, 0xFF, 32, 0xED, (chr_tbl.find(exchange) - 3) // 16, 0xFE])
	# And touching the warp to the second map (its event character, after the EXCHANGE) is a warp event.
	eve_tbl = eve_tbl[:-1] + warp_event((chr_tbl.find(exchange) - 3) // 16 + 1) + bytes([0xFE])
	# Label 8 is a cell (the chest's item id); message 9 names the chest's content (*b0*).
	chest_msg = label(8) + imm(0) + label(9) + b"*b0*" + "を手に入れた！".encode("cp932") + b"\\E"
	body = loop + chest + chr_tbl + eve_tbl + battle_msg + label(31) + b"\\G(G=4,P=0)\\E" + chest_msg + talk_script() + shop_script() + warp_script()
	# The map events: op 0x2E 0 builds the event lists from label 50 (make_eve_field_map_tbl), and
	# scr_hensu[306] is where the map messages (\10000+event) are searched from: label 57.
	msg_adr = head_len + len(body) + step_script().find(label(57)) + 3
	assert msg_adr & 0xFF < 0xFC
	head = (label(0) + op_hensu(1, chr_tbl_adr) + op_hensu(15, eve_tbl_adr) + quest + bytes([0x2E]) + imm(0) + bytes([0xFC, 50])
		+ op_hensu(306, msg_adr) + bytes([0x06, 0xFC, 0x02]) + name)
	assert len(head) == head_len
	# A closing label, and three bytes so the label scan reaches it.
	return head + body + step_script() + label(4) + bytes(3)


def talk_script():
	# Placeholder story data, the TALKER's talk. Label 40: message 41 while flag 1712 is 0, else (label
	# 43) message 42; after 41 the script reads its choice (scr_hensu[4]): はい (0) talks on at label 40.
	# Label 44 ends the event (scr_hensu[3], scr_hensu[0], scr_flg[36]) and goes back to label 1.
	code = (label(40) + bytes([0x19]) + imm(1712) + imm(1) + bytes([0xFC, 43, 0x02, 0xFC, 41])
		+ bytes([0x1A]) + imm(0xF7) + imm(4) + imm(0) + bytes([0xFC, 40, 0x01, 0xFC, 44])
		+ label(43) + bytes([0x02, 0xFC, 42]) + label(44) + bytes([0x18]) + imm(3) + imm(0) + bytes([0x18]) + imm(0) + imm(0)
		+ bytes([0x17]) + imm(36) + imm(0) + bytes([0x01, 0xFC, 1]))
	# Message 41 sets flag 1712 (%U) and adds 1 to variable 3100 (%A; a word the code uses for nothing
	# else), then asks はい/いいえ (\P options, \U, the answers at \4000 and \4001). Message 42 adds 1
	# again and shows the variable on its second page (*qx10x3100x*: scr_hensu[3100] + 0); the view
	# follows the TALKER (character 3) on its first page and the player again on the second (VCHAR).
	first = (label(41) + b"%U(1712)%A(3100,1)" + sj("はじめまして。もう一度話す？") + b"\x00" + sj("\\Pはい\\P") + b"\x00"
		+ sj("\\Pいいえ\\P") + b"\\U\\4000\x00" + sj("どうぞ。") + b"\\E\\4001\x00" + sj("またね。") + b"\\E")
	again = label(42) + b"%A(3100,1)%c(VCHAR=3)" + sj("また会ったね。") + b"\\K%c(VCHAR=0)" + sj("話すのは") + b"*qx10x3100x*" + sj("回目。") + b"\\E"
	return code + first + again


def shop_script():
	# Placeholder story data, the SHOP's and the EXCHANGE's talks. Label 60 (event 25): scr_hensu[287]
	# = 2 (shop_menu_make sells items, not weapons), message 61, the event ends at label 44 (talk_script).
	# Message 61 asks 買う/売る/やめる; its answers open shop 0 by \G(G=1,P=n) (msg_game_set: 277 = 1,
	# 317 = n, shop_menu_make(n, 0)): 1 buys, 2 sells. Label 65 (event 32) the same with message 66:
	# 7 exchanges medals (scr_hensu 255/1233) for items (item_guild_shop_tbl), 8 trades items for them.
	def ask(n, text, opts, nums):
		return (label(n) + sj(text) + b"\\K" + b"\x00".join(sj("\\P%s\\P" % o) for o in opts) + b"\\U"
			+ b"".join(b"\\%d\x00\\G(G=1,P=%d)\\E" % (4000 + i, m) for i, m in enumerate(nums))
			+ b"\\4002\x00" + sj("またどうぞ。") + b"\\E")
	end = bytes([0x01, 0xFC, 44])
	return (label(60) + bytes([0x18]) + imm(287) + imm(2) + bytes([0x02, 0xFC, 61]) + end
		+ label(65) + bytes([0x18]) + imm(287) + imm(2) + bytes([0x02, 0xFC, 66]) + end
		+ ask(61, "いらっしゃいませ。", ("買う", "売る", "やめる"), (1, 2))
		+ ask(66, "交換所です。", ("交換", "換金", "やめる"), (7, 8)))


def step_script():
	# Placeholder story data, the step-on event. Labels 50-55: the map event lists, one block each
	# (16-bit words, a row closed by 0xA5A5, a block by a label), kinds 0-3 empty rows, kind 4 (the map
	# messages, chk_event(4, area)) one row: event STEP_EVE, shown in area 20; label 56 ends them.
	# Label 58: the map message 10000+STEP_EVE (label 57), whose move path (%m; a '*' closes each of its
	# *F and *H codes) walks the TALKER (character 3) one cell left when it closes and sets flag 1713
	# and variable 3101 (7) there; then the movement script at label 59 walks the player one cell right. scr_hensu[278] = 0
	# sets the event's done flag, then the event ends and the script goes back to label 1.
	rows = b"".join(label(50 + k) + imm(0xA5A5) for k in range(4)) + label(54) + imm(STEP_EVE) + imm(20) + imm(0xA5A5)
	code = (label(58) + bytes([0x16, 0xFC, 57]) + imm(10000 + STEP_EVE) + bytes([0x22, 0xFC, 59])
		+ bytes([0x18]) + imm(278) + imm(0) + bytes([0x18]) + imm(3) + imm(0) + bytes([0x18]) + imm(0) + imm(0)
		+ bytes([0x17]) + imm(36) + imm(0) + bytes([0x01, 0xFC, 1]))
	msg = label(57) + b"\\%d\x00%%m3(X5,Y4,*F1713,1,**H3101,7)*" % (10000 + STEP_EVE) + "足元で何かが光った。".encode("cp932") + b"\\E"
	return rows + label(55) + label(56) + code + msg + label(59) + bytes([0x00, 0x80])


def room_wall(x, y):
	# The room's right and bottom walls (its left and top are the map's), but for the door's gap.
	return (x == ROOM[0] - 1 and y < ROOM[1] or y == ROOM[1] - 1 and x < ROOM[0]) and (x, y) != (ROOM[0] - 1, DOOR[0][1])


def added_chip(x, y):
	# Floor (chip 0) in the added part but the placeholder cells.
	return 3 if (x, y) == STAIR else 4 if (x, y) == ICE else 5 if (x, y) == HOLE else 0


def pack_heights(w, h, high):
	# Two cells a byte, high nibble first, over the whole grid: height 2 on the cells given, else 1.
	cells = [2 if (x, y) in high else 1 for y in range(h) for x in range(w)] + [1]
	return bytes([w, h]) + bytes(cells[i] << 4 | cells[i + 1] for i in range(0, w * h, 2))


def door_warps():
	# The in-map warps (kind 4, 11 bytes each: x, y, facing, width, height, floor height, dest x,
	# dest y, unused, dest width, dest height): each door cell leads to the other, and the player
	# arrives one cell on in the warp's facing (flag 8, gctrl_worp_hit_chk).
	(ax, ay), (bx, by) = DOOR
	return bytes([2, ax, ay, 0, 1, 1, 1, bx, by, 0, 1, 1, bx, by, 2, 1, 1, 1, ax, ay, 0, 1, 1])


def warp_chrs(cell, dest, muki, map_code, name):
	# The warp's event character (type 13, move 0: worp_chr_idx, which a touched warp becomes) and
	# the warp record (header E4, +3 0xD0): on touching the cell, x, y (cells), facing and map code go
	# to makParDat; +14 is the map name + 1 (scr_hensu[260] after the warp).
	return (bytes([0xFF, 1, DOWN, 0xD0, cell[0], cell[1], 0, 1, 1, 0, 0, 0, 0, 0, 1, 0])
		+ bytes([0xE4, 0, muki, 0xD0, cell[0], cell[1], 1, 1, dest[0], dest[1], muki, map_code, 0, 0, name + 1, 0]))


def warp_check():
	# In a script's main loop: a warp event (scr_hensu[3]) goes to label 70.
	return bytes([0x1A]) + imm(0xF7) + imm(3) + imm(WARP_EVE) + bytes([0xFC, 70])


def warp_script():
	# Label 70: the warp event ends (scr_hensu[3], scr_hensu[0], scr_flg[36]) and op 0x21 (99: no
	# quick save) warps to the touched warp's makParDat; the map is loaded from the next frame.
	return (label(70) + bytes([0x18]) + imm(3) + imm(0) + bytes([0x18]) + imm(0) + imm(0) + bytes([0x17]) + imm(36) + imm(0)
		+ bytes([0x21]) + imm(99) + bytes([0x00, 0x01, 0xFC, 1]))


def warp_event(slot):
	# An event table block: touching character slot (the warp's event character) is event WARP_EVE.
	return bytes([0xFF, WARP_EVE, 0xED, slot])


def layout2():
	cells = [1 if x in (0, W2 - 1) or y in (0, H2 - 1) else 0 for y in range(H2) for x in range(W2)]
	return struct.pack("<HH", W2, H2) + b"".join(struct.pack("<H", c) for c in cells)


def script2():
	# Placeholder story data, the second map's script: label 0 sets the character and event table
	# addresses and builds the characters (the player, the warp back); label 1 is the main loop.
	chr_tbl = (label(2) + bytes([0xFF, 1, DOWN, 0x00, ARRIVE[0][0], ARRIVE[0][1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
		+ warp_chrs(WARP2, ARRIVE[1], 2, MAP1, NAME1) + bytes([0xFE]))
	eve_tbl = label(3) + warp_event(1) + bytes([0xFE])
	loop = label(1) + bytes([0x00]) + warp_check() + bytes([0x01, 0xFC, 1]) + warp_script()
	head_len = 3 + 5 + 5 + 3
	chr_adr = head_len + len(loop) + 3
	head = label(0) + bytes([0x18]) + imm(1) + imm(chr_adr) + bytes([0x18]) + imm(15) + imm(chr_adr + len(chr_tbl) - 3 + 3) + bytes([0x06, 0xFC, 2])
	assert len(head) == head_len
	return head + loop + chr_tbl + eve_tbl + label(4) + bytes(3)


def quest_step():
	# Placeholder story step (its place in the story is a guess): after the first battle, with the
	# gift, quest 0 is solved (2) and quest 1 received (1), so the current quest (scr_hensu[765],
	# get_now_quest) is 1 and a save made from then on is accepted for the arena (gameSystem.menu_load_save.cs).
	return bytes([0x17]) + imm(400) + imm(2) + bytes([0x17]) + imm(401) + imm(1)


# Area 29 (the arena), place 0: a 12x18 room of floor walled by chip 1 (placeholder).
ARENA_W, ARENA_H = 12, 18
ARENA_START = (9, 16)	# the cell the field menu's warp and the arena's load put the player on (540, 960)
ARENA_CLERK = (9, 12)	# the arena's clerk (image 1): its talk asks for a course
ARENA_EXIT = (7, 16)	# the exit's keeper (image 1): its talk takes the party back where it came from
COURSES = ("初級", "中級")	# placeholder course names (tougijyou_level_tbl rows 0 and 1)


def arena_layout():
	cells = [1 if x in (0, ARENA_W - 1) or y in (0, ARENA_H - 1) else 0 for y in range(ARENA_H) for x in range(ARENA_W)]
	return struct.pack("<HH", ARENA_W, ARENA_H) + b"".join(struct.pack("<H", c) for c in cells)


def arena_heights():
	return bytes([ARENA_W, ARENA_H]) + bytes([0x11] * ((ARENA_W * ARENA_H + 1) // 2))


def arena_stops():
	return bytes([1]) + struct.pack("<HHHH", 0, 0, ARENA_W, ARENA_H)


def arena_script():
	# Placeholder story data, the arena. Label 0 sets the character and event tables and builds the
	# characters; label 1 is the frame loop, a talk (type 4) goes to label 40. There the exit's keeper
	# (character 2) goes to label 45; the clerk asks for a course (message 41): やめる (answer 2) ends
	# the talk, a course is copied from the answer (scr_hensu[4], through the cell of label 46) into
	# scr_hensu[28], scr_flg[142] = 2 marks the arena's battles and \G(G=11) (message 42) starts them
	# (msg_game_ctrl: tougijyou_group_init, get_toubijyou_group). Label 44 ends the event. The course
	# is a message choice: the arena menu \G(G=5) has its setup in msg_game_ctrl but nothing runs it.
	def op_hensu(h, v):
		return bytes([0x18]) + struct.pack("<HH", h, v)
	end = label(44) + op_hensu(3, 0) + op_hensu(0, 0) + bytes([0x17]) + imm(36) + imm(0) + bytes([0x01, 0xFC, 1])
	# The exit: scr_flg[66] makes the warp (%t) of message 47 return to the place kept in scr_hensu
	# 1227-1232 (gameSystem__code_drawString.cs), which the warp and the load both set. The event
	# type is cleared first, as the new map's script start (scr_init) clears only scr_flg[36] and
	# scr_hensu[0].
	leave = label(45) + bytes([0x17]) + imm(66) + imm(1) + op_hensu(3, 0) + bytes([0x02, 0xFC, 47, 0x01, 0xFC, 44])
	talk = (label(40) + bytes([0x1A]) + imm(0xF7) + imm(10) + imm(2) + bytes([0xFC, 45, 0x02, 0xFC, 41])
		+ bytes([0x1A]) + imm(0xF7) + imm(4) + imm(2) + bytes([0xFC, 44, 0x1C, 0xFC, 46]) + imm(4)
		+ bytes([0x18]) + imm(28) + bytes([0xFC, 46, 0x17]) + imm(142) + imm(2) + bytes([0x02, 0xFC, 42]) + end + leave)
	loop = label(1) + bytes([0x00, 0x1A]) + imm(0xF7) + imm(3) + imm(4) + bytes([0xFC, 40, 0x01, 0xFC, 1])
	head_len = 3 + 5 + 5 + 3
	chr_tbl_adr = head_len + len(loop) + len(talk) + 3
	player = bytes([0xFF, 1, 1, 0x00, ARENA_START[0], ARENA_START[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	clerk = bytes([0xFF, 1, 3, 0x00, ARENA_CLERK[0], ARENA_CLERK[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	keeper = bytes([0xFF, 1, 3, 0x00, ARENA_EXIT[0], ARENA_EXIT[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	chr_tbl = label(2) + player + clerk + keeper + bytes([0xFE])
	eve_tbl_adr = chr_tbl_adr + len(chr_tbl)
	# Talking to the clerk (character 1) or the keeper (character 2) is event 4.
	eve_tbl = label(3) + bytes([0xFF, 4, 0xED, 1, 0xFF, 4, 0xED, 2, 0xFE])
	ask = (label(41) + sj("闘技場へようこそ。コースは？") + b"\\K" + b"\x00".join(sj("\\P%s\\P" % c) for c in COURSES + ("やめる",)) + b"\\U"
		+ b"".join(b"\\%d\x00" % (4000 + i) + sj("%sコース、開始！" % c) + b"\\E" for i, c in enumerate(COURSES))
		+ b"\\4002\x00" + sj("またどうぞ。") + b"\\E")
	msgs = ask + label(42) + b"\\G(G=11)\\E" + label(46) + imm(0) + label(47) + b"%t()" + sj("入口へ戻ります。") + b"\\E"
	head = label(0) + op_hensu(1, chr_tbl_adr) + op_hensu(15, eve_tbl_adr) + bytes([0x06, 0xFC, 0x02])
	assert len(head) == head_len
	return head + loop + talk + chr_tbl + eve_tbl + msgs + label(4) + bytes(3)


FILES = {
	"m20_0_lay": layout,
	"m20_0_hgt": heights,
	"m20_0_stp": stops,
	"m20_0_wrp": door_warps,
	"m20_0_emy": encounters,
	"map_chip_atr": chip_attributes,
	"scr_20_0": script,
	"m20_1_lay": layout2,
	"m20_1_hgt": lambda: pack_heights(W2, H2, ()),
	"m20_1_stp": lambda: bytes([1]) + struct.pack("<HHHH", 0, 0, W2, H2),
	"m20_1_wrp": lambda: bytes([0]),
	"m20_1_emy": lambda: bytes([W2, H2]) + bytes([0xFF] * (W2 * H2)),
	"scr_20_1": script2,
	"m29_0_lay": arena_layout,
	"m29_0_hgt": arena_heights,
	"m29_0_stp": arena_stops,
	"m29_0_wrp": lambda: bytes([0]),
	"m29_0_emy": lambda: bytes([ARENA_W, ARENA_H]) + bytes([0xFF] * (ARENA_W * ARENA_H)),
	"scr_29_0": arena_script,
}


def main():
	root = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Data")
	for name, make in FILES.items():
		with open(os.path.join(root, name), "wb") as f:
			f.write(make())


if __name__ == "__main__":
	main()
