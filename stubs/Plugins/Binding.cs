// Stand-in for the native plugin "Binding" (analytics, news window, inquiry, web pages, network and copy checks).
// No device or store is behind it: each call keeps what it was asked, so the host and tests can read it.
using System;
using System.Collections.Generic;

public static class Binding
{
	public static bool analytics_on;
	public static readonly List<string> analytics_sent = new List<string>();
	public static readonly List<string> pages_opened = new List<string>();
	public static readonly List<string> inquiries = new List<string>();
	public static bool news_open;
	public static int news_x, news_y;
	public static int plugin_depth;
	// Off unless the host sets it: the stand-in has no network.
	public static bool network_on;
	public static int xplay_on, xplay_keys;
	public static string version = "1.0.0";

	public static void analytics_create() { analytics_on = true; }
	public static void analytics_destroy() { analytics_on = false; }
	public static void analytics_send(string category, string action, string label, long value)
	{
		if (analytics_on) analytics_sent.Add(category + "," + action + "," + label + "," + value);
	}
	// Never reports a genuine copy: nonzero means the copy check failed.
	public static int crack_chk() { return 1; }
	public static int jump_web_page2(string url, string err_url)
	{
		pages_opened.Add(network_on ? url : err_url);
		return network_on ? 1 : 0;
	}
	public static bool netWorkCheck() { return network_on; }
	public static void news_req(int x, int y) { news_open = true; news_x = x; news_y = y; }
	public static void news_release() { news_open = false; }
	public static void news_release2() { news_open = false; }
	public static void otoiawase_req(string app_id) { inquiries.Add(app_id); }
	public static void priritec_plugin_reset() { plugin_depth++; }
	public static void priritec_plugin_end() { plugin_depth--; }
	public static int user_priritec_point = -1;
	public static void user_priritec_point_update(int points) { user_priritec_point = points; }
	public static string ver_str_get() { return version; }
	public static int xplay_chk() { return xplay_on; }
	public static int xplay_key_chk() { return xplay_keys; }
}
