/*
 * Gathers item numbers from the script into itemNumTbxTbl, keeping at most USER_KEY_BUTTON_MAX of
 * them. makeItemNumTbxTbl starts at the script position held in scr_hensu[KEY_DIR_1] and stops
 * when no further code 255 is found. It reads an item from the data after a code 236 only when the
 * byte found after the 255 equals KEY_DIR_SC_DN. getItemNumScrData turns an id and offset into an
 * item number, with id 5 mapped to 10000.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	private int[]	itemNumTbxTbl						= new int[64];
	private int	itemNumTbxTblMax;
	//----------------------------------------------
	// テキストボックスの初期化
	//----------------------------------------------
	// 初期化処理(スクリプト開始時）
	private void initTbxPicChange(GameLib app)
	{
		clearTbxPicChange();
	}
	private void clearTbxPicChange()
	{
		// Clears only the part that makeItemNumTbxTbl can fill.
		for(int i=0;i<USER_KEY_BUTTON_MAX;i++)
		{
			itemNumTbxTbl[i] = 0;
		}
		itemNumTbxTblMax = 0;
	}
	private void makeItemNumTbxTbl(GameLib app)
	{
		int a,getKey,t;
		t = 0;
		// 中身がなくなるまで
		a = app.scr_hensu[KEY_DIR_1]&0xFFFF;
		while(true)
		{
			a = getIdxScrCode(app,a,255);//If直後
			if(a==-1)
				break;
			getKey = get_byte_code(app,a);
			// GOTO
			if(getKey== KEY_DIR_SC_DN)
			{
				// アドレス取得
				a = getIdxScrCode(app,a,236);
				if(a==-1)
					break;
				// Past the limit, later items are dropped but the scan still runs to the end of
				// the script.
				if(t<USER_KEY_BUTTON_MAX)
				{
					int num = getItemNumScrData(app,a);
					itemNumTbxTbl[t] = num;
					t++;
					itemNumTbxTblMax = t;
				}
			}
		}
	}
	// アイテムNoを取得
	private int getItemNumScrData(GameLib app,int scrIdx)
	{
		int num;
		int id = get_byte_code(app, scrIdx);
		int n = get_byte_code(app, scrIdx + 1);
		int soubiFlg = get_byte_code(app, scrIdx + 2);
		
		if(id == 5)	// 特防
		{
			num = 10000;
		}
		else
			num = item_base_tbl[id]+n;
		return num;
	}
}
