// Stand-in for the native web view (ranking pages) behind GSys.webView*.
// Nothing is shown: it keeps the page asked for, its margins, whether it is open and how far it is paged.
public static class WebView
{
	public static bool open;
	public static string url;
	// Device pixels left free around the view.
	public static int margin_left, margin_top, margin_right, margin_bottom;
	// Pages scrolled down from the top of the page.
	public static int page;

	public static void show(string page_url, int ml, int mt, int mr, int mb)
	{
		url = page_url;
		margin_left = ml;
		margin_top = mt;
		margin_right = mr;
		margin_bottom = mb;
		page = 0;
		open = true;
	}

	public static void close()
	{
		open = false;
	}

	public static void page_up()
	{
		if (open && page > 0) page--;
	}

	public static void page_down()
	{
		if (open) page++;
	}
}
