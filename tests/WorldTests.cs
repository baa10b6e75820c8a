using System;
using System.IO;
using Xunit;
using Xunit.Abstractions;

public class WorldTests : IDisposable
{
	readonly string save = Play.NewSaveFolder();
	readonly Host host;
	readonly ITestOutputHelper o;

	public WorldTests(ITestOutputHelper o)
	{
		this.o = o;
		host = new Host(save);
		Play.FirstRunToTitle(host);
		host.Run(30);
		Assert.True(Play.NewGameToField(host));
		host.Run(10);
	}

	public void Dispose()
	{
		if (Directory.Exists(save))
			Directory.Delete(save, true);
	}

	gameSystem.GameLib App => host.App;

	void TapCell(int cx, int cy, int frames = 40)
	{
		host.Tap(cx * 60 + 30 - App.scr_x, cy * 60 + 30 - App.scr_y);
		host.Run(frames);
	}
	string Pos => $"({App.gchr_x[App.plyIdx]},{App.gchr_y[App.plyIdx]}) pha {App.gamPha} map {App.mapNum}";

	[Fact]
	public void ProbeWarp()
	{
		TapCell(12, 10);
		o.WriteLine(Pos);
		var gs = typeof(gameSystem).GetField("GSYS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		System.Func<string, object> F = n => gs.GetType().GetField(n, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).GetValue(gs);
		o.WriteLine($"scr {App.scr_x},{App.scr_y} now {App.scr_now_x},{App.scr_now_y} view {App.view_x},{App.view_y}");
		host.Tap(16 * 60 + 30 - App.scr_x, 16 * 60 + 30 - App.scr_y);
		for (int i = 0; i < 60; i++) { host.Run(1); o.WriteLine(Pos + $" next {App.ply_next_pos_x},{App.ply_next_pos_y} disp {App.ply_next_pos_disp_x},{App.ply_next_pos_disp_y} talk {App.ply_next_talk_id} route {F("route_pos")}/{F("route_cnt")} goal {F("route_gx")},{F("route_gy")} chr {F("route_chr")} last {F("route_last_x")},{F("route_last_y")}"); }
	}

	[Fact]
	public void ProbeNpc()
	{
		TapCell(6, 12, 0);
		var gs = typeof(gameSystem).GetField("GSYS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		System.Func<string, object> F = n => gs.GetType().GetField(n, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).GetValue(gs);
		for (int i = 0; i < 40; i++) { host.Run(1); o.WriteLine(Pos + $" next {App.ply_next_pos_x},{App.ply_next_pos_y} disp {App.ply_next_pos_disp_x},{App.ply_next_pos_disp_y} route {F("route_pos")}/{F("route_cnt")} goal {F("route_gx")},{F("route_gy")} s {F("route_sx")},{F("route_sy")} last {F("route_last_x")},{F("route_last_y")} scr {App.scr_x}"); }
	}

	[Fact]
	public void ProbeTiles()
	{
		var g = host.Game;
		o.WriteLine($"atrWlk1 {App.atrWlk[1]}");
		for (int y = 8; y < 19; y++) { string l = ""; for (int x = 5; x < 20; x++) l += $"{g.map_hit_get(App, App.plyIdx, x, y)}/{App.map_dat_height[x][y]} "; o.WriteLine(l); }
		for (int i = 0; i < App.eveChrCnt; i++) o.WriteLine($"chr {i} flg {App.gchr_flg[i]} at {App.gchr_x[i]},{App.gchr_y[i]} type {App.gchr_char_type[i]} move {App.gchr_move_type[i]} img {App.gchr_image_num[i]}");
		for (int i = 0; i < App.worp_chr_cnt; i++) o.WriteLine($"worp {i} flg {App.worp_flg[i]} at {App.worp_x[i]},{App.worp_y[i]}");
	}

	[Fact]
	public void TheMiniMapOpensTheWholeMap()
	{
		long[] mini = Play.KeyArea(14);
		Assert.NotNull(mini);
		Assert.Equal(0, App.map_full_flg);
		Assert.True(Play.TapKey(host, 14));
		host.Run(5);
		o.WriteLine($"full {App.map_full_flg} " + Pos);
		long[] a = Play.KeyArea(14); o.WriteLine($"{a[0]},{a[1]},{a[2]},{a[3]}");
		Assert.True(Play.TapKey(host, 14));
		host.Run(5);
		o.WriteLine($"full {App.map_full_flg} " + Pos);
	}

	[Fact]
	public void Probe()
	{
		for (int k = 0; k < 64; k++) { var a = Play.KeyArea(k); if (a != null) o.WriteLine($"key {k}: {a[0]},{a[1]},{a[2]},{a[3]}"); }
		o.WriteLine($"sys_save65={App.sys_save[65]} full={App.map_full_flg} mapsize={App.map_size_x} cel={App.map_cel_size} scr {App.scr_min_x},{App.scr_max_x}");
	}
}
