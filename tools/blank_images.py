#!/usr/bin/env python3
"""Writes the game's placeholder art into src/Data: blank (transparent) PNGs of the sizes the
layout needs. Run from the project root: python3 tools/blank_images.py"""
import os, struct, zlib

# name (under src/Data, without .png): width, height
IMAGES = {
	"tex/start1": (568, 384),	# boot splash, drawn scaled to 1136x768 (init_start_draw)
	"set_001": (1136, 640),		# logo (paint_sub phase 4)
	"set_003": (1136, 720),		# title background (draw_title)
	"map_chip": (1020, 60),		# first map's chip sheet: 17 chips of 60x60 a row (gctrl_map_png_set)
	"map_chip_up": (1020, 60),	# its overlay sheet
}
SHEET = (256, 256)
SHEETS = ["set_000", "set_005", "set_006", "set_007", "set_008", "set_010", "set_019", "set_025",
	"set1_025", "set_004", "set_012", "set_013", "set_014",
	"set_002", "set1_006", "set1_005", "set1_023"] + ["tex/sys%02d" % i for i in range(14)]


def png(w, h):
	def chunk(kind, data):
		return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF)
	raw = b"".join(b"\0" + b"\0" * (w * 4) for _ in range(h))
	return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
		+ chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))


def main():
	root = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Data")
	items = dict(IMAGES)
	items.update({name: SHEET for name in SHEETS})
	for name, (w, h) in items.items():
		path = os.path.join(root, name + ".png")
		os.makedirs(os.path.dirname(path), exist_ok=True)
		with open(path, "wb") as f:
			f.write(png(w, h))


if __name__ == "__main__":
	main()
