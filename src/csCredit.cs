/*
 * A credits screen that fades in, waits for the back button, fades out, then starts an async load
 * of the Title scene. Update moves through the STEP values, while OnGUI draws the window and
 * language images from imgUVWH rows registered in Start.
 */
using UnityEngine;

public class csCredit : MonoBehaviour
{
	public Texture2D	imgBg;
	public Texture2D	imgWin;
	public Texture2D	imgLine;

	public Texture2D	imgCredit;
	static int[,]	imgUVWH = {
		{0,113,210,64},{0,0,231,112},{232,0,172,52},{0,178,148,69},
	};

	public GUISkin	skinBtnBack;

	enum STEP {
		INIT=0,
		INIT_,
		MAIN,
		MAIN_,
		LOAD,
	}

	int		nextSceneNo;
	STEP	step;

	void Start()
	{
		nextSceneNo = -1;

		csCmn.SetLangInfo( imgCredit, imgUVWH );
	}

	void Update(){
		switch( step ){
		case STEP.INIT:
			csWipe.FadeIn();
			step = STEP.INIT_;
			break;
		case STEP.INIT_:
			if( csWipe.IsEnd() ){
				step = STEP.MAIN;
			}
			break;
		case STEP.MAIN:
			if( nextSceneNo >= 0 ){
				csWipe.FadeOut( 0.5f, true );
				step = STEP.MAIN_;
			}
			break;
		case STEP.MAIN_:
			if( csWipe.IsEnd() ){
				Application.LoadLevelAsync("Title");
				step = STEP.LOAD;
			}
			break;
		}
	}

	void OnGUI()
	{
		csCmn.SetGUIMatrix();
		csCmn.DrawTexture( imgBg, 0, 0 );

		csCmn.DrawWindow( imgWin,16,64,448,470 );

		csCmn.DrawLangTex( 0,  135, 137 );
		csCmn.DrawLangTex( 1,  126, 231 );
		csCmn.DrawLangTex( 2,  156, 388 );

		GUI.skin = skinBtnBack;
		if( GUI.Button(new Rect(375,685,100,112),"" ) ){
			// Presses during fades are ignored; LOAD has no case, so the load is requested once.
			if( step == STEP.MAIN ){
				nextSceneNo = 0;
				PlaySeEnter();
			}
		}
	}

	void PlaySeEnter(){
		audio.volume = csCmn.volSE/23f;
		audio.Play();
	}
}
