/*
 * Declares the data holders that the rest of gameSystem reads and writes; apart from constructors,
 * no code here acts on them. SHARED_DATA groups fixed-size buffers, including the KeyOfs offsets
 * for key display. KeyPos and FontStrReqPos carry per-button layout and per-string draw
 * parameters, and are visible only inside gameSystem. KATAMUKI, GameWork and ObjAniReq are public,
 * so code outside gameSystem can create and fill them.
 */
using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------------------------
// ゲームシステムクラス
// ----------------------------------------------------------------
public partial class gameSystem {

	#region private使用クラス
	// ----------------------------------------------------------------
	// 4フレーム毎にサーバーと共有する領域
	// ----------------------------------------------------------------
	private partial class SHARED_DATA {
		/// <summary>
		/// Every buffer here is allocated once at a fixed length and never resized, so indexes must
		/// stay within these bounds.
		/// </summary>
		public int[] all_img = new int[256];
		public int[] analog_gage_x_w = new int[4];
		public int[] analog_gage_y_w = new int[4];
		public int[] sys_tex_font = new int[15];			// システムフォント
		/// <summary>
		/// At 436 entries, this array is sized separately from the 200-entry effect buffers, so an
		/// index that is valid here need not be valid in them.
		/// </summary>
		public short[] efe_tex_center = new short[436];
		/// <summary>
		/// The x, y, z, flg and efe_no effect arrays all hold 200 entries, so one index reaches the
		/// same slot in each; resizing one alone would make the others throw
		/// IndexOutOfRangeException at the higher indexes.
		/// </summary>
		public short[] efe_buff_data_x = new short[200];
		public short[] efe_buff_data_y = new short[200];
		public short[] efe_buff_data_z = new short[200];
		public short[] efe_buff_data_flg = new short[200];
		/// <summary>
		/// This is a rectangular array indexed as [row, column], with 16 elements in total.
		/// </summary>
		public short[,] menu_spr_ptn = new short[4,4];
		/// <summary>
		/// The array holds 11 references, each null until a KeyOfs object is assigned; reading ofsX
		/// from an unfilled slot throws NullReferenceException.
		/// </summary>
		public KeyOfs[] key_disp_ofs = new KeyOfs[11];
		public short[] one_draw_efe_idx = new short[35];
		public short[] efe_buff_data_efe_no = new short[200];
	}
	// ----------------------------------------------------------------
	// キー表示用オフセットクラス
	// ----------------------------------------------------------------
	private class KeyOfs{
		public short ofsX;				// ボタンキーオフセットX
		public short ofsY;				// ボタンキーオフセットY
	}
	// ----------------------------------------------------------------
	// キーパラメータクラス
	// ----------------------------------------------------------------
	private class KeyPos{
		public short posX;				// ボタンスプライト汎用レイアウト用座標X
		public short posY;				// ボタンスプライト汎用レイアウト用座標Y
		public short sizX;				// ボタンスプライトサイズX
		public short sizY;				// ボタンスプライトサイズY
		public short ofsX;				// ボタンスプライトパレットオフセット座標X
		public short ofsY;				// ボタンスプライトパレットオフセット座標Y
		public short hitX;				// ボタン衝突判定座標X
		public short hitY;				// ボタン衝突判定座標Y
		public short minX;				// ボタン移動範囲左端座標X
		public short minY;				// ボタン移動範囲左端座標Y
		public short maxX;				// ボタン移動範囲右端座標X
		public short maxY;				// ボタン移動範囲右端座標Y
		public short areaL;				// ボタン移動可能範囲左
		public short areaR;				// ボタン移動可能範囲右
		public short areaU;				// ボタン移動可能範囲上
		public short areaD;				// ボタン移動可能範囲下
		/// <summary>
		/// The constructor keeps the caller's array reference, so later edits to that array by the
		/// caller show through here.
		/// </summary>
		public short[] rendou;			// 誘導用オフセット座標
		public KeyPos(
			int posX,		// ボタンスプライト汎用レイアウト用座標X
			int posY,		// ボタンスプライト汎用レイアウト用座標Y
			int sizX,		// ボタンスプライトサイズX
			int sizY,		// ボタンスプライトサイズY
			int ofsX,		// ボタンスプライトパレットオフセット座標X
			int ofsY,		// ボタンスプライトパレットオフセット座標Y
			int hitX,		// ボタン衝突判定座標X
			int hitY,		// ボタン衝突判定座標Y
			int minX,		// ボタン移動範囲左端座標X
			int minY,		// ボタン移動範囲左端座標Y
			int maxX,		// ボタン移動範囲右端座標X
			int maxY,		// ボタン移動範囲右端座標Y
			int areaL,		// ボタン移動可能範囲左
			int areaR,		// ボタン移動可能範囲右
			int areaU,		// ボタン移動可能範囲上
			int areaD,		// ボタン移動可能範囲下
			short[] rendou	// 誘導用オフセット座標
		){
			// In C#'s default unchecked context, these casts wrap any value outside -32768..32767;
			// for example, 40000 becomes -25536.
			this.posX	= (short)posX;
			this.posY	= (short)posY;
			this.sizX	= (short)sizX;
			this.sizY	= (short)sizY;
			this.ofsX	= (short)ofsX;
			this.ofsY	= (short)ofsY;
			this.hitX	= (short)hitX;
			this.hitY	= (short)hitY;
			this.minX	= (short)minX;
			this.minY	= (short)minY;
			this.maxX	= (short)maxX;
			this.maxY	= (short)maxY;
			this.areaL	= (short)areaL;
			this.areaR	= (short)areaR;
			this.areaU	= (short)areaU;
			this.areaD	= (short)areaD;
			this.rendou = rendou;
		}		
	}
	// ----------------------------------------------------------------
	// フォント文字列描画リクエストパラメータ
	// ----------------------------------------------------------------
	private class FontStrReqPos{
		/// <summary>
		/// With no constructor, col starts as the all-zero Color (transparent black) and str starts
		/// as null until they are set.
		/// </summary>
		public float x;						// 描画座標Ｘ
		public float y;						// 描画座標Ｙ
		public float r;						// 描画座標Ｒ
		public float b;						// 描画座標Ｂ
		public UnityEngine.Color col;		// カラー
		public int flg;						// 描画フラグ
		public string str;					// 描画文字列
		public int cx;						// 左キャンバスからのオフセット座標Ｘ
		public int cy;						// 上キャンバスからのオフセット座標Ｙ
		public int cw;						// キャンバス幅
		public int ch;						// キャンバス高さ
		public int font_idx;				// 使用するフォント
	};
	#endregion

	#region public使用クラス
	// ----------------------------------------------------------------
	// 片向移動座標構造体
	// ----------------------------------------------------------------
	public class KATAMUKI{
		public float x;
		public float y;
		public float z;
		public int init_wait;			// 移動初期ウエイト時間
		public KATAMUKI(){
			x = y = z = 0;
			init_wait = 0;
		}
	};
	// ----------------------------------------------------------------
	// ゲームワーク構造体
	// ----------------------------------------------------------------
	public class GameWork{
		/// <summary>
		/// Held as long, these fields give 64 bit positions for direction flags.
		/// </summary>
		public long analog_key_dir_flg;				// アナログキーデジタル反映方向フラグ
		public long analog_key_dir_flg_old;			// アナログキーデジタル反映方向フラグ
		public int analog_key_dir_idx;				// 何フレーム連続で向きが続いているか？
		public int analog_key_dir_idx_old;			// 何フレーム連続で向きが続いているか？
		public int key_deg;							// アナログ角度
		public int key_dis;							// アナログ半径
		public int analog_gage_x;					// デバッグ用アナログ情報
		public int analog_gage_y;					//--
		public int analog_gage_x_w;					//--
		public int analog_gage_y_w;					//--
		public string msg;							// リザルトメッセージ
		/// <summary>
		/// The key fields are long, so each of up to 64 keys can own one bit position.
		/// </summary>
		public long key_buff;						// キーバッファー情報：GameManagerValueからコピーしてくる
		public long key;							// キーオンビットスキャン情報
		public long key_trg;						// キーオントリガー情報
		public long key_cnter;						// ビットのオン時間
		public long key_cnt;						// キーオン連続時間
		public int gameMode;						// ゲーム状態
		public long up_key;							// 最後に離したキー
		/// <summary>
		/// Only the analog fields are set explicitly; the key fields and gameMode still start at 0
		/// by default, and msg starts at null.
		/// </summary>
		public GameWork(){
			analog_key_dir_flg = 0;
			analog_key_dir_flg_old = 0;
			analog_key_dir_idx = 0;
			analog_key_dir_idx_old = 0;
			analog_gage_x = analog_gage_y = analog_gage_x_w = analog_gage_y_w = 0;
		}
	};
	// ----------------------------------------------------------------
	// オブジェクトアニメーションリクエストパラメータ
	// ----------------------------------------------------------------
	public class ObjAniReq {
		/// <summary>
		/// With no constructor, ani_name starts as null and the numeric fields start at 0 until the
		/// caller fills them.
		/// </summary>
		public int obj_idx;
		public int mode;
		public int wait;
		public float fade_time;
		public string ani_name;
	};

	#endregion
}
