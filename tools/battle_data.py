#!/usr/bin/env python3
"""Writes the first battle's data into src/Data: the monster stat words set1_022 (format:
shared/reference/data.md section 2.5) for monster 0, the battle effects' prefabs efe/ef%03d and the
battle's models (format: stubs/UnityEngine/Assets.cs). Run from the project root:
python3 tools/battle_data.py"""
import json, os, struct

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Data")

# monster_dat_tbl columns 6-21 of monster 0: percentages of the level row for HP, SP, atk, def,
# mat, mdef, agi, then element (raw), exp and gold (percentages), drops and steal (-1 none),
# think table 0, skill table 0 (monster_skill_tbl row 0, given as row + 1), no flags.
MON0 = [100, 100, 100, 100, 100, 100, 100, 0, 100, 100, -1, -1, -1, 0, 1, 0]


def set1_022():
	return struct.pack("<HH", 0, len(MON0)) + b"".join(struct.pack("<i", w) for w in MON0)


# Placeholder prefabs of the effects the first battle plays: 104, the normal attack
# (get_btl_atk_efe_no while sys_save[22] is not 1), 101, the hit (gameSystem.btl_dam_draw.cs), 102, the mark of a
# critical hit (btl_damage_get's request of kind 3, gameSystem.btl_dam_draw.cs), 7, the enemy's death (gameSystem.btl_death.cs), and 11,
# 12 and 13, the ailments rand_ijyou_set gives (gameSystem.btl_stat_change_target.cs). Each is an object whose efe_end ends
# it after one second and gives back its count in req_efe_idx.
EFE = [7, 11, 12, 13, 101, 102, 104]


# Placeholder scripts two of them carry besides efe_end, each in its plainest form, all done within
# efe_end's second (times in seconds, after the effect's delay). 104 plays with the acting character
# (the party member's attack, the monster's attack): chr_mov takes it to the target's place (mode 0)
# and back to its own (mode 3), chr_rot turns it once about y, chr_scale swells it by a fifth and
# back, cam_set moves the camera behind it to look at the target and back ("end"), and a child
# flies from the actor to the target (Move, worldFlg 0) facing the target (LookAt). 7, the enemy's
# end: cam_set2 turns the camera and back, motion plays the actor's clip a01 and back ("end"),
# ObjStalker follows the actor, SeWait plays the root's sound and col_set fades a child's colour.
SCRIPTS = {
	104: ([
		{"type": "chr_mov", "mv_dat": [
			{"mode": 0, "x": 0.0, "y": 0.0, "z": 0.0, "wait": 0.0, "time": 0.2},
			{"mode": 3, "x": 0.0, "y": 0.0, "z": 0.0, "wait": 0.6, "time": 0.2}]},
		{"type": "chr_rot", "r_dat": [{"x": 0.0, "y": 1.0, "z": 0.0, "angle": 360.0, "time": 0.3, "wait": 0.2}]},
		{"type": "chr_scale", "sc_dat": [
			{"x": 1.2, "y": 1.2, "z": 1.2, "wait": 0.2, "time": 0.1},
			{"x": 1.0, "y": 1.0, "z": 1.0, "wait": 0.5, "time": 0.1}]},
		{"type": "cam_set", "c_dat": [
			{"PosMode": "act", "camPosX": 0.0, "camPosY": 3.0, "camPosZ": -6.0, "LookMode": "tag",
				"LookPosX": 0.0, "LookPosY": 0.0, "LookPosZ": 0.0, "wait": 0.0, "camFov": 30.0, "moveTime": 0.2},
			{"PosMode": "end", "LookMode": "end", "wait": 0.6, "moveTime": 0.2}]},
	], [
		{"name": "slash", "components": [
			{"type": "Move", "trigger": [0, 1, 0], "target": [0, 1, 0], "wait": 0.2, "time": 0.3},
			{"type": "LookAt", "trigger": [0, 1, 0]}]},
	]),
	7: ([
		{"type": "cam_set2", "c_dat": [
			{"PosMode": "off", "LookMode": "def", "LookAngX": 20.0, "LookAngY": 10.0, "LookAngZ": 0.0,
				"wait": 0.0, "moveTime": 0.3},
			{"PosMode": "end", "LookMode": "end", "wait": 0.5, "moveTime": 0.3}]},
		{"type": "motion", "mo_dat": [
			{"mo_name": "a01", "fade_time": 0.0, "wait": 0.0},
			{"mo_name": "end", "fade_time": 0.0, "wait": 0.5}]},
		{"type": "ObjStalker"},
		{"type": "AudioSource"},
		{"type": "SeWait"},
	], [
		{"name": "flash", "components": [
			{"type": "MeshRenderer", "materials": [{"name": "ef007", "properties": {"_TintColor": [1, 1, 1, 1]}}]},
			{"type": "col_set", "c_set": [{"r": 255, "g": 64, "b": 0, "a": 0, "time": 0.5, "wait": 0.1}]}]},
	]),
}


def efe_prefab(no):
	comps, children = SCRIPTS.get(no, ([], []))
	p = {"name": "ef%03d" % no, "components": [{"type": "efe_end", "time": 1.0}] + comps}
	if children:
		p["children"] = children
	return p


# Placeholder models the first battle loads (GSys.fbx_data_read): the party member cha/cha00
# (gameSystem.btl_fbx_load.cs), the monster mon/mon00 (gameSystem.btl_auto_brain.cs) and the shadow cha/S (gameSystem.btl_fbx_load.cs, gameSystem.btl_chr_img_que.cs). Each is a
# blank object with the Animation the battle plays its clips on: the clip names of anime_name_tbl
# (gameSystem.btl_chr_anim.cs) and emy_anime_name_tbl (gameSystem.btl_chr_img_que.cs), the first the default; their lengths are unknown, so the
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
