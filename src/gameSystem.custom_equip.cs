/*
 * Runs the equipment crafting screen, where a chosen weapon (numbered from 100) or armour (from
 * 354) is shown with what it can be made into, following custom_wep_tbl or custom_amr_tbl; a
 * rebirth is encoded as 10000 + item. setupCustomEquip records the source item and fills
 * nowCtrlCustomEquip, which the button and drawing helpers read. calcCustomEquip then takes the
 * materials, writes the new item into app.scr_hensu and raises attack and slot levels on the
 * weapon's parameter block. Weapon list entries are packed shorts at scr_hensu[1700+i]; equipped
 * items sit at 514 or 522 plus the character, and their parameter blocks at 1694 plus the
 * character.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Set by setReturnPhaCustom and acted on by procPhaCustom after the menu has run.
	/// </summary>
	private bool	isReturnPhaCustom;
	private int	memShopMenu_gamPha;
	private int	memShopMenu_mnuFlg;
	private int	memShopMenu_num;
	private int	memShopMenu_shop_no;
	/// <summary>
	/// Entry of the item on button 0. Its baseNum (100 or 354) tells weapon from armour for nearly
	/// every helper here.
	/// </summary>
	private CustomEquip	nowCtrlCustomEquip;
	/// <summary>
	/// Attack level the source weapon already has; the button labels add it to the made item's
	/// level.
	/// </summary>
	private int	selSourceAtkLv;
	private int	selSourceCharNum;
	private int	selSourceItemNum;
	/// <summary>
	/// Source list entry: below 150 a weapon list slot, 150 plus a character for an equipped
	/// weapon, 9990 plus a character for an equipped armour, otherwise the armour's item number.
	/// </summary>
	private int	selSourceListNum;
	// 錬成表: an entry per weapon (source = item - 100) or armour (item - 354) with what it becomes;
	// a second entry with rebirth set gives its rebirth. Materials per made item (10000 + item for
	// a rebirth).
	private CustomEquip[]	custom_wep_tbl						= { new CustomEquip(0, 1), new CustomEquip(1, -1) };	// placeholder: weapon 100 (the map script's) is made into weapon 101, which is made into nothing
	private CustomEquip[]	custom_amr_tbl						= {};
	private CustomMaterial[]	custom_material_tbl					= { new CustomMaterial(101, 1, 1, -1, 0, -1, 0) };	// placeholder: weapon 101 takes one of item 1 (the map script's healing item, the only other item held)
	//----------------------------------------------------
	// レベルアップ
	//----------------------------------------------------
	private int getAtkLvCustomEquip(GameLib app, int source,int dest,int addLv)
	{
		// Gives the attack level the made item will carry. It needs nowCtrlCustomEquip to be set,
		// and it returns 0 for armour and for items not in the table.
		CustomEquip tblSource = getClassSourceCustomEquip(dest);
		if(tblSource==null)
			return 0;
		int baseNum = nowCtrlCustomEquip.baseNum;
		int calcDest = dest;
		int calcSource = source;
		if(tblSource.rebirth!=-1)
		{
			CustomEquip tblDest = getClassDestCustomEquip(dest);
			if(tblDest==null)
				return 0;
			// For a rebirth, calcDest is the item being reborn and calcSource the item it becomes.
			calcDest = tblDest.source+baseNum;
			calcSource = tblSource.rebirth+baseNum;
		}
		if(baseNum==354)
			return 0;
		int cnt = getCntCustomEquip(source,dest);
		
		int lv;
		if(tblSource.rebirth!=-1)
		{
			int param1 = getItemPara(app,calcSource,0);
			int param2 = getItemPara(app,calcDest,0);
			// A rebirth keeps the gap in attack between the item before and after, plus 2 for each
			// step past the first. For example, a gap of 10 over 3 steps gives 10 + 4 = 14.
			lv = param2-param1;
			if(cnt>1)
				lv+=(cnt-1)*2;
		}
		else
		{
			// A plain upgrade gives 2 per step from the source, so 3 steps give 6. The result plus
			// addLv is capped at 999.
			lv = cnt*2;
		}
		lv+=addLv;
		if(lv>999)
			lv=999;
		return lv;
	}

	private void calcCustomEquip(GameLib app, int source,int dest)
	{
		// Carries out the making that was chosen, from source to dest.
		CustomEquip tblSource = getClassSourceCustomEquip(dest);
		if(tblSource==null)
			return;
		int baseNum = nowCtrlCustomEquip.baseNum;

		int num = selSourceListNum;
		int paraNum = -1;
		int calcDest = dest;
		int calcSource = source;
		if(tblSource.rebirth!=-1)
		{
			CustomEquip tblDest = getClassDestCustomEquip(dest);
			if(tblDest==null)
				return;
			calcSource = tblDest.source+baseNum;
			// Unlike getAtkLvCustomEquip, calcDest here is the item the rebirth gives, because
			// that is what gets written back.
			calcDest = tblSource.rebirth+baseNum;
		}
		// Removes the materials listed for selDestItemNum before the item is changed.
		deleteMaterialItem(app);
		// アクセサリ
		if(baseNum==354)
		{
			// An equipped armour has its character's variable overwritten. Otherwise one source is
			// taken from stock and one calcDest added, since item_chk_cnt is 1.
			if(num>=9990)
			{
				app.scr_hensu[522 + (num-9990)] = (short)calcDest;
			}
			else
			{
				app.item_chk_cnt = 1;
				item_chk(app,source,0);
				item_chk(app,calcDest,1);
			}
		}
		// 武器・防具
		else
		{
			if(num>=150)
			{
				// An equipped weapon keeps its parameter block and only the character's weapon
				// variable changes.
				paraNum = app.scr_hensu[1694 + (num-150)];
				app.scr_hensu[514 + (num-150)] = (short)calcDest;
			}
			else
			{
				// A list weapon's block number is the high byte; setHaveWepList repacks it with
				// the new weapon number.
				paraNum = (short)((app.scr_hensu[1700 + num]>>8) & 0xFF);
				setHaveWepList(app,num,calcDest-100,paraNum);
			}
			// スロット追加
			for(int slotType=0;slotType<2;slotType++)
			{
				int totalAdd = getSlotAddCustomEquip(slotType,source,dest);
				if(totalAdd>0)
				{
					if(slotType==0)
					{
						addParaCustomEquip(app,paraNum,2,totalAdd,4);
					}
					else
					{
						int subSlotNum = getSubSlotNumCustomEquip(app,paraNum,tblSource.slotType,true);
						if(subSlotNum!=-1)
							addParaCustomEquip(app,paraNum,3+subSlotNum,totalAdd,4);
					}
				}
			}
			// 転生リセット攻撃
			int atkLv = getAtkLvCustomEquip(app,source,dest,0);
			if(tblSource.rebirth!=-1)
				Update_Counter(app,1057,1);
			else
				Update_Counter(app,1048,1);
			// Adds the computed level to parameter 1 of the weapon, capped at 999.
			addParaCustomEquip(app,paraNum,1,atkLv,999);
		}
	}

	//----------------------------------------------------
	// カーソル再生成
	//----------------------------------------------------
	private void moveItemCursor(GameLib app,long trg, int dsp_max,int max, int retu, ref int csr_idx, ref int csr_start)
	{
		// With bit 0x1, the cursor moves forward by dsp_max - retu, then steps back a row at a
		// time until it is below max. For example, dsp_max 12, retu 3, max 10 and idx 2 give 11,
		// then 8.
		if ((trg & 0x1) != 0){
			csr_idx = csr_idx + dsp_max - retu;
			while(csr_idx>=max){
				csr_idx -= retu;
			}
		}
		else if ((trg & 0x8) != 0){
			// With bit 0x8, the cursor returns to its column in the row at csr_start.
			csr_idx = csr_start + (csr_idx % retu);
		}
	}
	//----------------------------------------------------
	// 装備アイテム
	//----------------------------------------------------
	private int getCharNumEquipItem()
	{
		// Returns the character holding the source when it is equipped, and -1 for a stock item.
		int num = -1;
		if(nowCtrlCustomEquip.baseNum==354)
		{
			if(selSourceListNum>=9990)
				num = selSourceListNum-9990;
		}
		else
		{
			if(selSourceListNum>=150)
				num = selSourceCharNum;
		}
		return num;
	}	
	// サブ関数
	private void drawItemListSlotIcon(GameLib app,int slot,int lv,int dcnt, int x, int y, int rgb_alpha)
	{
		int num,dx,dy,scale,rgb,old_f_siz,len;
		// font
		old_f_siz = font_size;
		setFont(0,old_f_siz-4);
		len = KEY_DIR_ANA_ALL3;
		rgb = 255*rgb_alpha/100;
		// Grey text colour: rgb_alpha percent of 255 in each channel, so 50 gives 127, with full
		// alpha.
		rgb = rgb & 0xFF | (rgb & 0xFF) << 8 |  (rgb & 0xFF) << KEY_DIR_2 | unchecked((int)0xFF000000) ;
		
		// Draws the slot icon and its level at column dcnt, only for a set slot with a level above
		// 0. The font is shrunk by 4 and put back afterwards.
		if(slot!=0&&lv>0)
		{
			num = getPtnNum_para_icon_tbl(slot-1);
			scale = getPtnScale_para_icon_tbl(slot-1,75);
			dx = x+58+ KEY_DIR_ANA_ALL + len * dcnt;
			dy = y+ KEY_DIR_18+5;
			draw_ptn_sub2(app,num,dx,dy,scale,scale,0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			
			__setColor(app,rgb);
			dx = x+100- KEY_DIR_2+ KEY_DIR_ANA_ALL + len * dcnt;
			dy = y+ KEY_DIR_24 + 2;
			draw_kazu_str_sub(app,lv,1,dx,dy,1,8,font_size);
		}
		setFont(0,old_f_siz);
	}
	private void drawItemListSlotIcon(GameLib app, int paraNum, int x,int y, int rgb_alpha)
	{
		int o,subSlot,subSlotLv;
		int dispCnt = 0;
		for(o=0;o<4;o++)
		{
			// Weapon parameters 10-13 hold slot types and 2-5 their levels. Only set slots are
			// drawn, packed from the left.
			subSlot = get_wep_param(app,paraNum,10+o);
			subSlotLv = get_wep_param(app,paraNum,2+o);
			if(subSlot!=0)
			{
				drawItemListSlotIcon(app,subSlot,subSlotLv,dispCnt,x,y, rgb_alpha);
				dispCnt++;
			}
		}
	}
	/// <summary>
	/// Previews the slots dest would have. The main slot gains slotAdd[0], and the first sub slot
	/// matching the entry's slotType gains slotAdd[1]. Levels are capped at 4.
	/// </summary>
	private void drawItemListSlotIconDest(GameLib app,int dest, int source, int listNum, int x, int y,int rgb_alpha)
	{
		CustomEquip tblDest;
		int o,subSlot,subSlotLv;
		int[] slotAdd = new int[2];
		for(o=0;o<2;o++)
			slotAdd[o] = 0;
		int dispCnt = 0;
		int subSlotType = 0;

		int paraNum2 = getParaNumHaveItem(app,listNum);
		
		tblDest = getClassSourceCustomEquip(dest);
		if(tblDest!=null)
		{
			subSlotType = tblDest.slotType;
			for(o=0;o<2;o++)
			{
				slotAdd[o] = getSlotAddCustomEquip(o,source,dest);
			}
		}
		if(paraNum2!=-1)
		{
			for(o=0;o<4;o++)
			{
				subSlot = get_wep_param(app,paraNum2,10+o);
				subSlotLv = get_wep_param(app,paraNum2,2+o);
				if(subSlot>0)
				{
					if(o==0)
						subSlotLv+=slotAdd[0];
					else if(subSlot==subSlotType)
					{
						subSlotLv+=slotAdd[1];
						subSlotType=0;
					}
					if(subSlotLv>4)
						subSlotLv=4;
					drawItemListSlotIcon(app,subSlot,subSlotLv,dispCnt,x,y, rgb_alpha);
					dispCnt++;
				}
			}
		}
		// No sub slot matched, so a new one of slotType is previewed with slotAdd[1], if a column
		// is left.
		if(subSlotType!=0&&dispCnt<4)
		{
			subSlotLv = slotAdd[1];
			if(subSlotLv>4)
				subSlotLv=4;
			drawItemListSlotIcon(app,subSlotType,subSlotLv,dispCnt,x,y, rgb_alpha);
			dispCnt++;
		}
	}
	private void drawMenuCustomButton(GameLib app,string str,int x,int y,int w,int h,int rgb_alpha,int type,bool act,bool gray,int keyIdx)
	{
		drawMenuCustomButton(app,0,str,x,y,w,h,rgb_alpha,type,act,gray,keyIdx,0);
	}

	// 装備::メニューボタンの表示
	private void drawMenuCustomButton(GameLib app,int itemNum,int x,int y,int rgb_alpha, int type, bool act, bool gray,int keyIdx,int itemCnt)
	{
		drawMenuCustomButton(app,itemNum,null,x,y,400,76,rgb_alpha,type,act,gray,keyIdx,itemCnt);
	}
	/// <summary>
	/// Types 0-2 are item buttons (name with attack bonus, icon, owner mark, slots). Types 3 and 4
	/// are material rows with held and used counts; type 4 draws no frame, and types 3 and 5 leave
	/// the name out.
	/// </summary>
	private void drawMenuCustomButton(GameLib app,int itemNum,string str,int x,int y,int w, int h,int rgb_alpha, int type, bool act, bool gray,int keyIdx,int itemCnt)
	{
		int icon,cnt,num,paraNum2;
		int rgb_icon_alpha = 100;
		int rgb,ptn_width,type1,type2;
		bool drawFlg = true;
		bool drawItemName = true;
		
		type1 = 0;
		type2 = KEY_DIR_2;
		ptn_width = 0;
		if(itemNum<0)
			return;
		if(type==1)
			type1 = KEY_DIR_MENU;
		else if(type==3)
		{
			ptn_width = 4;
			drawItemName = false;
		}
		else if(type==4)
		{
			drawFlg = false;
			drawItemName = false;
		}
		else if(type==5)
		{
			type2 = KEY_DIR_2;
			ptn_width = 4;
			drawItemName = false;
		}
		// White by default, grey (0x808080) when greyed and yellow (0xFFFF00) when active.
		rgb = 16777215;
		if(gray)
		{
			type2|= 32768;
			if(act)
				type2|= 16384;
			rgb = 8421504;
			rgb_icon_alpha = KEY_DIR_ANA_ALL;
		}
		else if(act)
		{
			type2|= 16384;
			rgb = 16776960;
		}
		if(drawFlg)
		{
			// 枠
			window_draw(app,x,y,w-type1,h,type2,ptn_width,rgb_alpha);
			if(drawItemName)
			{
				// The source item's button gets an extra highlight frame.
				if(itemNum == selSourceItemNum)
					window_draw(app, x - 6, y - 6, w - type1 +KEY_DIR_SC_UP, h + KEY_DIR_SC_UP, SYS_KEY_BUTTON_ON, 11, 100);
			}
			// キー
			if(keyIdx!=-1)
				sys_key_req(keyIdx,x,y,w-type1,h,1,2);
		}
		// テキスト
		__setColor(app,rgb);
		if(str!=null)
		{
			drawString_sub(app,str,x+w/2,y+(h-font_size)/2,9);
		}
		else if(itemNum>=10000)
		{
			int rebirth;
			int param;
			string name;

			// Rebirth label: the word, the item it gives and, when above 0, the attack level it
			// will carry.
			name ="転生";
			rebirth = getItemRebirth(itemNum,nowCtrlCustomEquip.baseNum);
			if(rebirth!=-1)
			{
				name+=string.Format("：{0}",item_nam_tbl[rebirth]);
				param = getAtkLvCustomEquip(app,selSourceItemNum,itemNum,selSourceAtkLv);
				if(param>0)
					name+=string.Format("＋{0}",get_str_large_num(app,param,1));
			}
			drawString_sub(app,name,x+62-type1,y+8,8);
		}
		else
		{
			string name = item_nam_tbl[itemNum];
			if(type==0 || type==1 || type==2)
			{
				int param = getAtkLvCustomEquip(app,selSourceItemNum,itemNum,selSourceAtkLv);
				if(param>0)
					name+=string.Format("＋{0}",get_str_large_num(app,param,1));
			}
			drawString_sub(app,name,x+62-type1,y+8,8);
		}
		paraNum2 = -1;
		num = -1;
		int cahngeListNum = selSourceListNum;
		// アイコン
		if(type==0 || type==1 || type==2)
		{
			icon = -1;
			// For the source, the icon and parameter block come from the stored list or equipped
			// entry rather than from itemNum.
			if(itemNum==selSourceItemNum)
			{
				if(nowCtrlCustomEquip.baseNum==354)
					icon = get_item_icon(itemNum);
				else if(cahngeListNum>=150)
				{
					icon = get_item_icon(app.scr_hensu[514 + (cahngeListNum-150)]);
					paraNum2 = app.scr_hensu[1694 + (cahngeListNum-150)];
				}
				else
				{
					icon = (short)((app.scr_hensu[1700 + cahngeListNum]    ) & 0xFF)+100;
					icon = get_item_icon(icon);
					paraNum2 = (short)((app.scr_hensu[1700 + cahngeListNum]>>8  ) & 0xFF);
				}
			}
			else
				icon = get_item_icon(itemNum);
			// Type 1 works out an icon but does not draw it.
			if(type!=1)
				num = icon;
		}
		else if(type==3 || type==4)
		{
			num = get_item_icon(itemNum);
		}		
		
		if(num!=-1)
		{
			int scale = 60;
			draw_ptn_sub2(app,num,x+ KEY_DIR_SC_UP,y+ KEY_DIR_2,scale,scale,0, 100, rgb_icon_alpha, 0, 0, 0, 0, 0, 0);
		}

		// 状態
		if(type==0 || type==1 || type==2)
		{
			cnt = -1;
			if(itemNum==selSourceItemNum)
			{
				cnt = getCharNumEquipItem();
			}
			else if(type==2)
			{
				cnt = getCharNumEquipItem();
			}
			
			if(cnt!=-1)
			{
				// One mark per owner character, for characters 0-4.
				int[] char_num_ptn = new int[]{143,144,145,146,306};

				draw_ptn_sub2(app,char_num_ptn[cnt],x-type1+62,y+ KEY_DIR_22, 100, 100, 0, 100, rgb_icon_alpha, 0, 0, 0, 0, 0, 0);
			}
			// スロット
			if(paraNum2!=-1)
			{
				// The source shows its real slots; any other button shows the preview of what
				// making it would give.
				drawItemListSlotIcon(app,paraNum2,x-type1,y,rgb_icon_alpha);
			}
			else
			{
				drawItemListSlotIconDest(app,itemNum,selSourceItemNum,selSourceListNum,x-type1,y,rgb_icon_alpha);
			}
		}
		else if(type==3 || type==4)
		{
			// The held count from stock is drawn next to itemCnt, the amount this making uses.
			cnt = get_have_item_num(app,itemNum,0);
			int name2_x,name2_y,hitei2_x,num2_x;
			if(type==4)
			{
				name2_x = 167;
				name2_y = KEY_DIR_24;
				hitei2_x = 106;
				num2_x = 238;
			}
			else
			{
				name2_x = 76;
				name2_y = KEY_DIR_26;
				hitei2_x = 174;
				num2_x = 188;
			}
			// 所持
			__setColor(app,rgb);
			drawString_sub(app,"所持",x+name2_x,y+name2_y,8);
			draw_kazu_str_sub(app,cnt,1,x+num2_x,y+name2_y,1,8,KEY_DIR_2);
			drawString_sub(app,"消費",x+name2_x+hitei2_x,y+name2_y,8);
			draw_kazu_str_sub(app,itemCnt,1,x+num2_x+hitei2_x,y+name2_y,1,8,KEY_DIR_2);
		}
	}
	
	private void drawLineCustomButton(GameLib app,int type,int x,int y,int keyIdx)
	{
		__setColor(app,16777073);
		int dx,dy,w,h,ptn_width,ptn_height,ptn;
		if(type==0)
		{
			dx = (x-80)+6;
			dy = y+KEY_DIR_22;
			w = 80-6;
			h = 4;
			_fillRect(dx,dy,w,h);
			if(keyIdx!=-1)
			{
				ptn = 254;
				ptn_width = get_ptn_width(app,ptn);
				ptn_height = get_ptn_height(app,ptn);
				dx = dx +(w-ptn_width)/2;
				dy = dy+(h-ptn_height)/2;
				// (sysTim/4)%4 moves the arrow 0-3 pixels, one step every 4 ticks: leftward here
				// and rightward for type 2. The key area follows the arrow.
				dx-=(app.sysTim/4)%4;
				draw_ptn_sub2(app,ptn,dx,dy,100,100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(keyIdx,dx,dy,ptn_width,ptn_height,1,2);
			}
		}
		else if(type==1)
		{
			dx = x-KEY_DIR_MENU;
			dy = y+KEY_DIR_22;
			w = KEY_DIR_MENU;
			h = 4;
			_fillRect(dx,dy,w,h);
		}
		else if(type==2)
		{
			dx = x+354;
			dy = y+KEY_DIR_22;
			w = 430-354;
			h = 4;
			_fillRect(dx,dy,w,h);
			if(keyIdx!=-1)
			{
				ptn = 255;
				ptn_width = get_ptn_width(app,ptn);
				ptn_height = get_ptn_height(app,ptn);
				dx = dx +(w-ptn_width)/2;
				dy = dy+(h-ptn_height)/2;
				dx+=(app.sysTim/4)%4;
				draw_ptn_sub2(app,ptn,dx,dy,100,100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(keyIdx,dx,dy,ptn_width,ptn_height,1,2);
			}
		}
		else if(type==3)
		{
			dx = (x-KEY_DIR_10);
			dy = y+KEY_DIR_22;
			w = KEY_DIR_10;
			h = 4;
			_fillRect(dx,dy,w,h);

			dx = (x-KEY_DIR_10);
			dy = y+KEY_DIR_22-92;
			w = 4;
			h = 92;
			_fillRect(dx,dy,w,h);
		}
	}

	private void drawSoubiParam(GameLib app, int x,int y, int source,int dest)
	{
		int[] befParam = new int[8];
		int dcnt,num;
		string[] soubi_param = new string[6]{ "ＨＰ", "ＭＰ", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
		for(dcnt = 0; dcnt< 6; dcnt++)
			befParam[dcnt] = 0;
		__setColor(app,16777215);
		setShadowColor(app,0);
		
		// 2列
		for(dcnt = 0; dcnt< 6; dcnt++)
		{
			drawString_sub(app, soubi_param[dcnt], x+79+dcnt%3*300 , y+8 + dcnt/3*KEY_DIR_19, 9, KEY_DIR_6);
			befParam[dcnt] = num = 0;
			if(num>0)
				draw_kazu_str_sub(app,num, 1, x+298- 4 - 112 + dcnt%3*300, y+8 + dcnt/3*KEY_DIR_19, 1, 8, KEY_DIR_2);
			else
				drawString_sub(app,"--",x+298-4-112+dcnt%3*300-10 , y+8 + dcnt/3*KEY_DIR_19, 8, KEY_DIR_2);
		}

		// ATK
		drawString_sub(app, "ＡＴＫ", x+79 , y+80, 9, KEY_DIR_6);
		num = 0;
		// Only numbers 100-353 are weapons with attack, and only 354-423 armour with defence;
		// anything else shows "--".
		if(source>=100&&source<354)
			num+= wep_str_tbl[source-100];
		befParam[6] = num;
		if(num>0)
			draw_kazu_str_sub(app,num, 1, x+298-4-112, y+80, 1, 8, KEY_DIR_2);
		else
			drawString_sub(app,"--",x+298-4-112-10 , y+80, 8, KEY_DIR_2);
		// DEF
		drawString_sub(app, "ＤＥＦ", x+79+300, y+80, 9, KEY_DIR_6);
		num = 0;
		if(source>=354 && source<424)
			num += amr_def_tbl[source-354];
		befParam[7] = num;
		if(num>0)
			draw_kazu_str_sub(app,num, 1, x+298-4-112+300, y+80, 1, 8, KEY_DIR_2);
		else
			drawString_sub(app,"--",x+298-4-112+300-10 , y+80, 8, KEY_DIR_2);

		// 変更後ATK
		num= 0;
		if(dest>=100 && dest<354)
			num += wep_str_tbl[dest-100];
		// The change is drawn only when it is not 0: a cyan plus for a rise, a red minus for a
		// drop.
		if(num-befParam[6]!=0)
		{
			if(num-befParam[6]>0)
			{
				__setColor(app,65535);
				drawString_sub(app,"＋", x+298- KEY_DIR_SC_UP - 80, y+80, 8);
			}
			else
			{
				__setColor(app,16728878);
				drawString_sub(app,"－", x+298- KEY_DIR_SC_UP - 80, y+80, 8);
			}
			para_num_str_draw(app,num,befParam[6],x+298- 8, y+80, 1, 8, KEY_DIR_2);
		}

		// 変更後DEF
		num = 0;
		if(dest>=354 && dest<424)
			num += amr_def_tbl[dest-354];
		
		if(num-befParam[7]!=0)
		{
			if(num-befParam[7]>0)
			{
				__setColor(app,65535);
				drawString_sub(app,"＋", x+298- KEY_DIR_SC_UP - 80+300, y+80, 8);
			}
			else
			{
				__setColor(app,16728878);
				drawString_sub(app,"－", x+298- KEY_DIR_SC_UP - 80+300, y+80, 8);
			}			
			para_num_str_draw(app,num,befParam[7],x+298- 8+300, y+80, 1, 8, KEY_DIR_2);
		}
	}
	private void setupPhaCustom(GameLib app, int num,int shop_no)
	{
		memShopMenu_num = num;
		memShopMenu_shop_no = shop_no;
	}
	private void changePhaCustom(GameLib app)
	{
		// Saves the shop's menu flag and phase so returnPhaCustom can restore them. setupPhaCustom
		// must already have stored the shop numbers used to rebuild the menu.
		memShopMenu_mnuFlg = app.mnuFlg;
		memShopMenu_gamPha = app.gamPha;
		app.gamPha = 200;
		app.not_flip_cnt = 1;
	}
	private void setReturnPhaCustom(GameLib app)
	{
		isReturnPhaCustom = true;
	}
	private void returnPhaCustom(GameLib app)
	{
		shop_menu_make(app,memShopMenu_num,memShopMenu_shop_no);
		app.mnuFlg = memShopMenu_mnuFlg;
		app.gamPha = memShopMenu_gamPha;
		isReturnPhaCustom = false;
	}
	private void initPhaCustom(GameLib app)
	{
		isReturnPhaCustom = false;
		
		// 装備メニューの初期化
		menu_custom_init(app);
	}
	private void procPhaCustom(GameLib app)
	{
		// メニュー操作
		app.mnuFlg = KEY_DIR_SHARP;
		// The menu flag is forced before every menu_ctrl call, and a return asked for during it is
		// handled in the same call.
		menu_ctrl(app);
		if(isReturnPhaCustom)
		{
			returnPhaCustom(app);
			app.not_flip_cnt = 1;
		}
		else
		{
			// コック処理(エラー、カーソル進んだ際)
			cock_disp(app);
		}
	}
	// 会話の置き換えこま
	private void drawIconChangePhaCustom(GameLib app)
	{
		if( app.shop_mode==4 ||
			( app.shop_mode == 7 && app.shop_sell_type==1 ))
		{
			int w = KEY_ALL_WORK_IDX;
			int h = KEY_DIR_SHARP;
			int x = KEY_DIR_2;
			int y = 636 - x - h;

			bool act=false,gray=false;
			int keyIdx = KEY_DIR_20;
			drawMenuCustomButton(app,"錬成確認" ,x,y,w,h,100,5,act,gray,keyIdx);
		}
	}
	//----------------------------------------------------
	// ヘルパー
	//----------------------------------------------------
	private bool isPhaCustom(GameLib app)
	{
		return app.gamPha==201;
	}
	private int getMaxCustomMenu(GameLib app)
	{
		// Two buttons in phase 201, four otherwise.
		return ((isPhaCustom(app))?2:4);
	}
	//----------------------------------------------------
	// 錬成表
	//----------------------------------------------------
	// The entry of item dest (a weapon or armour number); for a rebirth (10000 + item) the entry
	// that gives that item's rebirth.
	private CustomEquip getClassSourceCustomEquip(int dest)
	{
		int item = (dest>=10000)?dest-10000:dest;
		int baseNum = (item>=354)?354:100;
		CustomEquip[] tbl = (baseNum==354)?custom_amr_tbl:custom_wep_tbl;
		for(int i=0;i<tbl.Length;i++)
		{
			// Matches both the item and whether the entry is a rebirth. For example, 10000 + item
			// finds only the entry of item whose rebirth is set.
			if(tbl[i].source+baseNum==item && (tbl[i].rebirth!=-1)==(dest>=10000))
				return tbl[i];
		}
		return null;
	}
	// The entry that is made into dest (the step before it); for a rebirth, the entry of the item
	// that is reborn.
	private CustomEquip getClassDestCustomEquip(int dest)
	{
		if(dest>=10000)
			return getClassSourceCustomEquip(dest);
		int baseNum = (dest>=354)?354:100;
		CustomEquip[] tbl = (baseNum==354)?custom_amr_tbl:custom_wep_tbl;
		for(int i=0;i<tbl.Length;i++)
		{
			for(int o=0;o<3;o++)
			{
				// Searches the three dest columns of the non-rebirth entries; the first entry that
				// makes dest wins.
				if(tbl[i].rebirth==-1 && tbl[i].dest[o]!=-1 && tbl[i].dest[o]+baseNum==dest)
					return tbl[i];
			}
		}
		return null;
	}
	// The k-th thing item can be made into: its upgrades, then its rebirth; -1 past the last. Only
	// the first three are asked for, the buttons the screen has keys for.
	private int getOptItemNumCustomEquip(int item, int k)
	{
		CustomEquip tbl = getClassSourceCustomEquip(item);
		int baseNum = (item>=354)?354:100;
		if(tbl!=null)
		{
			for(int i=0;i<3;i++)
			{
				// k counts down only on set dests. For dests {1,-1,3} with k=1, the first is
				// skipped and 3 + baseNum is returned.
				if(tbl.dest[i]!=-1 && k--==0)
					return tbl.dest[i]+baseNum;
			}
		}
		// After the loop k has lost one per upgrade, so k==0 here means the slot right after them,
		// which is the rebirth.
		if(k==0 && item<10000 && getClassSourceCustomEquip(10000+item)!=null)
			return 10000+item;
		return -1;
	}
	// Steps from source to dest along the table (a rebirth counts one), 0 when dest does not come
	// after source.
	private int getCntCustomEquip(int source,int dest)
	{
		int item = (dest>=10000)?dest-10000:dest;
		int cnt = (dest>=10000)?1:0;
		CustomEquip tbl;
		// Walks back from dest one step at a time until it reaches source. Running off the table
		// gives 0, as does reaching 64 steps, which stops any loop in the table.
		while(item!=source)
		{
			tbl = getClassDestCustomEquip(item);
			if(tbl==null || cnt>=64)
				return 0;
			item = tbl.source+((item>=354)?354:100);
			cnt++;
		}
		return cnt;
	}
	// The slot levels (slotType 0 main, 1 sub) the steps from source to dest add up to.
	private int getSlotAddCustomEquip(int slotType,int source,int dest)
	{
		int item = (dest>=10000)?dest-10000:dest;
		int total = 0;
		CustomEquip tbl;
		// Checking reachability first means getClassDestCustomEquip below never returns null while
		// the walk runs.
		if(getCntCustomEquip(source,dest)==0)
			return 0;
		while(item!=source)
		{
			tbl = getClassSourceCustomEquip(item);
			// Each item passed on the way, excluding source, adds its own entry's slotAdd.
			if(tbl!=null)
				total += tbl.slotAdd[slotType];
			item = getClassDestCustomEquip(item).source+((item>=354)?354:100);
		}
		return total;
	}
	private CustomMaterial getClassCustomMaterial(int itemNum)
	{
		for(int i=0;i<custom_material_tbl.Length;i++)
		{
			if(custom_material_tbl[i].itemNum==itemNum)
				return custom_material_tbl[i];
		}
		return null;
	}
	// All the materials for making itemNum are in stock.
	private bool isHaveMaterialCustomEquip(GameLib app,int itemNum)
	{
		CustomMaterial material = getClassCustomMaterial(itemNum);
		if(material!=null)
		{
			for(int i=0;i<3;i++)
			{
				// Any material held in too small a number fails the check; an item with no
				// material entry needs nothing.
				if(material.num[i]!=-1 && get_have_item_num(app,material.num[i],1)<material.cnt[i])
					return false;
			}
		}
		return true;
	}
	// The item a rebirth (10000 + item) gives, or -1.
	private int getItemRebirth(int itemNum,int baseNum)
	{
		CustomEquip tbl = (itemNum>=10000)?getClassSourceCustomEquip(itemNum):null;
		return (tbl!=null)?tbl.rebirth+baseNum:-1;
	}
	// mode 0: a weapon's attack or an armour's defence, the gap a rebirth keeps as attack levels.
	private int getItemPara(GameLib app,int itemNum,int mode)
	{
		if(mode==0 && itemNum>=100 && itemNum<354)
			return wep_str_tbl[itemNum-100];
		if(mode==0 && itemNum>=354 && itemNum<424)
			return amr_def_tbl[itemNum-354];
		return 0;
	}
	//----------------------------------------------------
	// 操作中
	//----------------------------------------------------
	// Puts itemNum on the screen: button 0 is itemNum, the others what it can be made into.
	// first (from the base list) also makes it the source: listNum its list entry, chr its owner.
	private void setupCustomEquip(GameLib app,int itemNum,int listNum,int chr,bool first)
	{
		int baseNum = (itemNum>=354)?354:100;
		CustomEquip tbl;
		if(first)
		{
			selSourceItemNum = itemNum;
			selSourceListNum = listNum;
			selSourceCharNum = chr;
			// A weapon starts from its parameter 1 (negative is read as 0); armour starts from 0.
			selSourceAtkLv = (baseNum==100)?Math.Max(get_wep_param(app,getParaNumHaveItem(app,listNum),1),0):0;
			actSelBaseButtom = false;
		}
		// Items missing from the table get a bare entry, so the screen can still show them.
		nowCtrlCustomEquip = new CustomEquip(itemNum-baseNum,-1);
		tbl = getClassSourceCustomEquip(itemNum);
		if(tbl!=null)
			nowCtrlCustomEquip.copy(tbl);
		nowCtrlCustomEquip.baseNum = baseNum;
		nextIdxCustomEquip = new CustomEquip(-1,-1);
		tbl = getClassDestCustomEquip(itemNum);
		if(tbl!=null)
			nextIdxCustomEquip.copy(tbl);
		keyStaCustomEquip = 14;
		keyCntCustomEquip = 1;
		// keyCntCustomEquip ends as 1 plus the number of options, at most 4. For example, two
		// upgrades and no rebirth give 3.
		while(keyCntCustomEquip<4 && getOptItemNumCustomEquip(itemNum,keyCntCustomEquip-1)!=-1)
			keyCntCustomEquip++;
		selIdxCustomEquip = 0;
	}
	// Button idx: 0 the item shown, then what it can be made into; -1 for none.
	private int getNowCtrlItemNumCustomEquip(int idx)
	{
		int item = nowCtrlCustomEquip.source+nowCtrlCustomEquip.baseNum;
		if(idx==0)
			return item;
		return (idx<keyCntCustomEquip)?getOptItemNumCustomEquip(item,idx-1):-1;
	}
	// The arrow j leads to: 0 back to the step before, otherwise on from button j.
	private int getNextItemNumCustomEquip(int j)
	{
		// With no step before, nextIdxCustomEquip.source is -1, so this gives baseNum - 1.
		if(j==0)
			return nextIdxCustomEquip.source+nowCtrlCustomEquip.baseNum;
		return getNowCtrlItemNumCustomEquip(j);
	}
	// The item on button ix + 1 can itself be made into something.
	private bool isNextIdxCustomEquip(int ix)
	{
		int item = getNowCtrlItemNumCustomEquip(ix+1);
		return item>=0 && item<10000 && getOptItemNumCustomEquip(item,0)!=-1;
	}
	private bool isAfterCustomEquip(int itemNum)
	{
		return itemNum>=0 && getCntCustomEquip(selSourceItemNum,itemNum)>0;
	}
	// Grey: not made from the source or short of materials; the source itself only when its
	// materials are asked about.
	private bool isGrayButtomCustomEquip(int itemNum,bool material)
	{
		if(itemNum<0)
			return true;
		if(itemNum==selSourceItemNum)
			return material;
		// Needs gameLibWork to be set, since the material check reads the stock through it.
		return !isAfterCustomEquip(itemNum) || !isHaveMaterialCustomEquip(gameLibWork,itemNum);
	}
	private bool isActCustomEquip(GameLib app)
	{
		return isAfterCustomEquip(selDestItemNum) && isHaveMaterialCustomEquip(app,selDestItemNum);
	}
	// The base weapon in list entry idx is marked as a favourite.
	private bool isLockCustomEquip(GameLib app,int idx)
	{
		return get_wep_param(app,getParaNumHaveItem(app,idx),14)>0;
	}
	private bool isThereTableCustomEquip(GameLib app,int itemNum)
	{
		return getOptItemNumCustomEquip(itemNum,0)!=-1;
	}
	// itemNum can be made into something now, all materials in stock.
	private bool isThereMaterialCustomEquip(GameLib app,int itemNum)
	{
		int item;
		for(int k=0;k<3;k++)
		{
			item = getOptItemNumCustomEquip(itemNum,k);
			if(item!=-1 && isHaveMaterialCustomEquip(app,item))
				return true;
		}
		return false;
	}
	// The materials of dest with the counts used, for the confirmation list.
	private void setListMaterialCustomEquip(int dest,ref short max,ref short[] list,ref short[] cnt)
	{
		CustomMaterial material = getClassCustomMaterial(dest);
		max = 0;
		// list and cnt must hold at least 3 entries; max comes back as 0 when dest needs nothing.
		for(int i=0;material!=null && i<3;i++)
		{
			if(material.num[i]!=-1)
			{
				list[max] = (short)material.num[i];
				cnt[max] = (short)material.cnt[i];
				max++;
			}
		}
	}
	private void deleteMaterialItem(GameLib app)
	{
		CustomMaterial material = getClassCustomMaterial(selDestItemNum);
		for(int i=0;material!=null && i<3;i++)
		{
			if(material.num[i]!=-1)
			{
				// item_chk_cnt has to be set before each call, because it is the count item_chk
				// takes.
				app.item_chk_cnt = material.cnt[i];
				item_chk(app,material.num[i],0);
			}
		}
	}
	//----------------------------------------------------
	// 武器パラメータ
	//----------------------------------------------------
	private void addParaCustomEquip(GameLib app,int paraNum,int mode,int add,int max)
	{
		// A negative stored value counts as 0. For example, stored 3, add 2 and max 4 give 4.
		int num = Math.Max(get_wep_param(app,paraNum,mode),0)+add;
		set_wep_param(app,paraNum,mode,Math.Min(num,max));
	}
	// The sub slot (0-2) of slotType in weapon paraNum; add opens a free one for it. -1 if none.
	private int getSubSlotNumCustomEquip(GameLib app,int paraNum,int slotType,bool add)
	{
		int o;
		if(slotType<=0)
			return -1;
		for(o=0;o<3;o++)
		{
			// Sub slot types are parameters 11-13 and their levels 3-5. An opened slot starts at
			// level 0.
			if(get_wep_param(app,paraNum,11+o)==slotType)
				return o;
		}
		for(o=0;add && o<3;o++)
		{
			if(get_wep_param(app,paraNum,11+o)==0)
			{
				set_wep_param(app,paraNum,11+o,slotType);
				set_wep_param(app,paraNum,3+o,0);
				return o;
			}
		}
		return -1;
	}
	// Slot type the slot items 44-48 give (1-5, the stat kinds of all_stat_add), -1 for others.
	private int getSlotTypeFromSlotTypeAddItem(int itemNum)
	{
		return (itemNum>=44 && itemNum<49)?itemNum-43:-1;
	}
	private void setHaveWepList(GameLib app,int num,int wep,int paraNum)
	{
		// The parameter block goes in the high byte and the weapon in the low byte: weapon 5 in
		// block 3 gives 0x0305 = 773.
		app.scr_hensu[1700+num] = (short)(((paraNum&255)<<8)|(wep&255));
	}
	//----------------------------------------------------
	// 所持リスト
	//----------------------------------------------------
	// The weapon of a custom list entry: 150 + character for an equipped one, else a list slot.
	private int getItemNumHaveWepList(GameLib app,int idx)
	{
		if(idx>=150)
			return app.scr_hensu[514+(idx-150)];
		return (app.scr_hensu[1700+idx]&255)+100;
	}
	// The armour of an armour list entry: 9990 + character for an equipped one, else the item.
	private int getItemNumHaveAmrList(GameLib app,int idx)
	{
		if(idx>=9990)
			return app.scr_hensu[522+(idx-9990)];
		return idx;
	}
	// The parameter block of a weapon list entry, -1 for anything else.
	private int getParaNumHaveItem(GameLib app,int idx)
	{
		if(idx>=150 && idx<158)
			return app.scr_hensu[1694+(idx-150)];
		// A list entry of -1 is empty.
		if(idx>=0 && idx<150 && app.scr_hensu[1700+idx]!=-1)
			return (app.scr_hensu[1700+idx]>>8)&255;
		return -1;
	}
}
