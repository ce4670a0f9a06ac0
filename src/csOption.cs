/*
 * Runs the options screen: after a fade-in, Update reads one touch or the mouse each frame, lets
 * the player drag two volume sliders and flick two gears (tutorial on/off and one of four
 * languages), and writes each change straight into csCmn's shared settings. OnGUI redraws
 * everything from those settings and from the drag and spin state Update leaves in the arrays, and
 * it also advances the gear spin. The back button saves and sets nextSceneNo, which Update turns
 * into a fade-out and an asynchronous load of Title.
 */
using UnityEngine;

public class csOption : MonoBehaviour {

	/// <summary>
	/// Pixel span used only for a slider's touch zone: value 12 puts the zone's cursor X at 76 + 12
	/// * 296 / 24 = 224.
	/// </summary>
	private const int moveGearW = 296;

	//---------------------------------------------------
	//変数宣言
	//---------------------------------------------------
	public GUISkin		skinBtnBack;
	public Texture2D	imgWin;
	public Texture2D	imgLine;
	public Texture2D	imgGearBase;
	public Texture2D	imgGearAnim;
	public Texture2D	imgBarBase;
	public Texture2D	imgBar;
	public Texture2D	imgBarCursor;
	public Texture2D	imgBg;
	public Texture2D[]	imgLang;

	/// <summary>
	/// 0 when no slider is held, 1 while BGM is dragged, 2 while SE is dragged; OnGUI also uses it
	/// to pick which cursor to draw half a step ahead.
	/// </summary>
	private int moveModeNum;

	private int nextSceneNo;
	
	/// <summary>
	/// Per-slider drag state, index 0 BGM and 1 SE: X where the current step began, latest X, and
	/// their difference.
	/// </summary>
	private float [] startPosX = new float[2];
	private float [] nextPosX = new float[2];
	private float [] moveX = new float[2];
	private int [] offY = {206, 299};
	private bool [] gearRot = new bool[2];
	/// <summary>
	/// gearRotA holds the flick direction (-1 or 1) and gearRotC counts OnGUI calls since the spin
	/// began; index 0 is tutorial, 1 language.
	/// </summary>
	private int [] gearRotA = new int[2];
	private int [] gearRotC = new int[2];
	private bool [] gearMove = new bool[2];
	private int [] gearPosX = new int[2];
	private int [] gearY = {402, 505};
	/// <summary>
	/// Screen X of the cursor for each volume step 0 to 23, filled in Start.
	/// </summary>
	private int [] barCursorPosX = new int[24];
	//表示をずらすテキスト
	static int [,] langUVWH =
	{
		{0, 0, 199, 66},
		{0, 67, 180, 19}, //BGM VOLUME
		{0, 87, 180, 19}, //SE VOLUME
		{0, 107, 180, 19}, //TUTORIAL
		{200, 0, 180, 19}, //LANGUAGE
		{200, 20, 97, 32}, //ON
		{181, 67, 97, 32}, //OFF
		{298, 20, 97, 32},
		{279, 53, 97, 32},
		{279, 86, 97, 32},
		{396, 0, 97, 32},
	};

	//LANGUAGE切替のアイコン位置をずらすための値
	//実際にはY値以外をずらす
	static int [] gearMesXL =
	{
		-11, -23, -41, -54, -62, -68, -70, -69, 0, 0, 0, 0
	};

	/// <summary>
	/// These tables are indexed by gear frame 0 to 11: XL/XR offset the left and right text from X
	/// 207, WL/WR scale the 97-pixel text width, and zero hides that side, so both texts show only
	/// in frames 5 to 7.
	/// </summary>
	static float [] gearMesWL =
	{
		0.99f, 0.94f, 0.89f, 0.8f, 0.68f, 0.5f, 0.32f, 0.1f, 0, 0, 0, 0
	};
	
	static int [] gearMesXR =
	{
		0, 0, 0, 0, 0, 127, 107, 87, 67, 44, 18, 0
	};
	
	static float [] gearMesWR =
	{
		0, 0, 0, 0, 0, 0.13f, 0.32f, 0.5f, 0.65f, 0.8f, 0.89f, 1
	};

	/// <summary>
	/// LOAD has no case in Update, so nothing more happens once the load starts.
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
		moveModeNum = 0;
		nextSceneNo = -1;
		// Spreads 23 gaps over 287 pixels: step 0 gives 75 + (int)0.4275 = 75, step 1 gives 75 +
		// (int)12.93 = 87, step 23 gives 75 + 287 = 362.
		for(int i = 0; i < 24; i++){
			//バーの移動幅
			barCursorPosX[i] = 75 + (int)(287.57f * (i) / 23f + 0.4275f);
		}	
		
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
			//シーンが未読込みの場合のみ
			if(nextSceneNo == -1){
				//タッチ状態の取得
				TouchPhase phase = TouchPhase.Canceled;
				Vector2 pos = Vector2.zero;
				// On Android only the first touch counts; elsewhere the left mouse button is
				// mapped onto touch phases, and with nothing pressed phase stays Canceled so no
				// branch below reacts.
				if( Application.platform == RuntimePlatform.Android ){
					if( Input.touchCount > 0 ){
						phase = Input.GetTouch(0).phase;
						pos = Input.GetTouch(0).position;
					}
				}else{
					if( Input.GetMouseButtonDown(0) ){
						phase = TouchPhase.Began;
					}else if( Input.GetMouseButton(0) ){
						phase = TouchPhase.Moved;
					}else if( Input.GetMouseButtonUp(0) ){
						phase = TouchPhase.Ended;
					}
					pos.x = Input.mousePosition.x;
					pos.y = Input.mousePosition.y;
				}
				csCmn.ConvInputGUI(ref pos);

				//sliderBar処理
				switch( phase ){
				case TouchPhase.Began:
					// A slider is grabbed only when none is held and the press is near its cursor:
					// for BGM (offY 206) Y must lie in 510 to 619, and at value 12 X in 199 to
					// 308.
					if(moveModeNum == 0){
						//押した場所の検出
						for (int i = 0; i < 2; i++){
							//音量
							int val;
							if(i == 0){
								val = csCmn.volBGM;
							}else{
								val = csCmn.volSE;
							}
							//スライド範囲
							if(pos.y <= (800 - offY[i]) + 25 && pos.y >= (800 - offY[i]) - 59 - 25){
								//カーソル位置
								int posx = 76 + val * moveGearW / 24;
								//タッチ範囲
								if(pos.x >= (posx) - 25 && pos.x <= (posx) + 59 + 25){
									//押している場所をスライ度バーの実行フラグに入れる。
									moveModeNum = 1 + i;                                           
		                            startPosX[i] = nextPosX[i] = pos.x;
					                moveX[i] = 0.0f;
								}
							}
						}						
					}
					break;
				case TouchPhase.Moved:
				case TouchPhase.Ended:
					if(moveModeNum != 0){
						//	〇〇のスライドバー移動中の処理
						for (int i = 0; i < 2; i++){
							if(moveModeNum == 1 + i){
								//音量
								int val;
								if(i == 0){
									val = csCmn.volBGM;
								}else{
									val = csCmn.volSE;
								}
								//スライド範囲
								if(pos.y <= (800 - offY[i]) + 25 && pos.y >= (800 - offY[i]) - 59 - 25){
									//最終押下位置
									nextPosX[i] = pos.x;
									//移動幅の決定
									float wid = 74 / 6f;
									// A drag of 74/6 ≈ 12.33 pixels moves one step and resets the
									// start to the finger, so a 30-pixel jump within one frame
									// still moves only one step.
									moveX[i] = nextPosX[i] - startPosX[i];
									//指の移動幅がバーの移動値以上になれば
									if(moveX[i] >= wid || moveX[i] <= -wid){
										//開始場所の更新
					                    startPosX[i] = nextPosX[i];
	                    				//スライダの移動処理
					                    if(moveX[i] > 0 && val < 23){
											val += 1;
					                    }                           
					                    if(moveX[i] < 0 && val > 0) {
											val -= 1;
					                    }
					                    moveX[i] = 0.0f;
					                    if(i == 0){
										    // BGM changes reach the playing music at once; SE
										    // volume applies at the next PlaySeEnter.
										    csCmn.volBGM = val;
											SetBgmVol();
										}else{
										    csCmn.volSE = val;
									    }
									}
								}
							}
						}
						//スライダバー終了処理
						if(phase == TouchPhase.Ended){
							// Releasing the SE slider plays the enter sound at the new volume;
							// release clears the hold even outside the slider band.
							if(moveModeNum == 2){
								PlaySeEnter();
							}
							moveModeNum = 0;
						}			
					}
					break;
				}
	
				//言語切り替え・チュートリアル切り替え処理
				for(int i = 0; i < 2; i++){
					// A spinning gear ignores input. A press between X 120 and 360 in its band
					// arms it; a horizontal drag over 13 pixels flips its setting once and starts
					// the spin.
					if(!gearRot[i]){
						switch( phase ){
						case TouchPhase.Began:
							//ギア投Vの場所決定
							if(!gearMove[i] && pos.x > 120 && pos.x < 360 && pos.y <= (800 - gearY[i] + 8) && pos.y >= (800 - gearY[i]) - 68 - 8){
								gearMove[i] = true;
			                    gearPosX[i] = (int)pos.x;
							}
							break;
						case TouchPhase.Moved:
						case TouchPhase.Ended:
							if(gearMove[i] && Mathf.Abs(pos.x - gearPosX[i]) > 13){
								int val = (pos.x < gearPosX[i]) ? -1 : 1;
			                    if(i == 1){
			                    	// Left drag (val -1) goes to the next language, right to the
			                    	// previous, wrapping: language 3 dragged left gives (3 + 4 +
			                    	// 1) % 4 = 0.
			                    	csCmn.language = (csCmn.language + 4 - val) % 4;
			                    }else{
			                    	csCmn.tutoSW = !csCmn.tutoSW;
			                    }
								gearMove[i] = false;
			                    gearRot[i] = true;
			                    gearRotA[i] = val;
			                    gearRotC[i] = 0;
			                    PlaySeEnter();
							}		
							if( phase == TouchPhase.Ended){
								gearMove[i] = false;
							}
							break;
						}
					}
				}
			}else if(nextSceneNo >= 0){
				csWipe.FadeOut(0.5f, true);
				step = STEP.MAIN_;
			}
			break;
		case STEP.MAIN_:
			if(csWipe.IsEnd()){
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
		csCmn.DrawWindow(imgWin, 16, 44, 448, 590);
		csCmn.DrawLangTex(0, 145, 108);
		//スライダー1
		csCmn.DrawTexture(imgLine, 64, 174);
		csCmn.DrawTexture(imgBarBase, 82, 216);
		// The fill is cropped to reach the cursor: width 75 + 26 - 82 = 19 at volume 0, 306 at 23.
		int uvw = barCursorPosX[csCmn.volBGM] + 26 - 82;
		csCmn.DrawTexture(imgBar, 82, 216, 0.0f,0.0f, uvw, 51);
		//BGM_VOLUME
		csCmn.DrawLangTex(1, 98, 182);
		//スライダー2
		csCmn.DrawTexture(imgLine, 64, 269);
		csCmn.DrawTexture(imgBarBase, 82, 309);
		uvw = barCursorPosX[csCmn.volSE] + 26 - 82;
		csCmn.DrawTexture(imgBar, 82, 309, 0.0f,0.0f, uvw, 51);
		//SE_VOLUME
		csCmn.DrawLangTex(2, 98, 275);
		//TUTORIAL_リージョン
		csCmn.DrawTexture(imgLine, 64, 363);
		//ON_OFF_リージョン
		csCmn.DrawLangTex(3, 98, 369);
		csCmn.DrawTexture(imgLine, 64, 465);
		//言語切り替え
		csCmn.DrawLangTex(4, 98, 471);
		
		//スライダ表示
		for (int i = 0; i < 2; i++){
			//最終表示位置
			int val;
			if(i == 0){
				val = csCmn.volBGM;
			}else{
				val = csCmn.volSE;
			}
			float uvx = 45 * (val % 8);
			int orgx = barCursorPosX[val];
			float wid = 74 / 6f;
			//押下中処理
			if(moveModeNum == 1 + i){
				// A held drag of 3 pixels up to one step shows the cursor halfway: sprite 22.5
				// pixels on and X moved by (int)wid / 2 = 6, unless the value is already at that
				// end.
				if(3 <= moveX[i] && moveX[i] < wid){
					if(val != 23){
						uvx += 22.5f;
						orgx += (int)wid / 2;
					}
				}else if(-wid < moveX[i] && moveX[i] <= -3){
					if(val != 0){
						uvx += 22.5f;
						orgx -= (int)wid / 2;
					}
				}
			}
			csCmn.DrawTexture(imgBarCursor, orgx, offY[i], uvx);
		}
	
		//language変更、TURTORIAL設定
		for(int i = 0; i < 2; i++){
			//現在表示中のテロップ
			int t0 = 7 + csCmn.language;
			//回転後のテロップ
			int t1 = 7 + (csCmn.language + 4 + ((gearRotA[i] < 0 ) ? -1 : 1)) % 4;
			//TUTORIALの場合
			if(i == 0){
				// Update has already switched the setting, so t0 is the new text and t1 the old: a
				// left drag took language 1 to 2, giving t1 = 7 + (2 + 4 - 1) % 4 = 8, language
				// 1's row.
				t0 = (csCmn.tutoSW ? 5 : 6);
				t1 = (csCmn.tutoSW ? 6 : 5);
			}
			//回転中
			if(gearRot[i]){
				// One frame per 4 OnGUI calls, which Unity may make several times per frame; after
				// 48 calls v reaches 12 and the spin ends.
				int v = (++gearRotC[i]) / 4;
				if(v < 12){
					//回転中
					if(gearRotA[i] > 0){
						// A rightward flick plays the frames backwards with the texts swapped.
						v = 11 - v;
						int n = t0;
						t0 = t1;
						t1 = n;
					}
                    //ギア回転画像から現在の回転位置を決定し表示
					//挟まれるテキストは初期状態+ギアのCOUNTから大体の位置を決定
					csCmn.DrawTexture(imgGearAnim, 98, gearY[i], 291 * (v / 6), 389 - 75 * (v % 6), 291, 61);
                    //テキスト表示
                    float wid = langUVWH[5,2] * gearMesWL[v];
                    // Frame v comes from two 291-pixel columns of six 75-pixel rows, e.g. v 7 from
                    // (291, 314); row 5's 97 by 32 size is used for every label clipped here.
                    if(wid > 0){
                    	csCmn.DrawLangTex(t1, 207 + gearMesXL[v], gearY[i] + 13, wid, langUVWH[5,3]);
                    }
                    wid = langUVWH[5,2] * gearMesWR[v];
                    if(wid > 0) {
                    	csCmn.DrawLangTex(t0, 207 + gearMesXR[v], gearY[i] + 13, wid, langUVWH[5,3]);
                    }
				}else{
				//終了処理
					gearRot[i] = false;
					//languageの場合はテキスト情報を変更
					if(i == 1){
						// The label sheet changes only when the spin ends, so spinning texts still
						// come from the previous sheet.
						csCmn.SetLangInfo(imgLang[csCmn.language], langUVWH);
					}
				}
			}
			//回転してない場合(回転終了時,回転中から)
			if(!gearRot[i]){
               	//ギアの表示
               	csCmn.DrawTexture(imgGearBase, 98, gearY[i]);
               	//現在の言語を表示
               	csCmn.DrawLangTex(t0, 207, gearY[i] + 13);
           	}
		}

		//GUI処理
		GUI.skin = skinBtnBack;
		// Honoured only in MAIN, so presses during fades do nothing; settings are saved before
		// leaving.
		if( GUI.Button(new Rect(367, 684, 100, 112), string.Empty) && step == STEP.MAIN ){
			csCmn.Save();
            nextSceneNo = 0;
            PlaySeEnter();
		}
	}

	private void PlaySeEnter(){
        // Maps step 0..23 to 0..1 on this object's AudioSource, e.g. 23 gives 1.0.
        audio.volume = csCmn.volSE / 23.0f;
        audio.Play();
	}

	private void SetBgmVol(){
        // Left alone while csTitle holds no title music.
        if(csTitle.titleBgm != null){
        	csTitle.titleBgm.audio.volume = csCmn.volBGM / 23.0f;
        }
	}
}
