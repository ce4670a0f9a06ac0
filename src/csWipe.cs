/*
 * Fades a full-screen texture in or out over real time, so a zero time scale does not stop it. The
 * state is static, so any code can start a fade and poll IsEnd. Type 1 raises opacity to full and
 * type 0 lowers it to zero. A loading animation is drawn once a loading fade passes 90% opacity.
 */
using UnityEngine;

public class csWipe : MonoBehaviour {
	public Texture2D	texW;
	public Texture2D	texLoad;

	private static Color col = Color.black;
	private static float bef;
	private static float cnt;
	private static float max;
	private static int type;
	private static bool loadF;
	private static int loadC;

private void Start() {
	bef = Time.realtimeSinceStartup;
	col = Color.black;
	Clear();
}

private void Update() {
	float now = Time.realtimeSinceStartup;
	// Elapsed time accumulates up to max, so cnt / max ends at exactly 1.
	cnt += (now - bef);
	if (cnt >= max) {
		cnt = max;
	}
	bef = now;
}

private void OnGUI() {
	csCmn.SetGUIMatrix();
	float a = cnt / max;
	if (type == 0) {
		a = 1f - a;
	}
	if (a > 0f) {
		col.a = a;
		GUI.color = col;
		GUI.depth = -100;
		GUI.DrawTexture( new Rect( 0f, 0f, 480f, 800f ), texW );
		// ロード中ならマーク表示
		if( loadF && (a > 0.9f) ) {
			GUI.color = Color.white;
			// loadC runs 0–14: frames 0–7 come from the row at v = 36 and frames 8–14 from v = 0.
			// It advances once per OnGUI call.
			int u = 51 * (loadC % 8);
			int v = 36 * (1 - loadC / 8);
			csCmn.DrawTexture( texLoad, 340f, 754f, 357f, 0f, 120f, 14f );
			csCmn.DrawTexture( texLoad, 303f, 723f, u, v, 51f, 36f );
			loadC = (loadC + 1) % 15;
		}
	}
	csCmn.DrawGUIMask();
}

// ワイプ状態クリア
public static void Clear() {
	type = 0;
	max = 0.5f;
	// cnt equal to max with type 0 gives zero alpha, so nothing is drawn and IsEnd is already
	// true.
	cnt = 0.5f;
	loadF = false;
	loadC = 0;
}

// 画面を真っ黒にする
public static void Black() {
	Black( false );
}
public static void Black( bool load ) {
	type = 1;
	max = 0.5f;
	// Full opacity at once, with no fade.
	cnt = 0.5f;
	loadF = load;
}

// フェードイン
public static void FadeIn() {
	FadeIn( 0.5f );
}
public static void FadeIn( float time ) {
	type = 0;
	cnt = 0f;
	max = time;
	loadF = false;
}

// フェードアウト
public static void FadeOut() {
	FadeOut( 0.5f );
}
public static void FadeOut( float time ) {
	FadeOut( time, false );
}
public static void FadeOut( float time, bool load ) {
	type = 1;
	cnt = 0f;
	max = time;
	loadF = load;
	loadC = 0;
}

// ワイプ終了判定
public static bool IsEnd() {
	return cnt >= max;
}




}
