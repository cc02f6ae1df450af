#!/usr/bin/env python3
"""Writes the first battle's data into src/Data: the monster stat words set1_022 (format:
shared/reference/data.md section 2.5) for monster 0. Run from the project root:
python3 tools/battle_data.py"""
import os, struct

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Data")

# monster_dat_tbl columns 6-21 of monster 0: percentages of the level row for HP, SP, atk, def,
# mat, mdef, agi, then element (raw), exp and gold (percentages), drops and steal (-1 none),
# think table 0, no skill table, no flags.
MON0 = [100, 100, 100, 100, 100, 100, 100, 0, 100, 100, -1, -1, -1, 0, 0, 0]


def set1_022():
	return struct.pack("<HH", 0, len(MON0)) + b"".join(struct.pack("<i", w) for w in MON0)


def main():
	with open(os.path.join(ROOT, "set1_022"), "wb") as f:
		f.write(set1_022())


if __name__ == "__main__":
	main()
