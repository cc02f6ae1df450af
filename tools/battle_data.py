#!/usr/bin/env python3
"""Writes the first battle's data into src/Data: the monster stat words set1_022 (format:
shared/reference/data.md section 2.5) for monster 0, and the battle effects' prefabs efe/ef%03d
(format: stubs/UnityEngine/Assets.cs). Run from the project root: python3 tools/battle_data.py"""
import json, os, struct

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Data")

# monster_dat_tbl columns 6-21 of monster 0: percentages of the level row for HP, SP, atk, def,
# mat, mdef, agi, then element (raw), exp and gold (percentages), drops and steal (-1 none),
# think table 0, skill table 0 (monster_skill_tbl row 0, given as row + 1), no flags.
MON0 = [100, 100, 100, 100, 100, 100, 100, 0, 100, 100, -1, -1, -1, 0, 1, 0]


def set1_022():
	return struct.pack("<HH", 0, len(MON0)) + b"".join(struct.pack("<i", w) for w in MON0)


# Placeholder prefabs of the effects the first battle plays: 104, the normal attack
# (get_btl_atk_efe_no while sys_save[22] is not 1), 101, the hit (68.cs), 102, the mark of a
# critical hit (btl_damage_get's request of kind 3, 68.cs), 7, the enemy's death (66.cs), and 11,
# 12 and 13, the ailments rand_ijyou_set gives (006.cs). Each is an empty object whose efe_end ends
# it after one second and gives back its count in req_efe_idx.
EFE = [7, 11, 12, 13, 101, 102, 104]


def efe_prefab(no):
	return {"name": "ef%03d" % no, "components": [{"type": "efe_end", "time": 1.0}]}


def main():
	with open(os.path.join(ROOT, "set1_022"), "wb") as f:
		f.write(set1_022())
	os.makedirs(os.path.join(ROOT, "efe"), exist_ok=True)
	for no in EFE:
		with open(os.path.join(ROOT, "efe", "ef%03d.prefab" % no), "w") as f:
			json.dump(efe_prefab(no), f, indent="\t")
			f.write("\n")


if __name__ == "__main__":
	main()
