/*
 * Keeps a screen counted as "still closing" for a set number of frames after it closes (10 by
 * default). checkHideScrWindow marks the screen open, setHideScrWindow starts the countdown only
 * if that mark is set, and procHideScrWindow counts down once per call while isHideScrWindow
 * reports a count above 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	private int	cntTimeHideScrWindow;
	private bool	isSetTimeHideScrWindow;
	private int	maxTimeHideScrWindow;
	//----------------------------------------------
	// 画画を開いているかを確認
	//----------------------------------------------
	private void initHideScrWindow()
	{
		clearHideScrWindow();
		setMaxTimeHideScrWindow(10);
	}
	// 消す処理
	private void clearHideScrWindow()
	{
		cntTimeHideScrWindow = 0;
		isSetTimeHideScrWindow=false;
	}
	// 消える時間の設定
	private void setMaxTimeHideScrWindow(int max)
	{
		maxTimeHideScrWindow = max;
	}
	// 画面が開いているかチェック
	private void checkHideScrWindow()
	{
		// 開けた時に消える
		if(!isSetTimeHideScrWindow)
			isSetTimeHideScrWindow=true;
	}
	// 画面を閉じたら
	private void setHideScrWindow()
	{
		// A maximum of 0 or less turns the delay off and clears any count.
		if(maxTimeHideScrWindow>0)
		{
			if(isSetTimeHideScrWindow)
			{	
				cntTimeHideScrWindow = maxTimeHideScrWindow;
				isSetTimeHideScrWindow=false;
			}
		}
		else
			clearHideScrWindow();
	}
	// 画面が閉じきっていないかどうか
	private bool isHideScrWindow()
	{
		return cntTimeHideScrWindow>0;
	}
	// 時間の計算
	private void procHideScrWindow()
	{
		if(maxTimeHideScrWindow>0 &&cntTimeHideScrWindow>0)
		{
			cntTimeHideScrWindow--;
		}
	}
}
