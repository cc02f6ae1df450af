using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EffectJobTests
{
	// What the effect scripts did to the actor and the camera over some frames.
	class Seen
	{
		public bool moved, swelled, aimed, clip, coloured;
		public int sounds;
		public GameObject actor;
		public Vector3 pos, scale;
		public HashSet<string> facings = new HashSet<string>(), cam_facings = new HashSet<string>();
	}

	static Seen Watch(Host host, Func<bool> until)
	{
		gameSystem g = host.Game;
		Seen s = new Seen();
		for (int i = 0; i < 600 && !until(); i++)
		{
			host.Run("frames 1");
			GameObject a = g.now_act_ply_obj;
			if (a != null)
			{
				s.actor = a;
				s.pos = g.now_act_ply_pos;
				s.scale = g.now_act_ply_scale;
				s.moved |= Math.Abs(a.transform.position.x - g.now_act_ply_pos.x) > 1f;
				s.swelled |= a.transform.localScale.x > g.now_act_ply_scale.x * 1.1f;
				s.facings.Add(Host.Facing(a.transform));
				s.clip |= a.GetComponent<Animation>().IsPlaying("a01");
			}
			Transform cam = g.gcam_kp.transform;
			s.aimed |= g.gcam_kp.GetComponent<Camera>().fieldOfView == 30f && Host.Vec(cam.position) != Host.Vec(g.def_cam_pos);
			// Turned in place (cam_set2 keeps the position).
			if (Host.Vec(cam.position) == Host.Vec(g.def_cam_pos)) s.cam_facings.Add(Host.Facing(cam));
			GameObject flash = GameObject.Find("flash");
			s.coloured |= flash != null && flash.GetComponent<Renderer>().materials[0].GetColor("_TintColor").g < 0.9f;
			GameObject end = GameObject.Find("ef007(Clone)");
			if (end != null) s.sounds = end.GetComponent<AudioSource>().playCount;
		}
		return s;
	}

	// The first battle (as effects.txt): the monster's attack and the party member's attack play
	// effect 104, whose scripts take the actor to the target, turn it, swell it and aim the camera
	// from behind it, then bring all back; the enemy's end (effect 7) turns the camera, plays the
	// party member's clip, colours its flash and plays its sound. Each effect gives back its count
	// and the battle ends as before.
	[Fact]
	public void The_battle_effects_move_turn_scale_and_colour_and_aim_the_camera()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem g = host.Game;
		gameSystem.GameLib app = host.App;
		host.Run("tap 630 290");
		host.Run("frames 60");
		host.Run("tap 450 290");
		for (int i = 0; i < 600 && !(app.gamPha == 34 && app.btl_pha == 2); i++) host.Run("frames 1");
		Assert.Equal(2, app.btl_pha);
		// Defend until the monster's turn, then watch its attack to the next command column.
		for (int i = 0; i < 6 && app.btl_act_que_tbl[0] == 0; i++)
		{
			host.Run("frames 5");
			host.Run("tap 893 192");
			for (int k = 0; k < 300 && app.btl_pha != 2 && !(app.btl_pha == 4 && app.btl_act_que_tbl[0] == 1); k++) host.Run("frames 1");
		}
		Assert.Equal(1, app.btl_act_que_tbl[0]);
		Seen mon = Watch(host, () => app.btl_pha == 2);
		Assert.Equal("mon00(Clone)", mon.actor.name);
		Assert.True(mon.moved && mon.swelled && mon.aimed);
		Assert.True(mon.facings.Count > 2);
		// All is back: the monster at its place and size, the camera at the battle's default.
		Assert.Equal(Host.Vec(mon.pos), Host.Vec(mon.actor.transform.position));
		Assert.Equal(Host.Vec(mon.scale), Host.Vec(mon.actor.transform.localScale));
		Assert.Equal(Host.Vec(g.def_cam_pos), Host.Vec(g._cam));
		Assert.Equal(45f, g.field_of_view);
		// The attack, which fells the monster, to the result screen (19).
		foreach (string line in new[] { "frames 5", "tap 900 450", "frames 10", "tap 788 462", "frames 10", "tap 788 462" }) host.Run(line);
		Seen ply = Watch(host, () => app.btl_pha == 19);
		Assert.Equal("cha00(Clone)", ply.actor.name);
		Assert.True(ply.moved && ply.swelled && ply.aimed && ply.clip && ply.coloured);
		Assert.True(ply.facings.Count > 2);
		Assert.True(ply.cam_facings.Count > 2);
		Assert.Equal(1, ply.sounds);
		Assert.Equal(Host.Vec(g.def_cam_pos), Host.Vec(g._cam));
		host.Run("frames 60");
		Assert.Equal(0, g.req_efe_idx);
		foreach (string line in new[] { "tap 480 320", "frames 60", "tap 480 320", "frames 120" }) host.Run(line);
		Assert.Equal(13, app.gamPha);
	}

	// 攻撃の術 (Skill, right-hand column fourth; the enemy) in the visible enemy's battle, with the
	// battle effects setting on (Options' last page, its second row: sys_save[22]): its table effect
	// (104) takes the acting party member to the monster and swells it as the attack does, and the
	// enemy's end that follows plays its clip.
	[Fact]
	public void A_skill_plays_its_effect_with_the_acting_member()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		foreach (string line in new[] { "press Menu", "tap 338 277", "tap 578 219", "tap 920 320", "tap 920 320", "tap 653 308", "tap 653 308", "back", "back", "back" }) { host.Run(line); host.Run("frames 30"); }
		Assert.Equal(1, app.sys_save[22]);
		host.Run("tap 450 170");
		for (int i = 0; i < 600 && !(app.gamPha == 34 && app.btl_pha == 2); i++) host.Run("frames 1");
		foreach (string line in new[] { "frames 5", "tap 900 366", "frames 30", "tap 200 226", "frames 10", "tap 200 226", "frames 10", "tap 788 462", "frames 10", "tap 788 462" }) host.Run(line);
		Seen ply = Watch(host, () => app.btl_pha == 19);
		Assert.Equal(19, app.btl_pha);
		Assert.Equal("cha00(Clone)", ply.actor.name);
		Assert.True(ply.moved && ply.swelled && ply.clip);
	}
}
