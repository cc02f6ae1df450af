///////////////////////////////////////////////////////////////////////////////
//Analytics
//
///////////////////////////////////////////////////////////////////////////////
public partial class gameSystem {
	private int	analytics_item_cnt;
	private int[]	analytics_item_req_idx				= new int[45];
	private int[]	analytics_item_req_val				= new int[45];
	private int[][]	analytics_item_send_idx_tbl			= {};
	// Placeholder rows (category, action, label) until the analytics events have their names.
	private string[][]	analytics_send_str = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new string[] { "", "", "" }, KEY_DIR_31));
	private sbyte[][]	analytics_option_mem					= new sbyte[1][];	// one row per opt_chg_chk_tbl row
	private int[][]	opt_chg_chk_tbl = { new int[] { -1 } };	// the end mark alone: no option is tracked yet

	//アイテム計測リクエスト初期化
	void analytics_item_init()
	{
		// Clears every pending item slot to index -1 and value 0 and empties the list.
		// analytics_item_send also runs this reset after flushing.
		for (int i=0; i<KEY_DIR_31; i++) {
			analytics_item_req_idx[i] = -1;
			analytics_item_req_val[i] = 0;
		}
		analytics_item_cnt = 0;
	}
	
	//アイテム計測リクエストテーブルを引いて送信indexを得る
	int analytics_item_send_idx_tbl_idx_get(int num, int base_cnt)
	{
		int ret = -1;
		
		// Finds the first kakin_item_para row whose column 2 equals num and column 3 equals
		// base_cnt. Only rows flagged 1 in column 1 of the send table qualify, and the scan stops
		// at a send row starting with -1.
		for (int i=0; (analytics_item_send_idx_tbl[i][0]!=-1) && (i<kakin_item_para.GetLength(0)); i++) {
			int bpara_num = kakin_item_para[i, 2];
			int bpara_cnt = kakin_item_para[i, 3];
			if ((bpara_num==num) && (bpara_cnt==base_cnt) && (analytics_item_send_idx_tbl[i][1]==1)) {	//購入元としてのみ使用
				ret = i;
				break;
			}
		}
		return ret;
	}
	//アイテム計測リクエスト設定
	void analytics_item_req(int num, int cnt, int base_cnt)
	{
		int i;
		
		//引数から送信indexを得る
		int idx = analytics_item_send_idx_tbl_idx_get(num, base_cnt);
		if (idx != -1) {
			int send_idx = analytics_item_send_idx_tbl[idx][0];
			// The rate is the matched row's base count, so purchases are reported in bundles: with
			// base_cnt 10 and cnt 30, the slot gains 3.
			int rate = kakin_item_para[idx, 3];
			if (send_idx!=-1) {
				//送信リクエスト中か
				idx = -1;
				// Requests for the same send index share one slot, so repeated purchases add up. A
				// new index takes the next free slot; once all KEY_DIR_31 slots are used, further
				// new indices are dropped.
				for (i=0; i<analytics_item_cnt; i++) {
					if (analytics_item_req_idx[i]==send_idx) {
						idx = i;
						break;
					}
				}
				if (idx==-1) {
					idx = analytics_item_cnt;
					if (idx<KEY_DIR_31) {
						analytics_item_req_idx[idx] = send_idx;
						analytics_item_req_val[idx] = 0;
						analytics_item_cnt++;
					}
				}
				
				//送信リクエストに加算
				if (idx<KEY_DIR_31) {
					if (rate>1) {
						cnt = cnt/rate;
					}
					analytics_item_req_val[idx] += cnt;
				}
			}
		}
	}
	//アイテム計測リクエスト送信
	void analytics_item_send(gameSystem.GameLib app)
	{
		int i;
		int send_idx,val;
	
		// Sends one event per pending slot with its summed value, then clears the slots so each
		// purchase is sent only once.
		for (i=0; i<analytics_item_cnt; i++) {
			send_idx = analytics_item_req_idx[i];
			val = analytics_item_req_val[i];
			analytics_send_idx(app, send_idx, val);
		}
		analytics_item_init();
	}
	
	//重要ポイント送信
	void analytics_check_point(gameSystem.GameLib app, int idx)
	{
		switch (idx) {
		case 0:	//ゲームクリア
			// sys_save[KEY_DIR_14] picks one of four events: 2, 3 and 0 each have their own index,
			// and any other value falls to KEY_DIR_20.
			if (app.sys_save[KEY_DIR_14]==2) {
				analytics_send_idx(app, KEY_DIR_17, 1);
			} else if (app.sys_save[KEY_DIR_14]==3) {
				analytics_send_idx(app, KEY_DIR_18, 1);
			} else if (app.sys_save[KEY_DIR_14]==0) {
				analytics_send_idx(app, KEY_DIR_19, 1);
			} else {
				analytics_send_idx(app, KEY_DIR_20, 1);
			}
			break;
		default:
			break;
		}
	}
	
	//クエストの進行スパート数を得る（８番以降は2倍）
	int get_story_quest_num(gameSystem.GameLib app)
	{
		int i;
		int ret = 0;
		
		set_quest_list(app, 0);
		int top_quest_no = get_top_quest_no(app);
		if (top_quest_no>=0) {
			int quest_code = app.have_item_list[top_quest_no];
			// Returns the 1-based position of the top quest's code in quest_narabi_tbl, so index 4
			// gives 5. It returns 0 when there is no top quest or the code is not listed.
			for (i=0; i<quest_narabi_tbl.Length; i++) {
				if (quest_narabi_tbl[i]==quest_code) {
					ret = i+1;
					break;
				}
			}
		}
		return ret;
	}

	//遊び方変更時
	void analytics_gameLV_change(gameSystem.GameLib app, int lv, int num, int mode)
	{
		int i;
		int[][] lv_tbl = {
							new int[]{KEY_DIR_21,-1,KEY_DIR_22,-1},
							new int[]{KEY_DIR_23,-1,KEY_DIR_24,-1}
						};
		
		i = -1;
		// Rows are modes and columns are levels. Out-of-range values send nothing, and so do the
		// -1 cells at levels 1 and 3.
		if ((mode>=0) && (mode<lv_tbl.Length)) {
			if ((lv>=0) && (lv<lv_tbl[mode].Length)) {
				i = lv_tbl[mode][lv];
			}
		}
		if ((i>=0) && (i<KEY_DIR_31)) {
			analytics_send_idx(app, i, 1);
		}
	}

	///////////////////

	//オプション変更判定初期化
	void analytics_option_change_chk_init()
	{
		for (int i=0; i<opt_chg_chk_tbl.Length; i++) {
			analytics_option_mem[i] = new sbyte[2];
		}
	}
	//オプション変更判定スタート
	void analytics_option_change_chk_start(gameSystem.GameLib app)
	{
		// Must run before analytics_option_change_chk_exec, which compares current sys_save values
		// to this snapshot. Slot columns holding -1 are not captured.
		for (int i=0; opt_chg_chk_tbl[i][0]!=-1; i++) {
			for (int j=0; j<2; j++) {
				int save_num = opt_chg_chk_tbl[i][j];
				if (save_num!=-1) {
					analytics_option_mem[i][j] = app.sys_save[save_num];
				}
			}
		}
	}
	//オプション変更判定
	void analytics_option_change_chk_exec(gameSystem.GameLib app)
	{
		for (int i=0; opt_chg_chk_tbl[i][0]!=-1; i++) {
			bool chg_chk = false;
			
			// Column 2 decides when a change counts: 1 only if the new value is nonzero, 2 only if
			// it became zero, anything else on any change. Column 3 is the event index, sent once
			// per row even when both slots changed.
			int cond = opt_chg_chk_tbl[i][2];
			
			//値が異なるかチェック
			for (int j=0; j<2; j++) {
				int save_num = opt_chg_chk_tbl[i][j];
				if ((save_num!=-1) && (analytics_option_mem[i][j]!=app.sys_save[save_num])) {
					switch (cond) {
					case 1:	//変更後の値が有効
						if (app.sys_save[save_num]!=0) {
							chg_chk = true;
						}
						break;
					case 2:	//変更後の値が無効
						if (app.sys_save[save_num]==0) {
							chg_chk = true;
						}
						break;
					default:
						chg_chk = true;
						break;
					}
				}
			}
			
			//指定の値が異なれば送信
			if (chg_chk) {
				int idx = opt_chg_chk_tbl[i][3];
				analytics_send_idx(app, idx, 1);
			}
		}
	}
	
	//マーケット送信インターフェース
	void analytics_init()
	{
		analytics_option_change_chk_init();
	}
	//ON
	void analytics_on()
	{
		Binding.analytics_create();
	}
	//OFF
	void analytics_off()
	{
		Binding.analytics_destroy();
	}
	//設定変更
	void analytics_setting(gameSystem.GameLib app)
	{
		// The same sys_save[KEY_DIR_SHARP] flag also gates every send in analytics_send, so
		// switching it off stops events as well.
		if (app.sys_save[KEY_DIR_SHARP]!=0) {
			analytics_on();
		} else {
			analytics_off();
		}
	}
	//送信
	void analytics_send_idx(gameSystem.GameLib app, int idx, long value)
	{
		if ((idx>=0) && (idx<KEY_DIR_31)) {
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], analytics_send_str[idx][2], value);
		}
	}
	void analytics_send_idx(gameSystem.GameLib app, int idx, string label, long value)
	{
		if ((idx>=0) && (idx<KEY_DIR_31)) {
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], label, value);
		}
	}
	void analytics_send_idx_label_num(gameSystem.GameLib app, int idx, long value, int num)
	{
		if ((idx>=0) && (idx<KEY_DIR_31)) {
			// The table's label is used as a format string, so num fills its placeholder.
			string s = string.Format(analytics_send_str[idx][2], num);
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], s, value);
		}
	}
	void analytics_send(gameSystem.GameLib app, string category, string action, string label, long value)
	{
		if (app.sys_save[KEY_DIR_SHARP]!=0) {
			Binding.analytics_send(category, action, label, value);
		}
	}
}
