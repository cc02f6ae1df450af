#!/usr/bin/env python3
"""Writes the first map's data files into src/Data (formats: shared/reference/data.md sections 3-4):
area 20 place 0, a 10x8 room of floor (chip 0) walled by chip 1, one height, one scroll rectangle,
no warps, and a script that makes the player and starts a battle after STEPS steps. Run from the project root:
python3 tools/map_data.py"""
import os, struct

W, H = 10, 8
START = (4, 3)		# player's cell
DOWN = 3
STEPS = 10		# steps walked before the encounter
ENC_GROUP = 0		# its monster group (monster_group_tbl row)


def layout():
	cells = []
	for y in range(H):
		for x in range(W):
			cells.append(1 if x in (0, W - 1) or y in (0, H - 1) else 0)
	return struct.pack("<HH", W, H) + b"".join(struct.pack("<H", c) for c in cells)


def heights():
	# Two cells a byte, high nibble first; every cell height 1.
	return bytes([W, H]) + bytes([0x11] * ((W * H + 1) // 2))


def stops():
	# One scroll rectangle: the whole map (min x, min y, max x, max y in cells).
	return bytes([1]) + struct.pack("<HHHH", 0, 0, W, H)


def chip_attributes():
	# 123 header bytes, then one attribute code per chip: 0 floor, 20 wall.
	return bytes(123) + bytes([0, 20])


def script():
	def label(n):
		return bytes([0xFF, 0xFC, n])
	def op_hensu(h, v):
		return bytes([0x18]) + struct.pack("<HH", h, v)
	def imm(v):
		return struct.pack("<H", v)
	head_len = 3 + 5 + 5 + 3				# label 0, two variable sets, build characters
	# End of frame; after STEPS steps (the step count 1097-1098 that encounter_chk adds to) an
	# encounter: the count is cleared and message 6 asks for the battle; then jump to label 1.
	loop = (label(1) + bytes([0x00, 0x1A]) + imm(0xFB) + imm(1097) + imm(STEPS) + bytes([0xFC, 0x05])
		+ bytes([0x01, 0xFC, 0x01])
		+ label(5) + op_hensu(1097, 0) + op_hensu(1098, 0) + bytes([0x02, 0xFC, 0x06])
		+ bytes([0x00, 0x01, 0xFC, 0x01]))
	# The battle request: \G(G=0,P=group) (msg_game_set: 277 = 0, a field battle; 317 = group).
	battle_msg = label(6) + b"\\G(G=0,P=%d)\\E" % ENC_GROUP
	chr_tbl_adr = head_len + len(loop) + 3
	player = bytes([0xFF, 1, DOWN, 0x00, START[0], START[1], 0, 1, 1, 0, 0, 0, 0, 0, 0, 0])
	chr_tbl = label(2) + player + bytes([0xFE])
	eve_tbl_adr = head_len + len(loop) + len(chr_tbl) + 3
	eve_tbl = label(3) + bytes([0xFF, 0x00, 0xFE])		# one block of event type 0
	head = label(0) + op_hensu(1, chr_tbl_adr) + op_hensu(15, eve_tbl_adr) + bytes([0x06, 0xFC, 0x02])
	assert len(head) == head_len
	# A closing label, and three bytes so the label scan reaches it.
	return head + loop + chr_tbl + eve_tbl + battle_msg + label(4) + bytes(3)


FILES = {
	"m20_0_lay": layout,
	"m20_0_hgt": heights,
	"m20_0_stp": stops,
	"m20_0_wrp": lambda: bytes([0]),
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
