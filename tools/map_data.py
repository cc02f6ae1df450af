#!/usr/bin/env python3
"""Writes the first map's data files into src/Data (formats: shared/reference/data.md sections 3-4):
area 20 place 0, a 10x8 room of floor (chip 0) walled by chip 1 with one damage floor cell (chip 2),
one height, one scroll rectangle, no warps, and a script that makes the player and starts a battle
after STEPS steps. Run from the project root:
python3 tools/map_data.py"""
import os, struct

W, H = 10, 8
START = (4, 3)		# player's cell
DOWN = 3
STEPS = 10		# steps walked before the encounter
DMG = (4, 5)		# a damage floor cell (chip 2, map_dmg_ptn_tbl)
EXIT = (8, 1)		# an exit marker character (type 12, shown on the minimap)
ENC_GROUP = 0		# its monster group (monster_group_tbl row)
ENEMY = (4, 1)		# the one cell of the visible enemy (encounter layer group 0)


def layout():
	cells = []
	for y in range(H):
		for x in range(W):
			cells.append(1 if x in (0, W - 1) or y in (0, H - 1) else 2 if (x, y) == DMG else 0)
	return struct.pack("<HH", W, H) + b"".join(struct.pack("<H", c) for c in cells)


def heights():
	# Two cells a byte, high nibble first; every cell height 1.
	return bytes([W, H]) + bytes([0x11] * ((W * H + 1) // 2))


def stops():
	# One scroll rectangle: the whole map (min x, min y, max x, max y in cells).
	return bytes([1]) + struct.pack("<HHHH", 0, 0, W, H)


def encounters():
	# Placeholder: the encounter layer (kind 1, read by map_load_emy_get): W, H, then one signed byte
	# a cell, row-major; -1 no encounter, else the map monster group (map_monster_group_tbl row) whose
	# visible enemy may stand there. One cell of group 0, away from the walks of the examples.
	return bytes([W, H]) + bytes(0 if (x, y) == ENEMY else 0xFF for y in range(H) for x in range(W))


def chip_attributes():
	# 123 header bytes, then one attribute code per chip: 0 floor, 20 wall, 0 the damage floor.
	return bytes(123) + bytes([0, 20, 0])


def script():
	def label(n):
		return bytes([0xFF, 0xFC, n])
	def op_hensu(h, v):
		return bytes([0x18]) + struct.pack("<HH", h, v)
	def imm(v):
		return struct.pack("<H", v)
	# Placeholder story data: after the first battle (fought while the story is below 20, with the
	# weakened early monsters, btl_chr_make), once, the story variable that unlocks the field menu's
	# Items and Equipment (main_menu_lock_chk: 24), three of the healing item 1 and the weapon 100
	# (op 0x24: item_chk(id, 1) with the count); label 10 is past them.
	gift = (bytes([0x1A]) + imm(0xFB) + imm(20) + imm(24) + bytes([0xFC, 10]) + op_hensu(20, 24)
		+ bytes([0x24]) + imm(1) + imm(1) + imm(3) + bytes([0x24]) + imm(100) + imm(1) + imm(1) + label(10))
	quest = bytes([0x17]) + imm(400) + imm(1)		# placeholder story data: quest 0 received (scr_flg[400 + quest])
	# Name entry for character 0, once (placeholder flag 1711 marks it asked): message 31, \G(G=4,P=0)
	# (msg_game_set: 277 = 4, the name screen; 317 = the character); label 30 is past it.
	name = bytes([0x19]) + imm(1711) + imm(1) + bytes([0xFC, 30, 0x17]) + imm(1711) + imm(1) + bytes([0x02, 0xFC, 31]) + label(30)
	head_len = 3 + 5 + 5 + len(quest) + 3 + len(name)		# label 0, two variable sets, the quest, build characters, name entry
	# End of frame; after STEPS steps (the step count 1097-1098 that encounter_chk adds to) an
	# encounter: the count is cleared and message 6 asks for the battle; the gift; then jump to label 1.
	loop = (label(1) + bytes([0x00, 0x1A]) + imm(0xFB) + imm(1097) + imm(STEPS) + bytes([0xFC, 0x05])
		+ bytes([0x01, 0xFC, 0x01])
		+ label(5) + op_hensu(1097, 0) + op_hensu(1098, 0) + bytes([0x02, 0xFC, 0x06]) + gift
		+ bytes([0x00, 0x01, 0xFC, 0x01]))
	# The battle request: \G(G=0,P=group,F=0) (msg_game_set: 277 = 0, a field battle; 317 = group;
	# scr_btl_field = background 0, as the first battle takes it while scr_btl_field is still 0).
	battle_msg = label(6) + b"\\G(G=0,P=%d,F=0)\\E" % ENC_GROUP
	chr_tbl_adr = head_len + len(loop) + 3
	player = bytes([0xFF, 1, DOWN, 0x00, START[0], START[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	# The exit marker: type 12, image 1 (the only character sets the tables hold), alpha 1 (unseen).
	exit_chr = bytes([0xFF, 1, DOWN, 0xC0, EXIT[0], EXIT[1], 0, 1, 1, 0, 0, 0, 0, 0, 1, 0])
	chr_tbl = label(2) + player + exit_chr + bytes([0xFE])
	eve_tbl_adr = head_len + len(loop) + len(chr_tbl) + 3
	eve_tbl = label(3) + bytes([0xFF, 0x00, 0xFE])		# one block of event type 0
	head = label(0) + op_hensu(1, chr_tbl_adr) + op_hensu(15, eve_tbl_adr) + quest + bytes([0x06, 0xFC, 0x02]) + name
	assert len(head) == head_len
	# A closing label, and three bytes so the label scan reaches it.
	return head + loop + chr_tbl + eve_tbl + battle_msg + label(31) + b"\\G(G=4,P=0)\\E" + label(4) + bytes(3)


FILES = {
	"m20_0_lay": layout,
	"m20_0_hgt": heights,
	"m20_0_stp": stops,
	"m20_0_wrp": lambda: bytes([0]),
	"m20_0_emy": encounters,
	"map_chip_atr": chip_attributes,
	"scr_20_0": script,
}


def main():
	root = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Data")
	for name, make in FILES.items():
		with open(os.path.join(root, name), "wb") as f:
			f.write(make())


if __name__ == "__main__":
	main()
