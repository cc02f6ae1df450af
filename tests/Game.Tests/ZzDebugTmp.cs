using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;
public class ZzDebugTmp
{
	[Fact]
	public void Dbg()
	{
		Player.Reset();
		string save = Path.Combine(AppContext.BaseDirectory, "save");
		if (Directory.Exists(save)) Directory.Delete(save, true);
		Host host = new Host(TextWriter.Null);
		foreach (string line in File.ReadAllLines("/work/main/example/newgame.txt")) host.Run(line);
		var app = host.App;
		string s = "";
		for (int i = 0; i < 4; i++) s += $"chr{i} x{app.gchr_x[i]} y{app.gchr_y[i]} img{app.gchr_image_num[i]} flg{app.gchr_flg[i]:x} muki{app.gchr_muki[i]}\n";
		s += $"eveChrCnt {app.eveChrCnt} h1 {app.scr_hensu[1]} h15 {app.scr_hensu[15]} scr_idx {app.scr_idx} plyIdx {app.plyIdx} worpPosX {app.worpPosX} mapsize {app.map_size_x}x{app.map_size_y} scrmin {app.scr_min_x},{app.scr_min_y} max {app.scr_max_x},{app.scr_max_y} scr {app.scr_x},{app.scr_y}\n";
		s += $"atrWlk1 {app.atrWlk[1]} map[4][3] {app.map_data[4][3]} map[0][0] {app.map_data[0][0]} h0 {app.scr_hensu[0]} h3 {app.scr_hensu[3]} f36 {app.scr_flg[36]}\n";
		host.Run("hold RightArrow 20");
		host.Run("frames 10");
		s += $"after: x{app.gchr_x[0]} y{app.gchr_y[0]} joy {app.joy}\n";
		Assert.Fail(s);
	}
}
