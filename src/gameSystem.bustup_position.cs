/*
 * Remembers which bust-up slot each character was placed in, so a character shown again goes back
 * to the same slot. charBusupPosion keeps one remembered slot per character number (-1 for none),
 * and updateBustupPosion keeps a fallback slot taken from the last position set.
 * changeBustupPosition reads a position code from a script string and turns it into a slot, with
 * getBustupPosition finding where a character is shown in app.bupImg or giving it a free slot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	private int[]	charBusupPosion						= new int[100];	// by character number, two decimal digits in changeBustupPosition
	private int	updateBustupPosion;
	//----------------------------------------------
	//----------------------------------------------
	// バストアップの画像番号の初期化
	private void initBustupPosition(GameLib app)
	{
		clearUpdateBustupPosition();
	

	}
	// キャラが消えたら
	private void clearCharBustupPosition(int chrNum)
	{
		// -1 marks "no remembered slot"; chrNum must lie in 0-99 to index the array.
		charBusupPosion[chrNum] = -1;
	}
	// バストアップの画像番号の初期化
	private void clearUpdateBustupPosition()
	{
		for(int i=0;i<charBusupPosion.Length;i++)
			clearCharBustupPosition(i);
		updateBustupPosion = -1;
	}
	// バストアップの画像番号に設定
	private void setUpdateBustupPosition(GameLib app,int chrNum,int pos)
	{
		charBusupPosion[chrNum] = pos;
		// 初回のポジションは１以上の奇数を設定し
		if(pos>0)
		{
			// それ以外のポジションは偶数
			int numBustup = 1 + ((pos-1+1)%2);
			updateBustupPosion = numBustup;
		}
	}
	// キャラのバストアップの画像番号が存在するか
	private int getUpdateBustupPosition(GameLib app,int chrNum)
	{
		int pos;
		if(charBusupPosion[chrNum]!=-1)
			pos = charBusupPosion[chrNum];
		else
		{
			// With no memory, the character takes the fallback (2 while none is set) and keeps it
			// from then on.
			pos = (updateBustupPosion>0)?updateBustupPosion:2;
			setUpdateBustupPosition(app,chrNum,pos);
		}
		return pos;
	}
	// 指定の番号が使用できるか
	private bool isUseCharBustupPosition(int chrNum,int pos)
	{
		bool useFlg=false;
		// Usable when the character already holds pos, or when no character at all remembers pos.
		if(charBusupPosion[chrNum]==pos)
			useFlg = true;
		else
		{
			useFlg = true;
			for(int i=0;i<charBusupPosion.Length;i++)
			{
				if(charBusupPosion[i]==pos)
				{
					useFlg = false;
					break;
				}
			}
		}
		return useFlg;
	}
	// キャラのバストアップの画像番号が存在するか
	private int getBustupPosition(GameLib app,int chrNum,bool make)
	{
		int i;
		int getPos = -1;
		int noUsePos,usePos;
		noUsePos = usePos = -1;
		// Scans from the last slot down to 1, so slot 0 is never chosen. noUsePos ends as the
		// highest empty slot, usePos as the highest empty slot no other character remembers, and a
		// slot already showing chrNum ends the scan.
		for(i=app.bupImg.Length-1;i>=1;i--)
		{
			// 空きポジションを使用可能に
			if(noUsePos==-1 && app.bupImg[i]==0)
				noUsePos = i;
			
			// からっぽの指定番号の場合
			if(usePos==-1 && app.bupImg[i]==0)
			{
				if(isUseCharBustupPosition(chrNum,i))
					usePos = i;
			}
			// キャラと同じ番号の場合
			else if(app.bupImg[i]==chrNum)
			{
				getPos = i;
				break;
			}
		}
		// makeであり、設定が見つからない場合
		if(make && getPos==-1)
		{
			// 空き位置を使えるのか
			if(usePos!=-1)
			{
				// 記憶されている位置を使えるか
				if(charBusupPosion[chrNum]!=-1)
					getPos = charBusupPosion[chrNum];
				else
				{
					// A free slot exists but the character has no memory, so it takes the highest
					// free slot nobody remembers and keeps it.
					getPos = usePos;
					// 空き位置をキャラに設定
					setUpdateBustupPosition(app,chrNum,getPos);
				}
			}
			else if(noUsePos!=-1)
			{
				// Every free slot is remembered by someone, so the highest free slot is taken
				// anyway.
				getPos = noUsePos;
				// 空き位置をキャラに設定
				setUpdateBustupPosition(app,chrNum,getPos);
			}
			else
			{
				// No slot is empty, so the remembered or fallback slot is returned even though it
				// is already showing someone.
				getPos = getUpdateBustupPosition(app,chrNum);
			}
		}
		return getPos;
	}
	
	// 表示位置から置き換える番号
	private void changeBustupPosition(GameLib app,string str, int idx,ref int pos, ref int chr)
	{
		int[] tbl = new int[]{0,4,7};
		char ch = str[idx];
		chr = int.Parse(str.Substring(idx+1,2));
		pos = -1;
		// 数字
		if(ch >= '0' && ch <= '9')
		{
			pos = ch-KEY_DIR_SHARP;
			// 主人公の場所指定ならクリア
			if(pos==3 && chr==0 && updateBustupPosion!=-1)
				clearUpdateBustupPosition();
		}
		// 名前から取る
		else if(ch=='w')
		{
			// Looks up without giving a slot. If the character is shown, its memory is dropped and
			// chr comes back as 0; otherwise pos stays -1.
			pos = getBustupPosition(app,chr,false);
			// 指定位置にいたら
			if(pos!=-1)
			{
				// キャラの記憶を削除
				clearCharBustupPosition(chr);
				// キャラがいる
				if(app.bupImg[pos]==chr)
					chr = 0;
			}
		}
		// a～c(0～3)3つまで
		else
		{
			// Only the length 3 of tbl is used: the letter's distance from KEY_ALL_WORK_IDX, taken
			// modulo 3, is added to the character's slot.
			int num = (ch-KEY_ALL_WORK_IDX) % tbl.Length;
			pos = getBustupPosition(app,chr,true);
			pos = pos+num;
		}
	}
	
}
