/*
 * The start and the frame loop: Unity's callbacks on the game object that carries gameSystem (the
 * main camera's object, whose Camera is `camera`). Awake wires the globals and creates the state,
 * Start runs the init methods in their order, Update hands this frame's input to the game, draws
 * the frame through paint_sub and the request layer, and frees what the frame flagged.
 */
using System;
using System.IO;
using UnityEngine;

public partial class gameSystem : MonoBehaviour
{
	private void Awake()
	{
		Glb.Wk.game_system = this;
		Glb.Wk.main_camear = camera;
		GSYS = new GSys(this);

		gameLibWork = new GameLib();
		// Save-slot summaries: columns up to 113 + 5 (save_item_make), a name per party member.
		for (int i = 0; i < gameLibWork.sav_tmp_dat.Length; i++)
		{
			gameLibWork.sav_tmp_dat[i] = new short[119];
			gameLibWork.sav_tmp_dat_name[i] = new string[6];
		}
		shared_data = new SHARED_DATA();
		for (int i = 0; i < shared_data.key_disp_ofs.Length; i++)
		{
			shared_data.key_disp_ofs[i] = new KeyOfs();
		}
		// Image slots start empty (-1).
		img_load_type = new sbyte[shared_data.all_img.Length];
		for (int i = 0; i < shared_data.all_img.Length; i++)
		{
			shared_data.all_img[i] = -1;
		}
		gameWork = new GameWork();
		_sys_katamuki = new KATAMUKI();
		_sys_now_katamuki = new KATAMUKI();
		_katamuki_key_work = new KATAMUKI_KEY();

		// A 960x640 layout shown without letterbox offsets.
		screen_ofx = 0;
		screen_ofy = 0;
		screen_width = 960 + screen_ofx * 2;
		screen_height = 640 + screen_ofy * 2;
		japan = true;
		mem_path = Path.Combine(AppContext.BaseDirectory, "save") + Path.DirectorySeparatorChar;
		Directory.CreateDirectory(mem_path);
		for (int i = 0; i < key_idx_flg_tbl.Length; i++)
		{
			key_idx_flg_tbl[i] = 1L << i;
		}
	}

	private void Start()
	{
		g2d_init(960, 640);
		g3d_init();
		font_init();
		sjis_tbl_set();
		sys_key_init(screen_width, screen_height);
		gctrl_mem_init(gameLibWork);
		menu_init();
		analytics_init();
		game_center_ctrl_init(gameLibWork);
		notify_ctrl_init();
		news_window_init();
		image_set_tbl(14);
		// The copy check: the title and the item lists read the flag it gives.
		shared_data.crack_flg = crack_chk();
	}

	private void Update()
	{
		GameLib app = gameLibWork;

		touch_input_set();
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			onKeyEventBack(0);
		}
		// The device's menu key (Android): the field asks for it through menuKeyChk.
		if (Input.GetKeyDown(KeyCode.Menu))
		{
			onKeyEventMenu();
		}
		sys_touch_ctrl();
		// The map loader (Unity ran it as a coroutine) while phase 11/12 or game_end_chk ask for it.
		map_load_ctrl(app);
		// Every key rectangle is marked for release; the ones this frame's draw registers again
		// are kept, the rest released after it (sys_key_req_sub -2 / -3).
		sys_key_req(-2, 0, 0, 0, 0, 0, 0);

		req_init();
		g2d_req_init(layer_zoom[1]);
		// onKeyEventBack asks for the quit dialog with 1; the dialog takes it from 2 on.
		if (app.game_end_flg == 1)
		{
			app.game_end_flg = 2;
		}
		if (app.game_end_flg >= 2)
		{
			key_proc(app);
			draw_end_dialog(app);
		}
		else
		{
			paint_sub(app);
		}
		sys_key_req(-3, 0, 0, 0, 0, 0, 0);
		// not_flip_cnt holds the keys off for that many frames (key_proc clears them while it is
		// set; effects, messages and menus set it to 1-3); nothing in the game counts it down.
		if (app.not_flip_cnt > 0)
		{
			app.not_flip_cnt--;
		}
		notify_ctrl();
		req_flush(0);
		req_end();
		sys_key_ctrl_end();
		sys_key_time_chk();
		release_flagged();
	}

	// Queues this frame's touches for sys_touch_ctrl, in layout coordinates: 0 press, 1 drag,
	// 2 release.
	private void touch_input_set()
	{
		int buf = sys_touch_swap;
		// touch_posi_ctrl lets held keys go after two frames without touches.
		sys_key_old_cnt = Input.touchCount;
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			int kind = touch.phase == TouchPhase.Began ? 0 : (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) ? 2 : 1;
			touch_queue_add(buf, kind, touch.position.x, touch.position.y);
		}
	}

	private void touch_queue_add(int buf, int kind, float px, float py)
	{
		int n = sys_touch_on_cnt[buf];
		if (n >= sys_touch_on_buff.GetLength(1)) return;
		int x = (int)((px - view_x) / view_scale) - screen_ofx;
		int y = (int)((camera.pixelHeight - py - view_y) / view_scale) - screen_ofy;
		sys_touch_on_buff[buf, n, 0] = kind;
		sys_touch_on_buff[buf, n, 1] = x;
		sys_touch_on_buff[buf, n, 2] = y;
		sys_touch_on_cnt[buf] = n + 1;
		// A press is the touch and its first point (drag_ctrl, page_window_touch_ctrl); a release ends
		// the touch and leaves its point in last_touch_pos (the field's and the menus' flicks read it).
		if (kind == 0)
		{
			touch_pos_x[0] = first_touch_pos_x[0] = x;
			touch_pos_y[0] = first_touch_pos_y[0] = y;
			last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
		}
		else if (kind == 2)
		{
			last_touch_pos_x[0] = x;
			last_touch_pos_y[0] = y;
			touch_pos_x[0] = touch_pos_y[0] = -1;
		}
	}

	// Destroys the objects and textures that deleteGameObjectRec / deleteTexRec flagged, and
	// unloads resources when the code asked for it.
	private void release_flagged()
	{
		for (int i = 0; i < cobj_data_del_flg.Length; i++)
		{
			if (cobj_data_del_flg[i])
			{
				Destroy(GSYS.cobj_data_obj[i]);
				GSYS.cobj_data_obj[i] = null;
				GSYS.keep_read_fbx_name[i] = "\0";
				cobj_data_del_flg[i] = false;
			}
		}
		for (int i = 0; i < cobj_tex_del_flg.Length; i++)
		{
			if (cobj_tex_del_flg[i])
			{
				Destroy(tex_tbl[i]);
				tex_tbl[i] = null;
				cobj_tex_del_flg[i] = false;
			}
		}
		if (GSYS.res_unload_req_flg != 0)
		{
			GSYS.res_unload_req_flg = 0;
			Resources.UnloadUnusedAssets();
		}
	}
}
