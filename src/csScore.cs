/*
 * Shows the best-run and lifetime totals held in csCmn as labels and numbers, redrawn on every
 * OnGUI call, after Start loads the label sheet for the current language. Update fades in, waits
 * in MAIN until the back button sets nextSceneNo, then fades out over 0.5 seconds and loads the
 * Title scene asynchronously.
 */
using UnityEngine;

public class csScore : MonoBehaviour {

	//---------------------------------------------------
	//変数宣言
	//---------------------------------------------------
	public GUISkin		skinBtnBack;
	public Texture2D	imgWin;
	public Texture2D	imgLine;
	public Texture2D	imgBg;
	public Texture2D	imgNum;
	public Texture2D[]	imgLang;

	/// <summary>
	/// -1 until the back button is pressed; Update only looks at it in MAIN.
	/// </summary>
	private int nextSceneNo;

	//表示をずらすオフセット
	static int [,] langUVWH =
	{
		{0, 0, 167, 65}, //NEW_RECORD
		{173, 3, 316, 65}, //RECORD
		{0, 88, 304, 65}, //HI_SCORE
		{2, 168, 210, 19}, //SCORE
		{2, 193, 210, 19},//DISTANCE
		{2, 218, 210, 19}, //ITEMS
		{216, 167, 210,19}, //PLAYED
		{216, 192, 210,19}, //DISTANCE
		{216, 217, 210,19}, //ITEMS
	};

	/// <summary>
	/// LOAD has no case in Update, so the screen does nothing more once the load starts.
	/// </summary>
	enum STEP
	{
		INIT = 0,
		INIT_,
		MAIN,
		MAIN_,
		LOAD
	};

	STEP step;

	//---------------------------------------------------
	//Unity側から呼び出される関数
	//---------------------------------------------------
	void Start () {
		//シーン番号ロードされていないシーンをさす。
		nextSceneNo = -1;
		
		csCmn.SetLangInfo(imgLang[csCmn.language], langUVWH);
	}

	void Update(){
		switch(step){
		case STEP.INIT:
			//フェードインをセット
			csWipe.FadeIn();
			step = STEP.INIT_;
			break;
		case STEP.INIT_:
			//フェードインが完了したら
			if (csWipe.IsEnd()==true){
				step = STEP.MAIN;
			}
			break;
		case STEP.MAIN:
	        if(nextSceneNo >= 0)
	        {
	            csWipe.FadeOut(0.5f, true);		// 0.5秒でフェードアウトする
	            step = STEP.MAIN_;
	        }
			break;
		case STEP.MAIN_:
			//フェードアウトが完了したら
			if(csWipe.IsEnd()){
		        //タイトル画面を読込む
				Application.LoadLevelAsync("Title");
				step = STEP.LOAD;
			}
			break;
		}
	}


	//カーソルの関数
	void OnGUI(){
		csCmn.SetGUIMatrix();
		//背景
		csCmn.DrawTexture(imgBg, 0, 0);
		//Window
		csCmn.DrawWindow(imgWin, 16, 32, 448, 580);
		//HI_SCORE
		csCmn.DrawLangTex(2, 98, 125);
		//リージョンA
		csCmn.DrawTexture(imgLine, 64, 162);
		//RECORD
		csCmn.DrawLangTex(1, 92, 340);
		//リージョンB
		csCmn.DrawTexture(imgLine, 64, 377);

		//新記録
		csCmn.DrawLangTex(3, 82, 208);
		csCmn.DrawLangTex(4, 82, 238);
		csCmn.DrawLangTex(5, 82, 268);
		csCmn.DrawNumber(imgNum, 291, 208, csCmn.hScore);
		csCmn.DrawNumber(imgNum, 291, 238, csCmn.hDistance);
		csCmn.DrawNumber(imgNum, 291, 268, csCmn.hEther);
		csCmn.DrawNumM(imgNum, 384, 238);

		//累計記録
		csCmn.DrawLangTex(6, 82, 422);
		csCmn.DrawLangTex(7, 82, 452);
		csCmn.DrawLangTex(8, 82, 482);
		csCmn.DrawNumber(imgNum, 291, 422, csCmn.tPlayed);
		csCmn.DrawNumber(imgNum, 291, 452, csCmn.tDistance);
		csCmn.DrawNumber(imgNum, 291, 482, csCmn.tEther);
		csCmn.DrawNumM(imgNum, 384, 452);

		//タイトルへ戻るボタン
		GUI.skin = skinBtnBack;
		// Honoured only in MAIN, so presses during either fade are ignored; nothing is saved here.
		if( GUI.Button(new Rect(367, 684, 100, 112), string.Empty) && step == STEP.MAIN){
			nextSceneNo = 0;
            PlaySeEnter();
		}
	}
		
	private void PlaySeEnter(){
        // Follows the SE setting, step 23 giving full volume 1.0.
        audio.volume = csCmn.volSE / 23.0f;
        audio.Play();
	}
}	
