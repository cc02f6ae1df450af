/*
 * Shows up to two description windows, each listing a JpnSetumeiWinTbl entry's title lines and
 * items with their percent chances. setSetumeiWinCtrl puts a window into a work slot,
 * procSetumeiWinCtrl draws both slots, and clearSetumeiWinCtrl or checkClearSetumeiWinCtrl empty
 * them. getSetumeiWinItem rolls each chance of an entry into result_battle_get_item, and
 * setResultSetumeiWinItem then gives the items that were won. getScrSelWakuX and getScrSelWakuW
 * give the horizontal room left between the two windows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public partial class gameSystem
{
	private SetumeiWinTbl[]	JpnSetumeiWinTbl						= {};
	private SetumeiWinTbl	battle_get_item;
	private SetumeiWinTbl	result_battle_get_item;
	private SetumeiWinCtrl[]	workSetumeiWinCtrl					= new SetumeiWinCtrl[2];
	//----------------------------------------------------
	// 説明
	//----------------------------------------------------
	private SetumeiWinTbl getSetumeiWinTbl(int num)
	{
		SetumeiWinTbl tbl = null;

		SetumeiWinTbl[] JpnTable = JpnSetumeiWinTbl;

		if(num>=0&&num<JpnTable.Length)
			tbl = JpnTable[num];

		return tbl;
	}
	private SetumeiWinTbl cloneSetumeiTbl(int num)
	{
		SetumeiWinTbl tbl = null;

		SetumeiWinTbl[] JpnTable = JpnSetumeiWinTbl;

		if(num>=0&&num<JpnTable.Length)
			tbl = JpnTable[num].CloneWinTbl();

		return tbl;
	}
	//----------------------------------------------------
	// 説明ウィンドウ
	//----------------------------------------------------
	private void initSetumeiWinCtrl(GameLib app)
	{
		for(int i=0;i<2;i++)
		{
			if(workSetumeiWinCtrl[i]==null)
				workSetumeiWinCtrl[i] = new SetumeiWinCtrl();
			if(workSetumeiWinCtrl[i]!=null)
				workSetumeiWinCtrl[i].init();
		}
	}
	// 説明ワークを取得(makeでウィンドウ表示していなければ空きワークを設定して返す)
	private SetumeiWinCtrl getClassSetumeiWinCtrl(GameLib app, int num,bool make)
	{
		int i,workNum = -1;
		SetumeiWinCtrl work;
		for(i=0;i<2;i++)
		{
			work = workSetumeiWinCtrl[i];
			if(work!=null)
			{
				// The slot already showing num wins even if an earlier slot is free. Otherwise,
				// with make set, the first free slot (num -1) is used.
				if(make && workNum==-1 && work.num==-1)
					workNum = i;
				else if(work.num==num)
				{
					workNum = i;
					break;
				}
			}
		}
		work = null;
		if(workNum!=-1)
			work = workSetumeiWinCtrl[workNum];
		return work;
	}
	// 説明ウィンドウを設定
	private void setSetumeiWinCtrl(GameLib app,int[] para,int cnt,int ofx=0)
	{
		// para[0] is the window number; fewer than two values are ignored.
		if(cnt>=2)
		{
			SetumeiWinCtrl work = getClassSetumeiWinCtrl(app,para[0],true);
			if(work!=null)
				work.set(para,cnt,ofx);
		}
	}
	// 説明ウィンドウを削除
	private void clearSetumeiWinCtrl(GameLib app,int num)
	{
		SetumeiWinCtrl work = getClassSetumeiWinCtrl(app, num,false);
		if(work!=null)
			work.clear();
	}
	
	// 説明ウィンドウをチェックして削除
	private void checkClearSetumeiWinCtrl(GameLib app)
	{
		SetumeiWinCtrl work;
		for(int i=0;i<2;i++)
		{
			work = workSetumeiWinCtrl[i];
			if(work!=null)
			{
				bool delFlg = false;
				// Only windows of type 0 are removed here.
				if(work.type==0)
					delFlg = true;
				if(delFlg)
					work.clear();
			}
		}
	}
	// 説明ウィンドウを処理
	private void procSetumeiWinCtrl(GameLib app)
	{
		SetumeiWinCtrl work;
		for(int i=0;i<2;i++)
		{
			work = workSetumeiWinCtrl[i];
			if(work!=null)
			{
				drawSetumeiWinCtrl(app,work);
			}
		}
	}

	//----------------------------------------------------
	// 結果
	//----------------------------------------------------
	private void getSetumeiWinItem(GameLib app, int item_tbl_no)
	{
		battle_get_item = null;
		battle_get_item = cloneSetumeiTbl(item_tbl_no);
		result_battle_get_item = null;
		result_battle_get_item = new SetumeiWinTbl();
		// 確率を作る
		int i,cnt = 0;
		for(i=0;i<8;i++)
		{
			int rnd = battle_get_item.rnd[i];
			// An item is won when a roll from 0 to 99 falls below its chance, so a chance of 30
			// succeeds for 30 of the 100 values. Won items are packed to the front with chance
			// 100.
			if(rnd>0 && srnd(app)%100 < rnd)
			{
				result_battle_get_item.rnd[cnt] = 100;
				result_battle_get_item.item[cnt] = battle_get_item.item[i];
				cnt++;
			}
		}
		// The slots left after the won items get chance 0, so setResultSetumeiWinItem skips them.
		for(;cnt<8;cnt++)
			result_battle_get_item.rnd[cnt] = 0;
	}
	
	// アイテムを入手
	private void setResultSetumeiWinItem(GameLib app)
	{
		int i;
		for(i=0;i<8;i++)
		{
			int rnd = result_battle_get_item.rnd[i];
			if(rnd>0)
			{
				item_chk(app,result_battle_get_item.item[i],1);
			}
		}
	}
	// 説明ウィンドウの描画	
	private void drawSetumeiWinCtrl(GameLib app, SetumeiWinCtrl wCtrl)
	{
		SetumeiWinTbl wTbl = getSetumeiWinTbl(wCtrl.num);
		if(wTbl!=null)
		{
			int i,col,wx,wy,ww,wh,old_f_siz,tofy,tady,iofy,iady;
			string[] item_nam_tbl = gameSystem.item_nam_tbl;
			old_f_siz = font_size;
			
			wx = wCtrl.x;
			wy = wCtrl.y;
			ww = wCtrl.w;
			wh = wCtrl.h;
			
			window_draw(app,wx,wy,ww,wh,1,5, 100);
			setFont(0,wCtrl.fsize-4);
			__setColor(app,wCtrl.tcol);
			
			tofy = wCtrl.tofy;
			tady = wCtrl.tady;
			for(i=0;i<wTbl.title.Length;i++)
			{
				drawString_sub(app, wTbl.title[i], wx+ww/2, wy+tofy, 1);
				tofy+=tady;
			}
			setFont(0,wCtrl.fsize-8);
			__setColor(app,wCtrl.fcol);
			
			iofy = wCtrl.iofy;
			iady = wCtrl.iady;
			for(i=0;i<wTbl.item.Length;i++)
			{
				col = wTbl.item[i];
				// Only item numbers 0-699 with a chance above 0 get a line. The "{0,3}%" format
				// pads to width 3, so 5 is drawn as "  5%", right-aligned to the window.
				if(col>=0&&col<700&&wTbl.rnd[i]>0)
				{
					string num = string.Format("{0,3}%",wTbl.rnd[i]);
					int sw = get_str_width(num);
					
					drawString_sub(app, item_nam_tbl[col], wx+KEY_DIR_12, wy+iofy, 0);
					drawString_sub(app, num, wx+ww-(sw+KEY_DIR_12), wy+iofy, 0);
					iofy+=iady;
				}
			}
			setFont(0,old_f_siz);
		}
	}
	//----------------------------------------------------
	// ヘルパー
	//----------------------------------------------------
	// 装備する場合の0番の説明ウィンドウの表示可能範囲
	private int getScrSelWakuX()
	{
		// 最低値は籠の左端
		int left = -screen_ofx;
		
		// 右隣の部分がきたら右側
		// 0
		if(workSetumeiWinCtrl!=null && workSetumeiWinCtrl.Length>=2)
		{
			SetumeiWinCtrl work = workSetumeiWinCtrl[0];
			if(work!=null && work.num!=-1)
			{
				// The room starts at the screen's left edge, or at the right edge of window 0 when
				// it is showing.
				if(left<work.x+work.w)
					left = work.x+work.w;
			}
		}
			
		return left;
	}
	// 装備する場合の0番の説明ウィンドウの表示可能幅と1番の説明ウィンドウ範囲を引いたもの
	private int getScrSelWakuW()
	{
		// 最高値は籠の左端
		int width = screen_width - screen_ofx - getScrSelWakuX();
		
		// 1
		if(workSetumeiWinCtrl!=null && workSetumeiWinCtrl.Length>=2)
		{
			SetumeiWinCtrl work = workSetumeiWinCtrl[1];
			if(work!=null && work.num!=-1)
			{
				int left = getScrSelWakuX();
				// When window 1 is showing, the room ends at its left edge. For example, window 0
				// at x 0 with width 300 and window 1 at x 900 give a width of 600.
				width= work.x - left;
			}
		}
			
		return width;
	}
}
