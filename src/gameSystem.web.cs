///////////////////////////////////////////////////////////////////////////////
//ランキング等Web表示
//
///////////////////////////////////////////////////////////////////////////////
public partial class gameSystem {

    /// <summary>
    /// Both paging methods only forward to GSYS and keep no state of their own here.
    /// </summary>
    void web_view_pageUp()
    {
        GSYS.webViewPageUp();
    }
    void web_view_pageDown()
    {
        GSYS.webViewPageDown();
    }
}
