/*
 * Moves the player character every physics step and decides how the run ends. FixedUpdate reads
 * swipes and tilt from csInput, runs a state machine (run, roll, jump, braking after a slow-down
 * hit), applies gravity and lane steering through the CharacterController, and turns the heading
 * at curve and T-junction tiles via csField. The collision callbacks only set flags and a
 * knockback velocity; the next FixedUpdate acts on them, ending in a fall countdown that sets
 * csCmn.dieFlg. Distance feeds csCmn's distance and score and raises the speed tier.
 */
using UnityEngine;

public class csGame : MonoBehaviour {
	public static Transform ply;
	public static csGame me;

	// 走行
	private const float LEX_G		= 0.016f;
	private const float JUMP_POW	= 0.256f;
	private const float LEX_LRSPEED	= 0.15f;
	private const float LEX_RUNLINE_W = 0.8f;
	/// <summary>
	/// Forward movement per physics step for tiers 0 to 2, indexed by spdNo. actSpd is the tier
	/// over tier 0, e.g. 0.625 / 0.5 = 1.25.
	/// </summary>
	static float[] LEX_SPEED	= {0.5f, 0.55f, 0.625f};

	private csInput inKey;
	private CharacterController chCtl;
	private Animation lexAct;
	private float actSpd;
	private bool actSUP;

	// 操作チュートリアル
	private bool onePause;
	private int tutoStep;

	// 移動
	public static int runWay = 0;
	public static float runSpd = 0;
	public static double runDis = 0;

	private Vector3 oldV3;
	private Vector3 movV3 = new Vector3();

	// スピード変更
	private const int SPEEDUP_DISTANCE = 1000;
	public static int spdNo = 0;
	private int spdUpDis;

	// 障害物判定
	private bool spdDownHit;
	public static int downCnt = 0;

	// 走行ログ
	private const int RUN = 0;
	private const int RUN_ = 1;
	private const int ROLL = 10;
	private const int JUMP = 20;
	private const int SDOWN = 30;
	/// <summary>
	/// Ring buffer of the last 30 positions and headings. runLogC is the next slot to write, so it
	/// also holds the oldest entry.
	/// </summary>
	public static Vector3[] runLogP = new Vector3[30];
	public static int[] runLogW = new int[30];
	public static int runLogC = 0;
	
	public static Vector3 GetLogP(int cnt) {
		// cnt counts back from the newest entry. With runLogC = 0, cnt 1 reads slot (0 - 1 + 30) %
		// 30 = 29. cnt must stay within 0..30 for the index to stay non-negative.
		return(runLogP[(runLogC - cnt + SDOWN) % SDOWN]);
	}
		
	public static int GetLogW(int cnt) {
		return(runLogW[(runLogC - cnt + SDOWN) % SDOWN]);
	}
	
	// コースアウト
	private float runLine;
	private float delY;
	
	private bool rollFlg;
	public bool IsRoll() {return rollFlg;}
	
	Vector3 bdyCenN = new Vector3(0.0f, 0.7f, 0.0f);
	Vector3 bdyCenD = new Vector3(0.0f, 0.2f, 0.0f);

	private int step;
	private int doStep;
	private int count;
	
	private bool grdFlg;
	private Vector3 rayGrd = new Vector3(0.0f, -1.0f, 0.0f);

	private bool rightT;
	private bool courseOut;
	public bool damageOut;
	
	// SE管理
	public AudioClip seJump, seLand, seHit;
	public AudioClip seRoll, sePHit, seSUp, seDown, seCoin;
	public AudioClip voJump, voHit;
	private AudioSource voAS;
	private AudioSource[] seAS = new AudioSource[4];
	private int seASCnt = 0;
	
	// BGM管理
	bool bgmFlg;
	
	private bool dieVoice;
	
	// ポーズ
	private bool stopF;
	
	// ディレクショナルライト(ゲーム中は固定して影の真下になるように)
	private GameObject objDirLight;
	
	private GameObject effDash;
	
	/////////////////
	// 初期化
	/////////////////
	// Use this for initialization
	void Awake() {
		ply = transform;
		me = this;
	}
	
	void Start () {
		// プレイ状態初期化
		csCmn.PlayInit();
		
		Time.timeScale = 1.0f;
		
		// チュートリアル
		onePause = csCmn.tutolFlg;		//一度だけポーズおよび受け付けなし
		
		// effect
		effDash = GameObject.Find("eff_lex_dash");
		effDash.SetActiveRecursively(false);
		
		// スピード変更
		spdNo = 0;
		spdUpDis = SPEEDUP_DISTANCE;
		spdDownHit = false;
		downCnt = 0;
		
		// 移動
		runWay = 0;
		runSpd = LEX_SPEED[spdNo];
		runDis = 0;
		
		// Pre-fills the log as if 30 steps at tier 0 had already been run. Slot n sits (30 - n) *
		// 0.5 behind, so slot 29 is 0.5 back and slot 0 is 15 back.
		for(int n = 29; n >= 0; n--) {
			oldV3 = transform.position;
			oldV3.z -= (SDOWN - n) * LEX_SPEED[0];
			runLogP[n] = oldV3;
			runLogW[n] = runWay;
		}
		runLogC = 0;
		
		oldV3 = transform.position;
		
		step = 0;
		grdFlg = true;
		
		inKey = GetComponent<csInput>();
		
		chCtl = GetComponent<CharacterController>();
		
		actSpd = 1.0f;
		lexAct = GameObject.Find("lex_run").animation;
		lexAct.Play("run");
		
		// Adds footSE events to the run clip at 0.0666 s and 0.3333 s, passing 2 and 3. Unity
		// calls a method of that name on the animated object's scripts at those times.
		AnimationEvent evt = new AnimationEvent();
		evt.functionName = "footSE";
		evt.intParameter = 2;
		evt.time = 0.0666f;
		lexAct["run"].clip.AddEvent(evt);
		
		evt = new AnimationEvent();
		evt.functionName = "footSE";
		evt.intParameter = 3;
		evt.time = 0.3333f;
		lexAct["run"].clip.AddEvent(evt);
				
		// ディレクショナルライト
		objDirLight = GameObject.Find("Directional light");
		
		// BGM
		audio.volume = csCmn.volBGM / 23.0f;
		audio.loop = true;
		bgmFlg = false;
		
		// SE
		voAS = gameObject.AddComponent<AudioSource>();
		voAS.volume = csCmn.volSE / 23.0f;
		voAS.loop = false;
		for(int n = 0; n < 4; n++) {
			seAS[n] = gameObject.AddComponent<AudioSource>();
			seAS[n].volume = csCmn.volSE / 23.0f;
			seAS[n].loop = false;
		}
	}
	
	void OnDestroy() {
		ply = null;
		me = null;
	}
	
	
	/////////////////
	// ゲーム更新
	/////////////////
	// Update is called once per frame
	void Update () {
		// P toggles pause through timeScale. S while paused sets timeScale to 1 but keeps stopF,
		// so physics runs until the next FixedUpdate sets it back to 0, which gives single-step
		// advance.
		if( Application.platform != RuntimePlatform.Android ) {	//ブレークに引っかかるので
			if(stopF) {
				if( Input.GetKeyUp(KeyCode.P) ) {
					stopF = false;
					Time.timeScale = 1.0f;
				}
				if( Input.GetKeyUp(KeyCode.S) ) {
					Time.timeScale = 1.0f;
				}
			} else {
				if( Input.GetKeyUp(KeyCode.P) ) {
					stopF = true;
					Time.timeScale = 0.0f;
				}
			}
		}
	}

	void FixedUpdate() {

		if( Application.platform != RuntimePlatform.Android ) {	//ブレークに引っかかるので
			if(stopF) {
				Time.timeScale = 0.0f;		// ポーズ(本来はFixedUpdateを増やすべきだけど…)
			}
		}
		
		if( onePause ) {
			onePause = false;
			return;
		}

		// mapID and mapNo describe the tile under the player. cip is the position inside that tile
		// rotated into the run heading, and CheckTurn reads its z.
		int mapID = csField.GetMapID(transform.position);
		int mapNo = csField.GetMapNo(mapID);
		
		// プレイヤーのいるマス
		Vector3 cip = csCmn.RotV3(csField.ConvMapCipPos(transform.position), -transform.eulerAngles.y);
		
		// 起動時のデモ
		if (csCmn.startDemo) {
			// 走行距離の加算
			AddDisScore();
			movV3 = Vector3.zero;
			movV3.z = runSpd;
			
			// 移動位置のログを取る
			SetRunLog();
			// 移動
			chCtl.Move(movV3);
			
			// The intro demo runs straight with no input. Past z 12.5 it runs 33 more steps
			// (startDCnt must exceed 32), then discards any swipe made during the demo.
			if (transform.position.z > 12.5f) {
				csCmn.startDCnt++;
				if ( csCmn.startDCnt > 32 ) {
					csCmn.startDemo = false;
					inKey.ClearSwipe();
				}
			}
			
			return;
		}
								
		// ゲームが始まったらBGM再生
		if( bgmFlg == false ) {
			bgmFlg = true;
			audio.Play();
		}
		
		if( effDash.active && !effDash.animation.isPlaying ) {
			effDash.SetActiveRecursively(false);
		}
		
		// プレイヤーダメージ
		if( damageOut || downCnt >= 3) {
			movV3.y -= LEX_G;
			chCtl.Move(movV3);

			count--;
			if(count < 0) {
				csCmn.dieFlg = true;
				// 死亡処理
			}
			return;
		}
		// コースアウトしたら死亡(車に轢かれたりしてダメージで死ぬのと区別すること)
		if( courseOut ) {
			movV3.y -= LEX_G;
			chCtl.Move(movV3);

			count--;
			if(count < 0) {
				csCmn.dieFlg = true;
				// 死亡処理
			}
			return;
		}
		// コースの外に出たらアウトに
		if( !Physics.Raycast(transform.position, rayGrd, 20.0f, 0x1<<8) ) {
			lexAct.CrossFade("jump_art_time");
			movV3.x *= 0.3f;
			movV3.y -= LEX_G;
			movV3.z *= 0.3f;
			chCtl.Move(movV3);
			count = 5;
			courseOut = true;
			audio.Stop();
			return;
		}
		if( dieVoice == false ) {
			if( transform.position.y < -0.25f ) {
				if( chCtl.isGrounded == false ) {
					setVoice(voHit);
					dieVoice = true; 
				}
			}
		}
		// 落下で死亡
		if( transform.position.y < -10.0f ) {
			csCmn.dieFlg = true;
			// 死亡処理
			audio.Stop();
			return;
		}
		
		// チュートリアル
		if( csCmn.tutolFlg && csField.IsTuto(mapID) ) {
			tutoStep++;
			if( tutoStep <= 6 ) {
				csCockpit.SetTuoMark(tutoStep - 1);
			} else {
				csCmn.tutolFlg = false;
				if( csCmn.lookTuto == false ) {
					csCmn.lookTuto = true;
					csCmn.Save();
				}
			}
		}
		
		// スピードダウン障害物にヒットしたら
		if( spdDownHit ) {
			spdDownHit = false;
			if( spdNo > 0 ) {
				spdNo--;
				actSpd = LEX_SPEED[spdNo] / LEX_SPEED[0];
			}
			lexAct.CrossFade("jump_art_time", 0.5f);
			csCamera.Quake();
			
			count = 0;
			if ((downCnt = (downCnt + 1)) < 3) {
				step = SDOWN;
			}
			else {
				movV3.x *= 0.2f;
				movV3.y -= LEX_G;
				movV3.z *= 0.2f;
				chCtl.Move(movV3);
				count = 5;
				audio.Stop();
				setSE(sePHit);
				return;
			}
		}
		
		// スピードアップ
		if( grdFlg && runDis >= spdUpDis ) {
			spdUpDis += SPEEDUP_DISTANCE;
			if( spdNo < 2 ) {
				spdNo++;
				actSpd = LEX_SPEED[spdNo] / LEX_SPEED[0];
				if( step == 1 ) {
					runSpd = LEX_SPEED[spdNo];
					lexAct["run"].speed = actSpd;
					lexAct.CrossFade("run", 0.1f);
					effDash.SetActiveRecursively(true);
					effDash.animation.Play("Take 001");
					setSE(seSUp);
				} else {
					actSUP = true;
				}
			}
		}
	
		// 表示状態チェック
		bool again = true;
		while(again) {
			again = false;
			switch( step ) {
			// 通常走行
			case 0:
				runSpd = LEX_SPEED[spdNo];
				// スピードアップ
				if( actSUP ) {
					actSUP = false;
					lexAct["run"].speed = actSpd;
					lexAct.CrossFade("run", 0.1f);
					effDash.SetActiveRecursively(true);
					effDash.animation["Take 001"].speed = 1.0f / 2.0f;	// 少しゆっくりやる
					effDash.animation.Play("Take 001");
					setSE(seSUp);
				}
				
				rollFlg = false;
				chCtl.center = bdyCenN;
				chCtl.radius = 0.4f;
				chCtl.height = 1.4f;
				step = RUN_;
				again = true;
				break;
			case RUN_:
				// Being airborne without a jump means the ground fell away. Below -0.01 the
				// character switches to the landing wait at half speed.
				if( grdFlg == false ) {
					if( transform.position.y < -0.01f ) {
						lexAct.CrossFade("jump_art_time");
						runSpd *= 0.5f;
						doStep = 0;
						step = JUMP;
					}
					break;
				}
				
				if( CheckTurn(mapID, mapNo, cip) ) break;
				
				// ジャンプ
				if( inKey.IsSwipeU() ) {
					lexAct["jump_start"].speed = actSpd;
					lexAct.CrossFade("jump_start", 0.07f);
					lexAct.CrossFadeQueued("jump_art_time", 0.2f);
					setSE(seJump);
					setVoice(voJump);
					// Gravity is subtracted before each move, so the rise is 0.240 + 0.224 + ... +
					// 0.016 = 1.92 units over 15 steps.
					delY = JUMP_POW;
					grdFlg = false;
					doStep = 0;
					step = JUMP;
				}
				// 障害物スライディング
				else if( inKey.IsSwipeD() ) {
					lexAct["rolling"].time = 0.0f;
					lexAct.CrossFade("rolling");
					setSE(seRoll);
					rollFlg = true;
					chCtl.center = bdyCenD;
					chCtl.radius = 0.2f;
					chCtl.height = 0.2f;
					step = ROLL;
				}
				break;
			// 障害物スライディング		危ない!!
			case ROLL:
				if( grdFlg == false ) {
					if( transform.position.y < -0.01f ) {
						lexAct.CrossFade("jump_art_time", 0.5f);
						runSpd *= 0.5f;
						doStep = 0;
						step = JUMP;
					}
					break;
				}
				
				CheckTurn(mapID, mapNo, cip);
				
				if( lexAct["rolling"].time + 0.1f >= lexAct["rolling"].length ) {
					lexAct["run"].speed = actSpd;
					lexAct.CrossFade("run", 0.1f);
					step = RUN;
				}
				break;
			// ジャンプ
			case JUMP:
				CheckTurn(mapID, mapNo, cip);
				
				switch( doStep ) {
				case 0:
					if( grdFlg ) {
						lexAct["jump_land"].time = 0.0f;
						lexAct["jump_land"].speed = actSpd;
						lexAct.CrossFade("jump_land", 0.1f);
						setSE(seLand);
						doStep = 1;
					}
					break;
				case 1:
					lexAct["run"].speed = actSpd;
					lexAct.CrossFade("run", 0.2f);
					step = RUN;
					break;
				}
				break;
			// スピードダウンブレーキング
			case SDOWN:
				if( grdFlg == false ) {
					if( transform.position.y < -0.01f ) {
						lexAct.CrossFade("jump_art_time", 0.5f);
						runSpd *= 0.5f;
						doStep = 0;
						step = JUMP;
					}
					break;
				}
				count++;
				if( count > 15 ) {
					lexAct["run"].speed = actSpd;
					lexAct.CrossFade("run", 0.2f);
					step = RUN;
				}
				break;
			}
		}
		
		inKey.ClearSwipe();
		
		// 走行距離の加算
		AddDisScore();
		
		// 移動方向
		movV3.Set(0.0f, 0.0f, 0.0f);
		movV3.z = runSpd;
		
		// 移動位置のログを取る
		SetRunLog();
		
		// Tilt sets a target offset of up to ±0.8 from the tile centre. The current offset is
		// subtracted and the result clamped, e.g. tilt 1 at offset 0.2 gives 0.6, clamped to 0.15.
		// The position is recomputed because CheckTurn may have just changed the heading.
		movV3.x = inKey.GetGyro() * LEX_RUNLINE_W;
		Vector3 xyz = csCmn.RotV3(csField.ConvMapCipPos(transform.position), -transform.eulerAngles.y);
		movV3.x -= xyz.x;
		
		movV3.x = Mathf.Clamp(movV3.x, -LEX_LRSPEED, LEX_LRSPEED);
		movV3 = csCmn.RotV3(movV3, runWay);
		
		
		// 移動
		delY -= LEX_G;
		
		movV3.y = delY;
		chCtl.Move(movV3);
		
		grdFlg = chCtl.isGrounded;
		if( grdFlg ) {
			delY = 0.0f;
		}
	}

	// 走行距離の加算
	void AddDisScore() {
		Vector3 v3 = transform.position - oldV3;
		v3.y = 0.0f;
		runDis += v3.magnitude;
		// ri is the whole part of runDis less csCmn.nDistance, e.g. 1234.7 against 1230 gives 4.
		// The fraction stays in runDis.
		int ri = (int)((long)runDis - csCmn.nDistance);			// 簡易
		csCmn.AddDistance(ri);
		csCmn.AddScore(ri);
		oldV3 = transform.position;
	}
	
	// 走行位置保存
	void SetRunLog() {
		if( movV3.z > 0.0f ) {
			runLogP[runLogC] = transform.position;
			runLogW[runLogC] = runWay;
			runLogC = (runLogC + 1) % 30;
		}
	}

	/////////////////
	// SE
	/////////////////
	public void setSE(AudioClip se) {
		seAS[seASCnt].clip = se;
		seAS[seASCnt].Play();
		seASCnt = (seASCnt + 1) % 4;
	}
	
	void setVoice(AudioClip se) {
		voAS.clip = se;
		voAS.Play();
	}
	
	/// <summary>
	/// Acts only while csField.IsTurn is false for the tile. Shapes 2 and 3 turn left, 4 and 5 turn
	/// right, and 6 is a T-junction. A matching swipe arms the tile once z is under 2. An armed
	/// tile turns as soon as z exceeds -1: it rotates the player and light, calls csField to extend
	/// the map and marks the tile with TurnOn. Returns true whenever the tile is armed.
	/// </summary>
	bool CheckTurn(int mapID, int mapNo, Vector3 vec) {
		// 今回使われてない道のみ
		if( !csField.IsTurn(mapID) ) {
			// 左カーブだったら
			if( mapNo == 2 || mapNo == 3 ) {
				// 左に振ったらフラグを立てる
				if( csField.IsTurnOK(mapID) == false && vec.z < 2.0f && inKey.IsSwipeL() ) {
					csField.TurnOKOn(mapID);
				}
				// 曲がる
				if( csField.IsTurnOK(mapID) ) {
					if( vec.z > -1.0f ) {
						runWay = (runWay + 360 - 90)%360;
						transform.rotation = Quaternion.Euler(0.0f, runWay, 0.0f);
						objDirLight.transform.rotation = Quaternion.Euler(30.0f, runWay, 0.0f);
						if( csCmn.tutolFlg ) {
							csField.MakeTutoMapCip(transform.position, tutoStep, false);
						} else {
							csField.MakeMapCip(transform.position, runWay);
						}
						csField.TurnOn(mapID);
					}
					return true;
				}
			}
			// 右カーブ
			if( mapNo == 4 || mapNo == 5 ) {
				// 右に振ったらフラグを立てる
				if( csField.IsTurnOK(mapID) == false && vec.z < 2.0f && inKey.IsSwipeR() ) {
					csField.TurnOKOn(mapID);
				}
				// 曲がる
				if( csField.IsTurnOK(mapID) ) {
					if( vec.z > -1.0f ) {
						runWay = (runWay + 90)%360;
						transform.rotation = Quaternion.Euler(0.0f, runWay, 0.0f);
						objDirLight.transform.rotation = Quaternion.Euler(30.0f, runWay, 0.0f);
						if( csCmn.tutolFlg ) {
							csField.MakeTutoMapCip(transform.position, tutoStep, false);
						} else {
							csField.MakeMapCip(transform.position, runWay);
						}
						csField.TurnOn(mapID);
					}
					return true;
				}
			}
			// T字路
			if( mapNo == 6 ) {
				if( csField.IsTurnOK(mapID) == false && vec.z < 2.0f ) {
					if( inKey.IsSwipeL() ) {
						csField.TurnOKOn(mapID);
						rightT = false;
					}
					if( inKey.IsSwipeR() ) {
						csField.TurnOKOn(mapID);
						rightT = true;
					}
				}
				if( csField.IsTurnOK(mapID) ) {
					if( vec.z > -1.0f ) {
						// If both sides are pressed in one step, right wins because it is checked
						// second. The tutorial flag is true only for a new heading of 270.
						runWay = (runWay + (rightT ? 90 : 360 - 90) )%360;
						transform.rotation = Quaternion.Euler(0.0f, runWay, 0.0f);
						objDirLight.transform.rotation = Quaternion.Euler(30.0f, runWay, 0.0f);
						if( csCmn.tutolFlg ) {
							csField.MakeTutoMapCip(transform.position, tutoStep, (runWay > 180) ? true : false);
						} else {
							csField.MakeMapCip(transform.position, runWay);
						}
						csField.TurnOn(mapID);
					}
					return true;
				}
			}
		}
		return false;
	}

	void OnTriggerEnter(Collider info) {
		// 障害物判定
		if( info.tag.CompareTo( "ObsDown" ) == 0  && grdFlg ) {
			info.enabled = false;
			spdDownHit = true;
			setSE(seDown);
		}
		if( info.tag.CompareTo( "ObsDead" ) == 0  && damageOut == false ) {
			lexAct.CrossFade("jump_art_time", 0.2f);
			movV3.x *= -1.3f;
			movV3.z *= -1.3f;
			csCamera.Quake();
			
			count = 5;
			damageOut = true;
			audio.Stop();
			setSE(sePHit);
			setVoice(voHit);
		}
	}
	
	void OnControllerColliderHit(ControllerColliderHit hit) {
		if( hit.collider.tag.CompareTo( "ObsDead" ) == 0  && damageOut == false ) {
			lexAct.CrossFade("jump_art_time", 0.2f);
			
			Vector3 pos = csCmn.RotV3(hit.collider.transform.position - transform.position, -transform.eulerAngles.y);
			// pos is the obstacle in the player's frame. An obstacle ahead bounces the player back
			// at 10% of the last move; one behind keeps the direction at 10%.
			if( pos.z >= 0.0f ) {
				movV3.x *= -0.1f;
				movV3.z *= -0.1f;
			} else {
				movV3.x *= 0.1f;
				movV3.z *= 0.1f;
			}
			csCamera.Quake();
			
			count = 5;
			damageOut = true;
			audio.Stop();
			setSE(seHit);
			setVoice(voHit);
		}
	}
}
