/*
 * Holds the game's shared static state and helpers for a fixed 480×800 portrait GUI. GameInit
 * resets per-run and saved values, then either loads them from PlayerPrefs or writes the defaults.
 * PlayInit resets only the per-run counters. MakeGUIMatrix must run before SetGUIMatrix,
 * DrawGUIMask or ConvInputGUI, since they read the scale and offset it computes. The drawing
 * helpers work in virtual coordinates and flip top-based pixel rows into texture coordinates that
 * start at the bottom. SetButtonLangInput captures one pointer state per frame, which ButtonLang
 * then hit-tests and consumes.
 */
using UnityEngine;

public class csCmn : MonoBehaviour {
	// ゲーム変数
	public static bool		pauseFlg = false;
	public static bool		dieFlg = false;
	public static int		nScore;
	public static int		nDistance;
	public static int		nEther;
	public static bool		tutolFlg = false;
	public static int		hScore;
	public static int		hDistance;
	public static int		hEther;
	public static int		tPlayed;
	public static int		tDistance;
	public static int		tEther;
	public static int		volBGM;
	public static int		volSE;
	public static int		language;
	public static bool		tutoSW;
	public static bool		lookTuto;
	public static bool		startDemo;
	public static int		startDCnt;
	public static string	strNews;
	public static int		nNewsID;
	public static int		nNewsIDRead;
	public static int		nNewsLang;
	public static bool		bCheckNews;
	public static int		nCheckLang;
	public static bool		flgEtherEff;

	// 画面変数
	public static Texture2D	scrTex = null;			// 黒塗りつぶし
	public static Rect		scrOff = new Rect();	// 画面まわりのズレ量
	public static Vector3	scrScl = Vector3.one;	// 拡大率
	/// <summary>
	/// Margin beyond the 480×800 area on one side, in virtual units; only the letterboxed axis is
	/// set.
	/// </summary>
	public static Vector2	scrMWH = Vector2.zero;	// 見えていない領域　片側だけ
	public static Matrix4x4	scrMat;					// 行列

	// 言語用テクスチャー、位置、サイズ、ボタン関連変数
	private static Texture2D	langTex = null;
	/// <summary>
	/// Rows are entry numbers; columns are x, y from the texture's top, width and height in pixels.
	/// </summary>
	private static int[,]		langUVWH = null;
	private static TouchPhase	langBtnTP;
	private static Vector2		langBtnV2;

	// 汎用
	static Rect	dRect = new Rect();
	static Rect	sRect = new Rect();
	static Vector3	v3 = Vector3.zero;
	/// <summary>
	/// Top-left pixel offsets of 9×18 glyphs: rows 0–9 are digits and row 10 is the minus sign used
	/// by DrawNumM.
	/// </summary>
	static int[,]	numUV = {
		{  0,  0 },
		{ 10,  0 },
		{ 20,  0 },
		{ 30,  0 },
		{ 40,  0 },
		{ 50,  0 },
		{  0, 19 },
		{ 10, 19 },
		{  0, 38 },
		{ 20, 19 },
		{ 10, 38 }
	};

// 変数初期化処理
public static void GameInit() {
	// Per-run values are reset first. The defaults below survive only when no saved data exists,
	// because Load overwrites each of them, reading 0 for absent keys.
	PlayInit();
	hScore = 0;
	hDistance = 0;
	hEther = 0;
	tPlayed = 0;
	tDistance = 0;
	tEther = 0;
	tutolFlg = false;
	lookTuto = false;
	volBGM = 17;
	volSE = 17;
	tutoSW = false;
	language = 1;
	strNews = null;
	nNewsID = 0;
	nNewsIDRead = 0;
	nNewsLang = 0;
	// "data" marks that Save has run; without it the defaults are written so the next launch loads
	// them.
	if (PlayerPrefs.HasKey( "data" ) ) {
		Load();
	}
	else {
		Save();
	}
	flgEtherEff = false;
	ClearButtonLangInput();
}

// ゲーム毎の変数初期化処理
public static void PlayInit() {
	pauseFlg = false;
	dieFlg = false;
	nScore = 0;
	nDistance = 0;
	nEther = 0;
	startDemo = true;
	startDCnt = 0;
}

// 保存された取得
public static void Load() {
	hScore = PlayerPrefs.GetInt( "hScore" );
	hDistance = PlayerPrefs.GetInt( "hDistance" );
	hEther = PlayerPrefs.GetInt( "hEther" );
	tPlayed = PlayerPrefs.GetInt( "tPlayed" );
	tDistance = PlayerPrefs.GetInt( "tDistance" );
	tEther = PlayerPrefs.GetInt( "tEther" );
	volBGM = PlayerPrefs.GetInt( "volBGM" );
	volSE = PlayerPrefs.GetInt( "volSE" );
	language = PlayerPrefs.GetInt( "language" );
	lookTuto = PlayerPrefs.GetInt( "lookTuto" ) != 0;
	strNews = PlayerPrefs.GetString( "strNews" );
	nNewsID = PlayerPrefs.GetInt( "nNewsID" );
	nNewsIDRead = PlayerPrefs.GetInt( "nNewsIDRead" );
	nNewsLang = PlayerPrefs.GetInt( "nNewsLang" );
	tutoSW = PlayerPrefs.GetInt( "tutoSW" ) != 0;
}
// データ保存
public static void Save() {
	// Every key is cleared before rewriting, so only the keys written below persist.
	PlayerPrefs.DeleteAll();
	PlayerPrefs.SetInt( "data", 1 );
	PlayerPrefs.SetInt( "hScore", hScore );
	PlayerPrefs.SetInt( "hDistance", hDistance );
	PlayerPrefs.SetInt( "hEther", hEther );
	PlayerPrefs.SetInt( "tPlayed", tPlayed );
	PlayerPrefs.SetInt( "tDistance", tDistance );
	PlayerPrefs.SetInt( "tEther", tEther );
	PlayerPrefs.SetInt( "volBGM", volBGM );
	PlayerPrefs.SetInt( "volSE", volSE );
	PlayerPrefs.SetInt( "language", language );
	PlayerPrefs.SetInt( "lookTuto", lookTuto ? 1 : 0 );
	PlayerPrefs.SetString( "strNews", strNews );
	PlayerPrefs.SetInt( "nNewsID", nNewsID );
	PlayerPrefs.SetInt( "nNewsIDRead", nNewsIDRead );
	PlayerPrefs.SetInt( "nNewsLang", nNewsLang );
	PlayerPrefs.SetInt( "tutoSW", tutoSW ? 1 : 0 );
	PlayerPrefs.Save();
}

// GUI表示用の行列作成
public static void MakeGUIMatrix() {
	// The mask texture is loaded once and kept for later calls.
	if( scrTex == null ) {
		scrTex = Resources.Load( "tex_w", typeof(Texture2D) ) as Texture2D;
		Resources.UnloadUnusedAssets();
	}

	float w = Screen.width;
	float h = Screen.height;

	// Example: 1080×1920 has ratio 0.5625, below 0.6, so the scale is 1080/480 = 2.25 and the area
	// is 1080×1800, leaving 60 pixels (26.7 virtual units) top and bottom.
	if ( (w / h) < (480f/ 800f)) {
		scrScl.x = w / 480f;
		scrScl.y = scrScl.x;
		scrOff.width = 480f * scrScl.x;
		scrOff.height = 800f * scrScl.y;
		scrOff.x = 0f;
		scrOff.y = (h - scrOff.height) / 2f;
		scrMWH.y = scrOff.y / scrScl.y;
	}
	else if ( (w / h) > (480f/ 800f)) {
		// Example: 1200×1600 is wider, so the scale is 1600/800 = 2 and the area is 960×1600,
		// giving offset x 120 pixels and scrMWH.x 60.
		scrScl.y = h / 800f;
		scrScl.x = scrScl.y;
		scrOff.width = 480f * scrScl.x;
		scrOff.height = 800f * scrScl.y;
		scrOff.x = (w - scrOff.width) / 2f;
		scrOff.y = 0f;
		scrMWH.x = scrOff.x / scrScl.x;
	}
	else {
		// At exactly 3:5, both axes scale on their own and no offset is applied.
		scrScl.x = w / 480f;
		scrScl.y = h / 800f;
		scrOff.width = 480f * scrScl.x;
		scrOff.height = 800f * scrScl.y;
		scrOff.x = 0f;
		scrOff.y = 0f;
	}
	// Maps virtual coordinates to screen pixels: scale first, then shift by the letterbox offset.
	scrMat = Matrix4x4.TRS( new Vector3( scrOff.x, scrOff.y, 0f ), Quaternion.identity, scrScl );
}

// GUI表示用の行列を設定
public static void SetGUIMatrix() {
	GUI.matrix = scrMat;
}

// 左右にマスクを表示
public static void DrawGUIMask() {
	// Bars are drawn in virtual coordinates outside 0–480 or 0–800, covering the margins the
	// matrix leaves visible.
	if( scrOff.x != 0f ) {
		GUI.depth = -200;
		GUI.color = Color.black;
		GUI.DrawTexture( new Rect( -scrMWH.x,    0f, scrMWH.x, 800f ), scrTex );
		GUI.DrawTexture( new Rect( 480f,         0f, scrMWH.x, 800f ), scrTex );
	}
	if( scrOff.y != 0f ) {
		GUI.depth = -200;
		GUI.color = Color.black;
		GUI.DrawTexture( new Rect( 0f, -scrMWH.y, 480f, scrMWH.y ), scrTex );
		GUI.DrawTexture( new Rect( 0f, 800f, 480f, scrMWH.y ), scrTex );
	}
}

// GUI表示系から入力系に変換
public static void ConvInputGUI( ref Vector2 pos ) {
	// Inverse of scrMat, turning a pixel position into virtual units. The y axis is not flipped
	// here, so ButtonLang flips it itself.
	pos.x = (pos.x - scrOff.x) / scrScl.x;
	pos.y = (pos.y - scrOff.y) / scrScl.y;
}

// テクスチャーを表示
public static void DrawTexture( Texture2D tex, float x, float y ) {
	dRect.Set( x, y, tex.width, tex.height );
	GUI.DrawTexture( dRect, tex );
}

// テクスチャーを回転しながら表示
public static void DrawTexture( Texture2D tex, float x, float y, float ry ) {
	// The rect is centred on the origin so the rotation pivots on the texture's centre. The
	// translation then moves that centre to (x + width/2, y + height/2).
	dRect.Set( -tex.width / 2, -tex.height / 2, tex.width, tex.height );
	v3.Set( x + tex.width / 2, y + tex.height / 2, 0f );
	// The current matrix is saved and restored so the rotation applies only to this draw.
	Matrix4x4 matBef = GUI.matrix;
	GUI.matrix = matBef * Matrix4x4.TRS( v3, Quaternion.Euler( 0f, 0f, ry ), Vector3.one );
	GUI.DrawTexture( dRect, tex );
	GUI.matrix = matBef;
}

// テクスチャーをサイズ指定して表示
public static void DrawTexture( Texture2D tex, float x, float y, float w, float h ) {
	dRect.Set( x, y, w, h );
	GUI.DrawTexture( dRect, tex );
}

// テクスチャーの指定位置から指定サイズを表示
public static void DrawTexture( Texture2D tex, float x, float y, float u, float v, float w, float h ) {
	dRect.Set( x, y, w, h );
	// Pixel values become 0–1 texture coordinates, with v counted from the texture's bottom.
	sRect.Set( u / tex.width, v / tex.height, w / tex.width, h / tex.height );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
}

// テクスチャーの指定範囲を指定サイズで表示
public static void DrawTexture( Texture2D tex, float x, float y, float w, float h, float u, float v, float tw, float th ) {
	// The source region (tw×th) and the drawn size (w×h) differ here, so the region is stretched.
	dRect.Set( x, y, w, h );
	sRect.Set( u / tex.width, v / tex.height, tw / tex.width, th / tex.height );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
}

// ウィンドウ表示
public static void DrawWindow( Texture2D tex, float x, float y, float w, float h ) {
	// Draws a nine-slice frame. The 113-pixel corners are copied unscaled from the texture's
	// corners, the edges are stretched from an 89-pixel strip next to each corner, and an 89×89
	// centre patch fills the rest. A w or h below 226 makes the middle sizes negative.
	float iw = tex.width;
	float ih = tex.height;
	float cWH = 113f;
	float cUW = cWH / iw;
	float cVH = cWH / ih;
	float cc  = 89f;
	float cu  = cc  /  iw;
	float cv  = cc  /  ih;
	dRect.Set( x, y, cWH, cWH );
	// The top-left screen corner uses the texture's top-left, whose bottom-based v is (ih −
	// 113)/ih.
	sRect.Set( 0f, (ih - cWH) / ih, cUW, cVH );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
	dRect.Set( x + w - cWH, y, cWH, cWH );
	sRect.Set( (iw - cWH) / iw, (ih - cWH) / ih, cUW, cVH );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
	dRect.Set( x, y + h - cWH, cWH, cWH );
	sRect.Set( 0f, 0f, cUW, cVH );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
	dRect.Set( x + w - cWH, y + h - cWH, cWH, cWH );
	sRect.Set( (iw - cWH) / iw, 0f, cUW, cVH );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
	dRect.Set( x + cWH, y, w - cWH * 2, cWH );
	sRect.Set( cWH / iw, (ih - cWH) / ih, cu, cVH );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
	dRect.Set( x + cWH, y + h - cWH, w - cWH * 2, cWH );
	sRect.Set( cWH / iw, 0f, cu, cVH );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
	dRect.Set( x, y + cWH, cWH, h - cWH * 2 );
	sRect.Set( 0f, cWH / ih, cUW, cv );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
	dRect.Set( x + w - cWH, y + cWH, cWH, h - cWH * 2 );
	sRect.Set( (iw - cWH) / iw, cWH / ih, cUW, cv );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
	dRect.Set( x + cWH, y + cWH, w - cWH * 2, h - cWH * 2 );
	sRect.Set( cWH / iw, cWH / ih, cu, cv );
	GUI.DrawTextureWithTexCoords( dRect, tex, sRect );
}

// 数値を表示
public static void DrawNumber( Texture2D tex, int nx, int ny, int num ) {
	// Nine slots, 10 pixels apart and right-aligned; leading zeros are skipped, but the last digit
	// always shows. Example: 305 splits to 000000305, so 3, 0 and 5 are drawn at nx+60, nx+70 and
	// nx+80.
	bool numF = false;
	int[] numDes = new int[9];
	Decimal( num, numDes );
	for( int i = 0; i < 9; i++ ) {
		if( numF == false ) {
			numF = numDes[i] != 0;
		}
		if( numF == true || i == 8 ) {
			int d = numDes[i];
			int u = numUV[d,0];
			// Glyph offsets are measured from the top, so they are flipped by the 18-pixel glyph
			// height.
			int v = tex.height - 18 - numUV[d,1];
			DrawTexture( tex, nx, ny, u, v, 9f, 18f );
		}
		nx += 10;
	}
}

// マイナスを表示
public static void DrawNumM( Texture2D tex, int nx, int ny ) {
	DrawTexture( tex, nx, ny, numUV[10,0], tex.height - 18 - numUV[10,1], 9f, 18f );
}

// 言語用テクスチャと情報を指定
public static void SetLangInfo( Texture2D tex, int[,] uvwh ) {
	langTex = tex;
	langUVWH = uvwh;
}

// 言語テクスチャを表示
public static void DrawLangTex( int no, float x, float y ) {
	// Draws at the entry's own pixel size.
	DrawLangTex( no, x, y, langUVWH[no, 2], langUVWH[no, 3] );
}
// 言語テクスチャを指定サイズで表示
public static void DrawLangTex( int no, float x, float y, float w, float h ) {
	// Converts the entry's top-based y into a bottom-based v.
	int v = langTex.height - langUVWH[no, 1] - langUVWH[no, 3];
	DrawTexture(langTex, x, y,
				w, h,
				langUVWH[no, 0], v,
				langUVWH[no, 2], langUVWH[no, 3]);
}

// ボタン用タッチ入力情報を取得
public static void SetButtonLangInput() {
	// Cleared first so a frame without input leaves the Canceled phase, which ButtonLang never
	// accepts.
	ClearButtonLangInput();
	if ( Application.platform == RuntimePlatform.Android ) {
		if ( Input.touchCount > 0 ) {
			langBtnTP = Input.GetTouch( 0 ).phase;
			langBtnV2 = Input.GetTouch( 0 ).position;
		}
	}
	else {
		// A mouse release maps to Ended and a held button to Moved, matching the touch phases.
		if ( Input.GetMouseButtonUp( 0 ) ) {
			langBtnTP = TouchPhase.Ended;
			langBtnV2.x = Input.mousePosition.x;
			langBtnV2.y = Input.mousePosition.y;
		}
		else if ( Input.GetMouseButton( 0 ) ) {
			langBtnTP = TouchPhase.Moved;
			langBtnV2.x = Input.mousePosition.x;
			langBtnV2.y = Input.mousePosition.y;
		}
	}
	ConvInputGUI( ref langBtnV2 );
}

// タッチ入力情報を無効化
public static void ClearButtonLangInput() {
	langBtnTP = TouchPhase.Canceled;
	langBtnV2 = Vector2.zero;
}

// 言語ボタン
// ボタン用
public static bool ButtonLang( int no, float x, float y ) {
	int add = 0;
	int nx = (int)langBtnV2.x;
	// Input y counts up from the bottom, so it is flipped to the GUI's top-down rows.
	int ny = 800 - (int)langBtnV2.y;
	int bx = (int)x;
	int by = (int)y;
	int bw = langUVWH[no, 2];
	int bh = langUVWH[no, 3];
	// Strict comparisons leave the button's edge pixels outside the hit area.
	if (nx > bx && nx < (bx + bw) &&
		ny > by && ny < (by + bh)) {
		add = 1;
	}
	// While the pointer is inside, entry no + 1 is drawn instead, so each button needs two
	// consecutive entries.
	DrawLangTex( no + add, x, y );
	// Only a release inside counts. Clearing the input stops later buttons this frame from firing
	// on the same release.
	if (add > 0 && langBtnTP == TouchPhase.Ended) {
		// たまにボタン処理が２回発生する場合あり
		ClearButtonLangInput();
		return true;
	}
	return false;
}

// スコア追加
public static void AddScore( int add ) {
	nScore += add;
	// Capped at six digits.
	if ( nScore > 999999 ) {
		nScore = 999999;
	}
}

// エーテルを取得
public static void IncEther() {
	// Stops counting at 9999. Every 30th ether (30, 60, …) adds 100 points and raises flgEtherEff.
	if (nEther < 9999) {
		nEther += 1;
		if (nEther % 30 == 0) {
			AddScore(100);
			flgEtherEff = true;
		}
	}
}

// 進んだ距離の追加
public static void AddDistance( int add ) {
	nDistance += add;
	// Capped at nine digits, the width DrawNumber shows.
	if ( nDistance > 999999999 ) {
		nDistance = 999999999;
	}
}

// 10進数表示用に分解して格納
public static void Decimal( long num, int[] des ) {
	// Fills from the last slot backwards and drops any digits that don't fit; 1234 into 3 slots
	// gives 2, 3, 4.
	for( int i = des.Length - 1; i >= 0; i-- ) {
		des[i] = (int)(num % 10);
		num /= 10;
	}
}

// 指定角回転して返す
public static Vector3 RotV3( Vector3 v3, float ry ) {
	// Rotates about the Y axis by ry degrees; MultiplyVector ignores translation.
	return Matrix4x4.TRS( Vector3.zero, Quaternion.Euler( 0f, ry, 0f ), Vector3.one ).MultiplyVector( v3 );
}




}
