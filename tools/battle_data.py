#!/usr/bin/env python3
"""Writes the first battle's data into src/Data: the monster stat words set1_022 (format:
shared/reference/data.md section 2.5) for monster 0, the battle effects' prefabs efe/ef%03d and the
battle's models (format: stubs/UnityEngine/Assets.cs). Run from the project root:
python3 tools/battle_data.py"""
import json, os, struct

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Data")

# monster_dat_tbl columns 6-21 of monster 0: percentages of the level row for HP, SP, atk, def,
# mat, mdef, agi, then element (raw), exp and gold (percentages), drops and steal (-1 none),
# think table 0, no skill table, no flags.
MON0 = [100, 100, 100, 100, 100, 100, 100, 0, 100, 100, -1, -1, -1, 0, 0, 0]


def set1_022():
	return struct.pack("<HH", 0, len(MON0)) + b"".join(struct.pack("<i", w) for w in MON0)


# Placeholder prefabs of the effects the first battle plays: 104, the normal attack
# (get_btl_atk_efe_no while sys_save[22] is not 1), 101, the hit (68.cs), 102, the mark of a
# critical hit (btl_damage_get's request of kind 3, 68.cs), and 7, the enemy's death (66.cs). Each
# is an empty object whose efe_end ends it after one second and gives back its count in req_efe_idx.
EFE = [7, 101, 102, 104]


def efe_prefab(no):
	return {"name": "ef%03d" % no, "components": [{"type": "efe_end", "time": 1.0}]}


# Placeholder models the first battle loads (GSys.fbx_data_read): the party member cha/cha00
# (gameSystem.63.cs), the monster mon/mon00 (64.cs) and the shadow cha/S (63.cs, 76.cs). Each is a
# blank object with the Animation the battle plays its clips on: the clip names of anime_name_tbl
# (62.cs) and emy_anime_name_tbl (76.cs), the first the default; their lengths are unknown, so the
# stand-in's default serves.
MODELS = {"cha/cha00": ["a%02d" % i for i in range(22)], "cha/S": [], "mon/mon00": ["e%d" % i for i in range(7)]}


def model_prefab(name, clips):
	anim = {"type": "Animation", "clips": [{"name": c} for c in clips]}
	if clips:
		anim["clip"] = clips[0]
	return {"name": name.split("/")[1], "components": [anim]}


def main():
	with open(os.path.join(ROOT, "set1_022"), "wb") as f:
		f.write(set1_022())
	os.makedirs(os.path.join(ROOT, "efe"), exist_ok=True)
	for no in EFE:
		with open(os.path.join(ROOT, "efe", "ef%03d.prefab" % no), "w") as f:
			json.dump(efe_prefab(no), f, indent="\t")
			f.write("\n")
	for name, clips in MODELS.items():
		os.makedirs(os.path.join(ROOT, os.path.dirname(name)), exist_ok=True)
		with open(os.path.join(ROOT, name + ".prefab"), "w") as f:
			json.dump(model_prefab(name, clips), f, indent="\t")
			f.write("\n")


if __name__ == "__main__":
	main()
