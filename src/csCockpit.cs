/*
 * Draws the in-game HUD and its overlays with immediate-mode GUI: flip-animated score and ether
 * counters, an ether tank gauge, a distance milestone pop-up, coin, boss and tutorial marks, and
 * the pause, control-tutorial and game-over panels. FixedUpdate advances the animation counters
 * from the shared csCmn state, and only while the game is neither dead, paused nor showing the
 * control tutorial. OnGUI reads those counters to draw, and it also handles the buttons. Other
 * code triggers the coin, boss and tutorial effects through static setters, and Start clears them.
 * A pressed button sets nextSceneNo, and Update then fades out and loads the "Init" scene; pausing
 * freezes Time.timeScale, and resuming goes through a three-second real-time countdown.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////
//
//      コックピット
//
/////////////////////////////////////////////////////////////////////
public class csCockpit : MonoBehaviour
{
    ///////////////////////////////////////////////////
    //      Define
    ///////////////////////////////////////////////////
    private const int FRAMECNT = 3;

    ///////////////////////////////////////////////////
    //      Member
    ///////////////////////////////////////////////////
    // スタティック
    private static int SCORENUM_MAX = 6;
    private static int ETHERNUM_MAX = 4;
    /// <summary>
    /// Distances at or below 1000 that start the distance pop-up; above 1000, every multiple of 500
    /// starts it instead.
    /// </summary>
    private static int[] popBoardNum = new int[] { 100, 200, 300, 500, 1000 };

    /// <summary>
    /// Maps a digit's flip counter (0 to 11) to one of four flip frames, three counts each; for
    /// example, count 7 gives frame 2. OnGUI reads it only while the counter is below 12.
    /// </summary>
    private static int[] cntBTbl = new int[]{
        0, 0, 0,
        1, 1, 1,
        2, 2, 2,
        3, 3, 3
    };

    /// <summary>
    /// For flip frames 0 and 1 only, the rows by which the outgoing large digit is pushed down and
    /// cut short; frame 1 moves it down 12 and leaves 10 of its 22 rows.
    /// </summary>
    private static int[] cntBNTbl = new int[]{
        2, 12,
        0,  0
    };

    /// <summary>
    /// For flip frames 1 to 3, the value subtracted from 15 and added to 7 when the incoming large
    /// digit is drawn; frame 3 gives 4 and 18.
    /// </summary>
    private static int[] cntBSTbl = new int[]{
        0,  0,
        3, 11
    };

    /// <summary>
    /// Small-digit counterpart of cntBNTbl, applied against the 18-row ether digits.
    /// </summary>
    private static int[] cntSNTbl = new int[]{
        2, 10,
        0,  0
    };

    /// <summary>
    /// Small-digit counterpart of cntBSTbl, subtracted from 13 and added to 5; frame 3 gives 1 and
    /// 17.
    /// </summary>
    private static int[] cntSSTbl = new int[]{
        0,  0,
        3, 12
    };

    /// <summary>
    /// Pairs of (height scale, y offset) for pop-up frames 0 to 9, passed to drawDistanceNo. Frames
    /// 0 to 4 have a scale of 0, so the number is drawn with zero height until frame 5.
    /// </summary>
    private static float[] disH = new float[]{
        0.0f, 0.0f,
        0.0f, 0.0f,
        0.0f, 0.0f,
        0.0f, 0.0f,
        0.0f, 0.0f,
        0.5f, 3.0f,
        0.8f, 0.0f,
        1.0f, 0.0f,
        0.9f, -1f,
        1.0f, 0f
    };

    /// <summary>
    /// Rows of four values that are passed with datL.imgLang_P to csCmn.SetLangInfo before the
    /// pause and game-over panels draw language ids 0 to 7.
    /// </summary>
    private static int[,] langUVWH_P = new int[,]{
        {   0,   0, 417, 103 },
        {   0, 104, 417, 103 },
        {   0, 208, 417, 103 },
        {   0, 312, 417, 103 },
        {   0, 416, 159,  60 },
        {   0, 477, 180,  19 },
        { 160, 416, 180,  19 },
        { 160, 436, 180,  19 }
    };

    /// <summary>
    /// Rows for the confirm dialog's sheet, datL.imgLang_M; the dialog uses ids 0, 1 and 3.
    /// </summary>
    private static int[,] langUVWH_M = new int[,]{
        {   0,   0, 360,  49 },
        {   0,  50, 168,  69 },
        {   0, 120, 168,  69 },
        { 169,  50, 168,  69 },
        { 169, 120, 168,  69 }
    };

    /// <summary>
    /// Rows for the gyro tutorial image imgTuto[8]. OnGUI reads columns 0 to 3 as source x, y,
    /// width and height, and subtracts column 5 from the draw y. It picks row 0 or 2 by blink
    /// state.
    /// </summary>
    private static int[,] gyroRect = new int[,]{
        {   0, 219, 180, 152, 0, -66 },
        {   0,   0, 180, 218, 0,   0 },
        { 181,   0, 180, 218, 0,   0 }
    };

    // エフェクト
    private static bool coinEffFlg = false;   // エフェクトフラグ
    /// <summary>
    /// Coin effect state is static so that SetCoinEff works without an instance. The count rises
    /// 0.5 per fixed step, and its integer part picks the frame.
    /// </summary>
    private static float coinEffCnt;          // エフェクトカウント
    /// <summary>
    /// Selects a block of nine consecutive frames in imgCoin.
    /// </summary>
    private static int coinEffId;             // エフェクトID
    private static Vector2 coinEffSta;        // エフェクト始点
    /// <summary>
    /// Current draw position, interpolated from coinEffSta toward (340, -32).
    /// </summary>
    private static Vector2 coinEffPos;        // エフェクト座標

    // ボスマーク
    private static bool bossMarkFlg = false;  // ボスマークフラグ
    /// <summary>
    /// Blink visibility, recomputed on every fixed step while bossMarkFlg is set.
    /// </summary>
    private static bool bossMarkOn = false;   // ボスマーク表示
    private static float bossMarkCnt;         // ボスマークカウント
    /// <summary>
    /// Id 0 draws imgBossMark; any other id draws imgCaution, moved down by (id-1)*416.
    /// </summary>
    private static int bossMarkId = 0;        // ボスマークID

    // チュートリアル
    private static bool tutoMarkFlg = false;  // チュートリアクマークフラグ
    private static bool tutoMarkOn = false;   // チュートリアクマーク表示
    private static float tutoMarkCnt;         // チュートリアクマークカウント
    private static int tutoMarkImg;           // チュートリアクマーク画像番号
    /// <summary>
    /// Ids 0 to 3 draw one image through tutoId2imgNo, id 4 draws a pair, and higher ids use the
    /// gyro sheet.
    /// </summary>
    private static int tutoMarkId = 0;        // チュートリアクマークID

    // ステップ
    private enum STEP{		// 処理状態
        /// <summary>
        /// INIT starts the fade-in, INIT_ waits for it, MAIN waits for nextSceneNo, MAIN_ waits for
        /// the fade-out and then loads, and LOAD stops all further Update work.
        /// </summary>
        INIT,
        INIT_,
        MAIN,
        MAIN_,
        LOAD
    };
    /// <summary>
    /// Overlay state used by OnGUI, separate from uStep. Value 0 covers play, pause and tutorial;
    /// values 1 to 3 are the 3-2-1 resume countdown.
    /// </summary>
    private int step = 0;

    // ポーズメニュー
    private int selMenu = 0;
    /// <summary>
    /// Real-time stamp taken when the countdown starts. It is compared with realtimeSinceStartup
    /// because Time.timeScale stays 0 during the countdown.
    /// </summary>
    private float keepTime = 0.0f;

    // スコア
    private int etherCnt = 0;

    // 進行距離ポップアニメ
    private bool popBoard = false;
    /// <summary>
    /// Fixed steps since the pop-up started. The pop-up ends at 96, and OnGUI divides the count by
    /// 3 to get the animation phase.
    /// </summary>
    private int popBoardCnt = 0;

    // エーテルエフェクト
    private float etherEffCnt = 0.0f;

    // 初心者説明
    private bool ctrlFlg = false;
    private int ctrlPage = 0;

    // ボタン押下
    private int nextSceneNo = -1;

    // ポーズフェードアニメ
    private float pauseWipeCnt = 0.0f;
    /// <summary>
    /// Starting offsets for the three panel parts: index 0 moves the window, 1 the Retry/Select
    /// buttons, and 2 the back button sideways.
    /// </summary>
    private float[] pauseWipeS = new float[]{ -500.0f, 500.0f,  200.0f };
    /// <summary>
    /// Offsets for the current frame, written by pausePopAnim and EndPausePopAnim.
    /// </summary>
    private int[] pauseWipeP = new int[3];
    /// <summary>
    /// Scale of the high-score badge; it falls from 3 to 1 during the slide-in.
    /// </summary>
    private float pauseWipeH = 0.0f;

    // 効果音
    private float beforTime = 0.0f;
    /// <summary>
    /// Real time since the previous OnGUI call, in thirtieths of a second, so panel animations keep
    /// running while timeScale is 0.
    /// </summary>
    private float diffTime = 0.0f;
    public AudioClip seEnter;
    /// <summary>
    /// Created in Start; PlaySeEnter replays it for every accepted button press.
    /// </summary>
    private AudioSource seAS;

    // データ
    private STEP uStep;                           // 処理状態
    /// <summary>
    /// True while a score digit is playing its flip; chgScoreNum_B holds the digit last seen, so a
    /// change can be detected.
    /// </summary>
    private bool[] chgScoreFlag_B = new bool[SCORENUM_MAX]; // スコア変更フラグ
    private int[] chgScoreCnt_B = new int[SCORENUM_MAX];    // スコア変更カウント
    private int[] chgScoreNum_B = new int[SCORENUM_MAX];    // スコア変更値
    /// <summary>
    /// Ether counterparts of the three score arrays above.
    /// </summary>
    private bool[] chgScoreFlag_S = new bool[ETHERNUM_MAX];
    private int[] chgScoreCnt_S = new int[ETHERNUM_MAX];
    private int[] chgScoreNum_S = new int[ETHERNUM_MAX];

    private int[] scoreNum = new int[SCORENUM_MAX];       // スコア表示値
    private int[] etherNum = new int[ETHERNUM_MAX];       // エーテル表示値
    /// <summary>
    /// Ten digits of the milestone distance, filled once when the pop-up starts.
    /// </summary>
    private int[] distanceNum = new int[10];              // ポップアニメ表示値
    /// <summary>
    /// Maps tutoMarkId 0 to 3 to an imgTuto index; adding 4 selects the lit variant.
    /// </summary>
    private int[] tutoId2imgNo = new int[]{ 3, 2, 0, 1 }; // チュートリアル画像番号
    /// <summary>
    /// Indexed by nextSceneNo, so 0 leads to "Title" and 1 to "Game".
    /// </summary>
    private string[] levelName = new string[]{ "Title", "Game" }; // シーン名
    public Texture2D imgScrBase;
    public Texture2D imgScrBNo;
    public Texture2D imgScrSNo;
    public Texture2D imgWin;
    public Texture2D imgLine;
    public Texture2D imgScore;
    public Texture2D imgBtnBack;
    public Texture2D imgTankBase;
    public Texture2D imgTank;
    public Texture2D imgDistanceBase;
    public Texture2D imgDistanceAnim;
    public Texture2D imgDistanceNo;
    public Texture2D imgScoreBoardAnimB;
    public Texture2D imgScoreBoardAnimS;
    public Texture2D imgNum;
    public Texture2D imgCnt1;
    public Texture2D imgCnt2;
    public Texture2D imgCnt3;
    public Texture2D imgHighScore0;
    public Texture2D imgHighScore1;
    public Texture2D[] imgCoin;
    public Texture2D[] imgEtherEff;
    public Texture2D imgBossMark;
    public Texture2D imgCaution;
    public Texture2D[] imgTuto;
    /// <summary>
    /// Language data component, taken in Awake from an instantiated prefab.
    /// </summary>
    private csDataLang datL;
    public GUISkin skinBtnPause;
    public GUISkin skinBtnBack;
    public GUISkin skinBtnTutoEnd;
    public GUISkin skinBtnTutoNext;
    public GUISkin skinBtnTutoBack;

    ///////////////////////////////////////////////////
    //      コインエフェクトセット
    ///////////////////////////////////////////////////
    public static void SetCoinEff( int id, Vector2 v2 )
    {
        // Restarts the effect even if one is already running; the start point is v2 moved by (-74,
        // -78).
        coinEffFlg = true;
        coinEffCnt = 0.0f;
        coinEffId = id;

        coinEffSta.x = v2.x - 74;
        coinEffSta.y = v2.y - 78;
        coinEffPos   = coinEffSta;
    }

    ///////////////////////////////////////////////////
    //      ボスマークセット
    ///////////////////////////////////////////////////
    public static void SetBossMark( int id )
    {
        // bossMarkOn is cleared so that nothing shows until the next fixed step decides the blink.
        bossMarkFlg = true;
        bossMarkOn  = false;
        bossMarkCnt = 0.0f;
        bossMarkId  = id;
    }

    ///////////////////////////////////////////////////
    //      チュートリアルマークセット
    ///////////////////////////////////////////////////
    public static void SetTuoMark( int id )
    {
        // Same restart pattern as SetBossMark, for the tutorial mark.
        tutoMarkFlg = true;
        tutoMarkOn  = false;
        tutoMarkCnt = 0.0f;
        tutoMarkId  = id;
    }

    ///////////////////////////////////////////////////
    //  スタート
    ///////////////////////////////////////////////////
    void Awake()
    {
        // Loads the prefab named "DataLang" plus csCmn.language from Resources. Awake runs before
        // Start, so datL is set before the first OnGUI reads it.
        GameObject obj = (GameObject)Instantiate( Resources.Load( "DataLang" + csCmn.language ) );
        datL = obj.GetComponent<csDataLang>();

        // Runs after the instantiation, so the newly used prefab data is kept.
        Resources.UnloadUnusedAssets();
    }

    ///////////////////////////////////////////////////
    //  スタート
    ///////////////////////////////////////////////////
    void Start()
    {
        // コイン
        coinEffFlg = false;

        // ボスマーク
        bossMarkFlg = false;

        // チュートリアルマーク
        tutoMarkFlg = false;
        // Static effect state outlives a scene reload, so the flags are cleared here; otherwise a
        // mark set in the previous run would keep drawing.
        tutoMarkOn  = false;

        // 状態＆メニュー
        step     = 0;
        selMenu  = 0;
        keepTime = 0.0f;

        // スコア
        etherCnt = 0;

        // 進行距離ポップアニメ
        popBoard    = false;
        popBoardCnt = 0;

        // 初心者説明
        ctrlFlg = csCmn.tutolFlg;
        // When csCmn.tutolFlg is set, play starts with the control tutorial open, which holds
        // FixedUpdate and game time until it is closed.
        ctrlPage = 0;

        // ボタン押下
        nextSceneNo = -1;

        // ポーズ
        pauseWipeCnt = 0.0f;
        // Seeds the real-time stamp so that OnGUI's first diffTime spans only the time since
        // Start.
        beforTime    = Time.realtimeSinceStartup;

        // 効果音
        seAS = gameObject.AddComponent<AudioSource>();
        seAS.volume = csCmn.volSE / 23.0f;
        seAS.loop = false;
        // The clip is assigned once, and every button sound replays it.
        seAS.clip = seEnter;
    }

    ///////////////////////////////////////////////////
    //  アップデート
    ///////////////////////////////////////////////////
    void Update()
    {
        // uStep starts at INIT, the enum's first value. Update keeps being called while timeScale
        // is 0, so fades and scene loads still work during pause or death.
        switch ( uStep )
        {
            case STEP.INIT:             // 初期化
                csWipe.FadeIn();
                uStep = STEP.INIT_;
                break;

            case STEP.INIT_:            // ワイプ中
                if ( csWipe.IsEnd() )
                    uStep = STEP.MAIN;
                break;

            case STEP.MAIN:             // メイン
                // フェードアウト
                if ( nextSceneNo >= 0 ) {
                    // The second argument is true for every target except scene 1.
                    csWipe.FadeOut( 0.5f, (nextSceneNo != 1) );
                    uStep = STEP.MAIN_;
                }
                break;

            case STEP.MAIN_:
                // ワイプ中
                if ( csWipe.IsEnd() ) {
                    // Hands the target level name to csInit and then loads the "Init" scene;
                    // nextSceneNo is only ever set to 0 or 1, the two valid indices.
                    csInit.SetLevelName( levelName[nextSceneNo] );
                    Application.LoadLevel("Init");
                    uStep = STEP.LOAD;
                }
                break;

            case STEP.LOAD:             // ロード中
                // Returning here also skips SetButtonLangInput once loading has begun.
                return;

            default:
                break;
        }

        csCmn.SetButtonLangInput();
    }

    ///////////////////////////////////////////////////
    //  フィックスアップデート
    ///////////////////////////////////////////////////
    void FixedUpdate()
    {
        // 停止中はスキップ
        if ( !(csCmn.dieFlg || csCmn.pauseFlg || ctrlFlg) ) {
            // スコア桁作成
            if ( csCmn.nScore > 0 )
                csCmn.Decimal( csCmn.nScore, scoreNum );

            // スコアアニメ
            for ( int i = 0; i < chgScoreFlag_B.Length; i++ ) {
                // When a digit differs from the last one seen, it is recorded and its flip counter
                // restarts; when it matches and is flipping, the counter runs to 12 and the flip
                // ends. For example, a digit going from 4 to 5 flips for 12 fixed steps. While
                // nScore is 0, scoreNum keeps its previous digits.
                if ( chgScoreNum_B[i] == scoreNum[i] ) {
                    if ( chgScoreFlag_B[i] ) {
                        if ( (++chgScoreCnt_B[i]) >= 12 ) {
                            chgScoreFlag_B[i] = false;
                        }
                    }
                }
                else {
                    chgScoreNum_B[i] = scoreNum[i];
                    chgScoreCnt_B[i] = 0;

                    // The last score digit never gets the flip flag, so it changes without
                    // animation.
                    if ( i < chgScoreFlag_B.Length-1 ) {
                        chgScoreFlag_B[i] = true;
                    }
                }
            }

            // スコア桁作成
            if ( csCmn.nEther > 0 )
                csCmn.Decimal( csCmn.nEther, etherNum );

            // スコアアニメ
            for ( int i = 0; i < chgScoreFlag_S.Length; i++ ) {
                // Unlike the score loop, every ether digit, including the last, gets the flip.
                if ( chgScoreNum_S[i] == etherNum[i] ) {
                    if ( chgScoreFlag_S[i] ) {
                        if ( (++chgScoreCnt_S[i]) >= 12 ) {
                            chgScoreFlag_S[i] = false;
                        }
                    }
                }
                else {
                    chgScoreNum_S[i]  = etherNum[i];
                    chgScoreCnt_S[i]  = 0;
                    chgScoreFlag_S[i] = true;
                }
            }

            // エーテルゲージアニメ
            int nEtCnt = csCmn.nEther % 30;

            // The gauge moves one unit per fixed step toward nEther mod 30. When nEther goes from
            // 29 to 30, the target becomes 0 and the gauge drains back over 29 steps.
            if ( etherCnt < nEtCnt ) etherCnt++;
            if ( etherCnt > nEtCnt ) etherCnt--;

            // エーテルエフェクト
            if ( csCmn.flgEtherEff ) {
                // Reaches 13 after 39 fixed steps; OnGUI draws frames 0 to 12 from its integer
                // part.
                etherEffCnt += 0.34f;

                if ( etherEffCnt >= 13.0f ) {
                    etherEffCnt = 0.0f;
                    csCmn.flgEtherEff = false;
                }
            }

            // 進行距離ポップアニメ
            if ( !popBoard ) {
                // The check runs only while no pop-up is showing, and only on exact matches: 100,
                // 200, 300, 500 or 1000, then 1500, 2000 and so on.
                if ( csCmn.nDistance <= 1000 ) {
                    for ( int i = 0; i < popBoardNum.Length; i++ ) {
                        if ( csCmn.nDistance == popBoardNum[i] ) {
                            csCmn.Decimal( csCmn.nDistance, distanceNum );
                            popBoard = true;
                            popBoardCnt = 0;
                            break;
                        }
                    }
                }
                else if ( (csCmn.nDistance % 500) == 0 ) {
                    csCmn.Decimal( csCmn.nDistance, distanceNum );
                    popBoard = true;
                    popBoardCnt = 0;
                }
            }
            else {
                // Each pop-up lasts 96 fixed steps.
                popBoardCnt++;
                if ( popBoardCnt >= 96 ) {
                    popBoard = false;
                }
            }
            // コイン取得エフェクト
            if ( coinEffFlg ) {
                // At 0.5 per step, the coin moves for 12 steps (count below 6), holds at the
                // target until the count reaches 9, and then ends after 18 steps; it shows frames
                // 0 to 8 of its block.
                coinEffCnt += 0.5f;
                if ( coinEffCnt < 9.0f ) {
                    Vector2 objS = new Vector2( 340, -32 );
                    if ( coinEffCnt < 6.0f )
                        coinEffPos = Vector2.Lerp( coinEffSta, objS, coinEffCnt / 6.0f );
                    else
                        coinEffPos = objS;
                }
                else {
                    coinEffFlg = false;
                }
            }

            // ボスマークエフェクト
            if ( bossMarkFlg ) {
                // Blinks three counts on and three off, under 20 counts for id 0 or under 15 for
                // others, then stays lit until the count passes 40 or 25. For example, count 4
                // gives 4/3 = 1, which is odd, so the mark is hidden.
                bossMarkCnt++;
                bossMarkOn = true;

                if ( bossMarkId == 0 ) {
                    if ( bossMarkCnt < 20.0f ) {
                        bossMarkOn = (int)bossMarkCnt / 3 % 2 == 0;
                    }
                    if ( bossMarkCnt > 40.0f ) {
                        bossMarkFlg = false;
                    }
                }
                else {
                    if ( bossMarkCnt < 15.0f ) {
                        bossMarkOn = (int)bossMarkCnt / 3 % 2 == 0;
                    }
                    if ( bossMarkCnt > 25.0f ) {
                        bossMarkFlg = false;
                    }
                }
            }

            // チュートリアルマーク
            if ( tutoMarkFlg ) {
                // The blink rule comes last, so it decides visibility below 45 counts (ids under
                // 5, period 3) or below 50 (higher ids, period 10). The "after 20" rule only
                // matters from there until the mark ends after 60 counts.
                tutoMarkCnt++;
                tutoMarkOn = false;

                if ( tutoMarkCnt > 20.0f ) {
                    tutoMarkOn = true;
                }
                if ( tutoMarkCnt > 60.0f ) {
                    tutoMarkFlg = false;
                }
                if ( tutoMarkId < 5 ) {
                    if ( tutoMarkCnt < 45.0f ) {
                        tutoMarkOn = (int)tutoMarkCnt / 3 % 2 == 0;
                    }
                }
                else {
                    if ( tutoMarkCnt < 50.0f ) {
                        tutoMarkOn = (int)tutoMarkCnt / 10 % 2 == 0;
                    }
                }
            }
        }
        else if ( csCmn.dieFlg ) {
            // While dead, each fixed step that still runs resets the panel animation to its start.
            pauseWipeCnt = 0;
        }
    }

    ///////////////////////////////////////////////////
    //  アプリポーズ
    ///////////////////////////////////////////////////
    void OnApplicationPause( bool pause )
    {
        // When the app is suspended during normal play, the pause menu is forced on;
        // EndPausePopAnim skips its slide-in and step 0 cancels any countdown. The next OnGUI then
        // sets timeScale to 0.
        if ( pause && !ctrlFlg ) {
            if ( !csCmn.dieFlg && !csCmn.pauseFlg ) {
                csCmn.pauseFlg = true;
                step = 0;
                EndPausePopAnim();
            }
        }
    }

    ///////////////////////////////////////////////////
    //  GUI
    ///////////////////////////////////////////////////
    void OnGUI()
    {
        // Uses real time because the pause animations must advance while timeScale is 0.
        float nowTime = Time.realtimeSinceStartup;
        diffTime = (nowTime - beforTime) * 30;
        beforTime = nowTime;

        // Set before any drawing, since every position below is in the same 480x800 layout.
        csCmn.SetGUIMatrix();

        csCmn.DrawTexture( imgTankBase, 406, 107 );

        // The fill height is 2.0333 per gauge unit, capped at 61, and is drawn up from the tank
        // bottom at 107+74. For example, etherCnt 15 gives h 30.5 and a top at 150.5.
        float h = 2.03333333f * etherCnt;
        if ( h >= 61.0f )
            h = 61.0f;
        csCmn.DrawTexture( imgTank, 406, 107 + (74-h), 0,0, 72,h );

        // スコア表示アニメ
        csCmn.DrawTexture( imgScrBase, 264, 8 );

        for ( int i = 0; i < chgScoreFlag_B.Length; i++ ) {
            // Digit x is 264 + int(25.1 + 24.9*i); for example, i = 2 gives 338.
            int objX = 264 + (int)(25.1f + 24.9f * i);
            int objSX = objX + 2;

            // A digit that is not flipping is drawn once from its column in the strip.
            if ( !chgScoreFlag_B[i] || chgScoreCnt_B[i] >= 12 ) {
                csCmn.DrawTexture( imgScrBNo, objSX, 15, 19 * scoreNum[i],0, 19,22 );
            }
            else {
                // The outgoing digit is always drawn as the one below the current digit, wrapping
                // 0 to 9, whatever the earlier value was. Frames 0 and 1 shrink it, and frames 1
                // to 3 grow the current digit.
                int cnt = cntBTbl[chgScoreCnt_B[i]];
                int num = (scoreNum[i] + 9) % 10;

                csCmn.DrawTexture( imgScoreBoardAnimB, objX, 10, 24*cnt,0, 23,36 );
                if ( cnt < 2 ) {
                    csCmn.DrawTexture( imgScrBNo, objSX, 15 + cntBNTbl[cnt], 19 * num, 0, 19, 22 - cntBNTbl[cnt] );
                }
                if ( cnt > 0 ) {
                    csCmn.DrawTexture( imgScrBNo, objSX, 15, 19 * scoreNum[i], 15 - cntBSTbl[cnt], 19, 7 + cntBSTbl[cnt] );
                }
            }
        }

        // エーテル表示アニメ
        for ( int i = 0; i < chgScoreFlag_S.Length; i++ ) {
            // Ether digit x is 264 + int(100.1 + 18.9*i); for example, i = 1 gives 383.
            int objX = 264 + (int)(100.1f + 18.9f * i);
            int objSX = objX + 2;

            if ( !chgScoreFlag_S[i] || chgScoreCnt_S[i] >= 12 ) {
                csCmn.DrawTexture( imgScrSNo, objSX, 77, 15 * etherNum[i],0, 15,18 );
            }
            else {
                int cnt = cntBTbl[chgScoreCnt_S[i]];
                int num = (etherNum[i] + 9) % 10;

                csCmn.DrawTexture( imgScoreBoardAnimS, objX, 72, 19*cnt,0, 18,29 );
                if ( cnt < 2 ) {
                    csCmn.DrawTexture( imgScrSNo, objSX, 77 + cntSNTbl[cnt], 15 * num, 0, 15, 18 - cntSNTbl[cnt] );
                }
                if ( cnt > 0 ) {
                    csCmn.DrawTexture( imgScrSNo, objSX, 77, 15 * etherNum[i], 13 - cntSSTbl[cnt], 15, 5 + cntSSTbl[cnt] );
                }
            }
        }

        // エーテルエフェクト
        if ( etherEffCnt > 0.0f )
            csCmn.DrawTexture( imgEtherEff[(int)etherEffCnt], 397, 0 );

        // 進行距離ポップアニメ
        if ( popBoard ) {
            // Phases 0 to 9 roll in, moving the strip's source y down 43 per phase and scaling the
            // number through disH. Phases 10 to 24 hold the static base, and phases 25 to 31
            // replay phases 6 down to 0. For example, count 81 gives phase 27, which maps to phase
            // 4: the source y is 220 and the number is hidden.
            int aPCnt = popBoardCnt / 3;

            if ( aPCnt < 10 ) {
                int yMove = 392 - aPCnt * 43;
                csCmn.DrawTexture( imgDistanceAnim, -16,8, 0,yMove, 280,38 );
                drawDistanceNo( disH[aPCnt*2], disH[aPCnt*2+1] );
            }
            else if ( aPCnt < 25 ) {
                csCmn.DrawTexture( imgDistanceBase, -16,8 );
                drawDistanceNo( 1.0f, 0.0f );
            }
            else {
                int aPCnt2 = 6-(aPCnt-25);
                int yMove = 392 - aPCnt2 * 43;
                csCmn.DrawTexture( imgDistanceAnim, -16,8, 0,yMove, 280,38 );
                drawDistanceNo( disH[aPCnt2*2], disH[aPCnt2*2+1] );
            }
        }

        // コイン取得エフェクト
        if ( coinEffFlg ) {
            // The frame is the integer count plus nine times the id.
            csCmn.DrawTexture( imgCoin[(int)coinEffCnt + coinEffId * 9], coinEffPos.x, coinEffPos.y );
        }

        // ボスマークエフェクト
        if ( bossMarkFlg && bossMarkOn ) {
            if ( bossMarkId == 0 ) {
                csCmn.DrawTexture( imgBossMark, 360, 308 );
            }
            else {
                // Caution ids from 1 upward are moved down 416 per id.
                csCmn.DrawTexture( imgCaution, 180, 84 + (bossMarkId-1) * 416 );
            }
        }

        // チュートリアル
        if ( tutoMarkFlg ) {
            int uOfs;
            // Ids under 2 are drawn 89 left of 240 and ids 2 and 3 are drawn 45 left. Id 4 draws
            // images 2 and 3 side by side, and higher ids draw the gyro sheet.
            if ( tutoMarkId <= 3 ) {
                uOfs = (tutoMarkOn ? 4 : 0);
                int vOfs = (tutoMarkId < 2 ? 89 : 45);
                csCmn.DrawTexture( imgTuto[tutoId2imgNo[tutoMarkId]+uOfs], 240-vOfs, 200 );
            }
            else if ( tutoMarkId == 4 ) {
                uOfs = (tutoMarkOn ? 4 : 0);
                csCmn.DrawTexture( imgTuto[2+uOfs], 54, 200 );
                csCmn.DrawTexture( imgTuto[3+uOfs], 248, 200 );
            }
            else {
                uOfs = (tutoMarkOn ? 2 : 0);

                int hp  = gyroRect[uOfs,3];
                // Converts the row's y to a bottom-up source offset: the texture height minus y
                // minus height.
                int vp  = imgTuto[8].height - gyroRect[uOfs,1] - hp;

                csCmn.DrawTexture( imgTuto[8], 150, 200 - gyroRect[uOfs,5], gyroRect[uOfs,0], vp, gyroRect[uOfs,2], hp );
            }
        }

        // 停止時
        if ( !csCmn.dieFlg ) {
            // The pause, tutorial and countdown logic runs only while the player is alive.
            switch ( step )
            {
                case 0:
                    // ポーズ停止？
                    if ( csCmn.pauseFlg ) {
                        // Advances the slide-in on every GUI call while paused, so the panel keeps
                        // moving with time frozen.
                        pausePopAnim();

                        // An empty box covering the whole 480x800 area, drawn behind the panel.
                        GUI.Box( new Rect(0,0,480,800), string.Empty );
                        csCmn.DrawWindow( imgWin, 8,96+pauseWipeP[0], 464,300 );

                        csCmn.SetLangInfo( datL.imgLang_P, langUVWH_P );
                        csCmn.DrawLangTex( 4, 160, 160+pauseWipeP[0] );
                        csCmn.DrawTexture( imgLine, 88, 198+pauseWipeP[0] );
                        csCmn.DrawLangTex( 5, 84, 242+pauseWipeP[0] );
                        csCmn.DrawLangTex( 6, 84, 272+pauseWipeP[0] );
                        csCmn.DrawLangTex( 7, 84, 302+pauseWipeP[0] );

                        csCmn.DrawNumber( imgNum, 291, 242+pauseWipeP[0], csCmn.nScore );
                        csCmn.DrawNumber( imgNum, 291, 272+pauseWipeP[0], csCmn.nDistance );
                        csCmn.DrawNumber( imgNum, 291, 302+pauseWipeP[0], csCmn.nEther );
                        csCmn.DrawNumM( imgNum, 384, 272+pauseWipeP[0] );

                        // With no confirm dialog open, buttons react only after uStep reaches MAIN
                        // and the slide-in has finished.
                        if ( selMenu == 0 ) {
                            // リトライ
                            if ( csCmn.ButtonLang( 2, 24, 421+pauseWipeP[1] ) ) {
                                if ( uStep == STEP.MAIN && IsPausePopAnim() ) {
                                    selMenu = 1;
                                    PlaySeEnter();
                                }
                            }

                            // セレクト
                            if ( csCmn.ButtonLang( 0, 24, 519+pauseWipeP[1] ) ) {
                                if ( uStep == STEP.MAIN && IsPausePopAnim() ) {
                                    selMenu = 2;
                                    PlaySeEnter();
                                }
                            }

                            // 戻る
                            GUI.skin = skinBtnBack;
                            // Clearing pauseFlg here lets the check below start the resume
                            // countdown in the same call.
                            if ( GUI.Button( new Rect(367 + pauseWipeP[2],684,100,112), string.Empty ) ) {
                                if ( uStep == STEP.MAIN && IsPausePopAnim() ) {
                                    csCmn.pauseFlg = false;
                                    PlaySeEnter();
                                }
                            }
                        }
                        else {
                            // リトライ
                            csCmn.DrawLangTex( 2, 24, 421 );

                            // セレクト
                            csCmn.DrawLangTex( 0, 24, 519 );

                            // 戻る
                            csCmn.DrawTexture( imgBtnBack, 367,684, 100,112 );
                        }

                        // The confirm dialog: button 1 sets the scene (retry gives 1, select gives
                        // 0), and button 3 returns to the menu. Unlike the game-over buttons, this
                        // path does not call ScoreUpdate.
                        if ( selMenu != 0 ) {
                            GUI.Box( new Rect(0,0,480,800), string.Empty );
                            csCmn.DrawWindow( imgWin, 8,248, 464,300 );

                            csCmn.SetLangInfo( datL.imgLang_M, langUVWH_M );
                            if ( csCmn.ButtonLang( 1, 67,400 ) ) {
                                if ( uStep == STEP.MAIN ) {
                                    if ( selMenu == 1 ) {
                                        nextSceneNo = 1;
                                    }
                                    else {
                                        nextSceneNo = 0;
                                    }
                                    PlaySeEnter();
                                }
                            }
                            if ( csCmn.ButtonLang( 3, 255,400 ) ) {
                                if ( uStep == STEP.MAIN ) {
                                    selMenu = 0;
                                    PlaySeEnter();
                                }
                            }
                            // Shows the retry message image for retry; otherwise it shows language
                            // id 0.
                            if ( selMenu == 1 )
                                csCmn.DrawTexture( datL.imgLang_R, 63,330 );
                            else
                                csCmn.DrawLangTex( 0, 63,330 );
                        }

                        // timeScale is forced to 0 on every call while paused. Once the pause is
                        // cleared, the countdown starts from the current real time.
                        if ( csCmn.pauseFlg ) {
                            // 時間の進み方を制御
                            Time.timeScale = 0.0f;
                        }
                        else {
                            keepTime = Time.realtimeSinceStartup;
                            step = 1;
                        }
                    }
                    // 操作説明
                    else if ( ctrlFlg ) {
                        GUI.Box( new Rect(0,0,480,800), string.Empty );
                        csCmn.DrawWindow( imgWin, 8,65, 464,688 );

                        // ctrlPage selects one of the tutorial pages, from 0 to 7.
                        csCmn.DrawTexture( datL.imgCtrl[ctrlPage], 74,212 );

                        // 終了
                        GUI.skin = skinBtnTutoEnd;
                        if ( GUI.Button( new Rect( 343,96, 86,86 ), string.Empty ) ) {
                            if ( uStep == STEP.MAIN ) {
                                ctrlFlg = false;
                                PlaySeEnter();
                            }
                        }

                        // 次へ
                        if ( ctrlPage < 7 ) {
                            // Next is hidden on page 7, so ctrlPage cannot pass the last page.
                            GUI.skin = skinBtnTutoNext;
                            if ( GUI.Button( new Rect( 343,615, 86,86 ), string.Empty ) ) {
                                if ( uStep == STEP.MAIN ) {
                                    ctrlPage++;
                                    PlaySeEnter();
                                }
                            }
                        }

                        // 前へ
                        if ( ctrlPage > 0 ) {
                            GUI.skin = skinBtnTutoBack;
                            if ( GUI.Button( new Rect( 54,615, 86,86 ), string.Empty ) ) {
                                if ( uStep == STEP.MAIN ) {
                                    ctrlPage--;
                                    PlaySeEnter();
                                }
                            }
                        }

                        if ( ctrlFlg ) {
                            // 時間の進み方を制御
                            Time.timeScale = 0.0f;
                        }
                        else {
                            keepTime = Time.realtimeSinceStartup;
                            step = 1;
                        }
                    }
                    // ゲーム中
                    else {
                        // ポーズボタン
                        GUI.skin = skinBtnPause;
                        // The pause button resets pauseWipeCnt so that the panel slides in again.
                        if ( GUI.Button( new Rect(385,704,86,96), string.Empty ) ) {
                            if ( uStep == STEP.MAIN ) {
                                csCmn.pauseFlg = true;
                                pauseWipeCnt = 0.0f;
                                PlaySeEnter();
                            }
                        }
                    }
                    break;
                // Shows 3 until one real second has passed since keepTime, then 2 until two
                // seconds, then 1 until three seconds. After that, game time resumes and step
                // returns to 0.
                case 1:
                    csCmn.DrawTexture( imgCnt3, 190,328 );
                    if ( (Time.realtimeSinceStartup - keepTime) > 1.0f )
                        step++;
                    break;
                case 2:
                    csCmn.DrawTexture( imgCnt2, 190,328 );
                    if ( (Time.realtimeSinceStartup - keepTime) > 2.0f )
                        step++;
                    break;
                case 3:
                    csCmn.DrawTexture( imgCnt1, 190,328 );
                    if ( (Time.realtimeSinceStartup - keepTime) > 3.0f ) {
                        Time.timeScale = 1.0f;
                        step = 0;
                    }
                    break;
            }
        }
        // 死亡
        else {
            // Death freezes time and shows the results panel, with imgScore as its title instead
            // of language id 4.
            Time.timeScale = 0.0f;
            pausePopAnim();

            GUI.Box( new Rect(0,0,480,800), string.Empty );
            csCmn.DrawWindow( imgWin, 8,96+pauseWipeP[0], 464,300 );

            csCmn.SetLangInfo( datL.imgLang_P, langUVWH_P );
            csCmn.DrawTexture( imgScore, 160, 160+pauseWipeP[0] );
            csCmn.DrawTexture( imgLine, 88, 198+pauseWipeP[0] );
            csCmn.DrawLangTex( 5, 84, 242+pauseWipeP[0] );
            csCmn.DrawLangTex( 6, 84, 272+pauseWipeP[0] );
            csCmn.DrawLangTex( 7, 84, 302+pauseWipeP[0] );

            csCmn.DrawNumber( imgNum, 291, 242+pauseWipeP[0], csCmn.nScore );
            csCmn.DrawNumber( imgNum, 291, 272+pauseWipeP[0], csCmn.nDistance );
            csCmn.DrawNumber( imgNum, 291, 302+pauseWipeP[0], csCmn.nEther );
            csCmn.DrawNumM( imgNum, 384, 272+pauseWipeP[0] );

            // ハイスコア
            if ( csCmn.hScore < csCmn.nScore ) {
                // Shown only for a new high score. The badge shrinks from scale 3 to 1 around
                // (198, 145). At scale 1, vp becomes -pauseWipeP[0], so the badge follows the
                // bouncing window.
                if ( pauseWipeH > 0.0f ) {
                    int sw = (int)(imgHighScore0.width * pauseWipeH);
                    int sh = (int)(imgHighScore0.height * pauseWipeH);
                    int vp = (int)(45 * (pauseWipeH - 1.0f)) - (pauseWipeH == 1.0f ? pauseWipeP[0] : 0);
                    csCmn.DrawTexture( imgHighScore0, 198 - sw/2, 145 - sh/2 - vp, sw, sh );
                }
                if ( pauseWipeH == 1.0f ) {
                    csCmn.DrawTexture( imgHighScore1, 345, 111+pauseWipeP[0] );
                }
            }

            // メニュー
            if ( selMenu == 0 ) {
                // リトライ
                if ( csCmn.ButtonLang( 2, 24, 421+pauseWipeP[1] ) ) {
                    // Game-over buttons save the run through ScoreUpdate before setting the scene.
                    if ( uStep == STEP.MAIN && IsPausePopAnim() ) {
                        ScoreUpdate();
                        nextSceneNo = 1;
                        PlaySeEnter();
                    }
                }

                // セレクト
                if ( csCmn.ButtonLang( 0, 24, 519+pauseWipeP[1] ) ) {
                    if ( uStep == STEP.MAIN && IsPausePopAnim() ) {
                        ScoreUpdate();
                        nextSceneNo = 0;
                        PlaySeEnter();
                    }
                }
            }
        }
    }

    // 距離ボパラ描画
    private void drawDistanceNo( float fh, float oy )
    {
        // fh scales the height around a centre at y 28 + oy; for example, fh 0.5 and oy 3 give sy
        // 26 and sh 10.
        int sy = 28 - (int)(10 * fh) + (int)oy;
        int sh = (int)(20 * fh);
        csCmn.DrawTexture( imgDistanceNo, 230, sy, 15, sh, 300,0, 33,36 );

        // Leading zeros are skipped until the first nonzero digit, and the last digit is always
        // drawn, so zero still shows. The strip starts at 1: ((d+9)%10)*30 maps 1 to 0 and 0 to
        // 270.
        bool sion = false;
        for ( int i = 0; i < distanceNum.Length; i++ ) {
            if ( !sion ) sion = (distanceNum[i] != 0);
            if ( sion || ((i == distanceNum.Length-1)) ) {
                int cx = 90 + (i * 14);
                int sx = (((distanceNum[i] + 9) % 10) * 30);
                csCmn.DrawTexture( imgDistanceNo, cx, sy, 14, sh, sx, 0, 30,36 );
            }
        }
    }

    // ポーズフェードアニメ完了？
    private bool IsPausePopAnim()
    {
        // Buttons wait for this count of 28, which is about 28/30 of a real second.
        return pauseWipeCnt >= 28.0f;
    }

    // ポーズフェードアニメ強制終了
    private void EndPausePopAnim()
    {
        // Jumps straight to the finished state: zero offsets and a full-size badge.
        pauseWipeCnt = 28.0f;
        for ( int i = 0; i < pauseWipeP.Length; i++ ) {
            pauseWipeP[i] = 0;
        }
        pauseWipeH = 1.0f;
    }

    // ポーズフェードアニメ
    private void pausePopAnim()
    {
        // Below 8 counts, the offsets shrink linearly from pauseWipeS and the badge scale falls
        // from 3 to 1; count 4 gives per 0.5, a window offset of -250 and a scale of 2. From 8 to
        // 28 counts, a sine with period 6 and amplitude S/16 fades out over 20 counts; sub 1.5
        // gives a window offset of int(-31.25*0.925) = -28.
        if ( pauseWipeCnt < 8.0f ) {
            float per = ((8.0f - pauseWipeCnt) / 8.0f);
            for ( int i = 0; i < pauseWipeP.Length; i++ ) {
                pauseWipeP[i] = (int)(pauseWipeS[i] * per);
            }
            pauseWipeH = 1.0f + per * 2.0f;
        }
        else if ( pauseWipeCnt < 28.0f ) {
            float sub = pauseWipeCnt - 8.0f;
            float rot = (Mathf.PI * 2) * sub / 6;
            float per = 1 - sub / 20;
            for ( int i = 0; i < pauseWipeP.Length; i++ ) {
                pauseWipeP[i] = (int)((pauseWipeS[i] / 16) * Mathf.Sin( rot ) * per);
            }
            pauseWipeH = 1.0f;
        }
        else {
            for ( int i = 0; i < pauseWipeP.Length; i++ ) {
                pauseWipeP[i] = 0;
            }
            pauseWipeH = 1.0f;
        }

        // The counter advances after use, so the first call draws the full starting offset.
        pauseWipeCnt += diffTime;
    }

    // スコアセーブ
    void ScoreUpdate()
    {
        // Adds the run to the lifetime totals, capping played at 999999, distance at 999999999 and
        // ether at 999999. It then raises any beaten bests and saves through csCmn.Save.
        csCmn.tPlayed++;
        if ( csCmn.tPlayed >= 999999 ) {
            csCmn.tPlayed = 999999;
        }

        csCmn.tDistance += csCmn.nDistance;
        if ( csCmn.tDistance >= 999999999 ) {
            csCmn.tDistance = 999999999;
        }

        csCmn.tEther += csCmn.nEther;
        if ( csCmn.tEther >= 999999 ) {
            csCmn.tEther = 999999;
        }

        if ( csCmn.hScore < csCmn.nScore ) {
            csCmn.hScore = csCmn.nScore;
        }

        if ( csCmn.hDistance < csCmn.nDistance ) {
            csCmn.hDistance = csCmn.nDistance;
        }

        if ( csCmn.hEther < csCmn.nEther ) {
            csCmn.hEther = csCmn.nEther;
        }

        csCmn.Save();
    }

    // 決定ボタン効果音再生
    void PlaySeEnter()
    {
        // Replays the one enter clip from its start.
        seAS.Play();
    }

}
