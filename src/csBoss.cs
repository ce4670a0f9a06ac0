/*
 * A boss that trails the player along an indexed path, then drops in ahead of them and makes one
 * high or low attack through a timed box trigger before trailing again. FixedUpdate runs a step
 * machine: step 1 walks the path index nowLP one index per tick toward a target from logP. Step 2
 * places the boss in the air ahead of the player, steps 3 and 4 fall and land, and step 5 waits
 * for the player to come close. Step 6 drives the trigger and then returns to step 1. The drop is
 * triggered whenever csField.IsBossBofore is true for the player's map ID.
 */
using UnityEngine;

public class csBoss : MonoBehaviour
{
	/// <summary>
	/// Target path indices picked by csGame.spdNo; step 1 adds 10 to the target while
	/// csGame.downCnt is 0 or 1.
	/// </summary>
	int[]	logP = new int[]{7,6,5};
	int		nowLP;

	Vector3	atkSPos = new Vector3(0,12,1);
	Vector3	atkMScl = new Vector3(0.7f,0.7f,0.7f);
	Vector3	runSPos = new Vector3(0,7,0.5f);
	Vector3	runMScl = new Vector3(0.3f,0.3f,0.3f);

	/// <summary>
	/// Added downward to delY every tick of the fall in step 3.
	/// </summary>
	const float	BOSS_G	= 0.016f;

	/// <summary>
	/// Trigger centre and size for the two phases of step 6; step 5 rewrites the y of both centres
	/// for the chosen attack.
	/// </summary>
	Vector3	box0Pos = new Vector3( 0.5f,1.0f,0 );
	Vector3	box0Scl = new Vector3( 4.5f,2.0f,1.5f );
	Vector3	box1Pos = new Vector3(-0.5f,0.5f,0.5f );
	Vector3	box1Scl = new Vector3(3.0f,2.0f,1.5f);

	public AudioClip	seRun;
	public AudioClip	seJump;
	public AudioClip	seLand;
	public AudioClip	seAtk;
	public AudioClip	voHow;
	public AudioClip	voAtk;

	AudioSource	seAS;
	AudioSource	voAS;

	Animation	act;
	Transform	cam;
	Transform	ply;
	Transform	sdw;
	Transform	mdl;
	int			step;
	int			count;
	bool		getHowF;
	bool		jumpF;
	bool		atkUF;
	bool		atkMarkFlg;
	float		delY;

	void Start()
	{
		act = GameObject.Find("forsken_04_run").animation;
		act.Play("run");

		cam = csCamera.cam.transform;
		ply = csGame.ply;

		// Index 0 is this object's own Transform, so 1 and 2 are the first children in hierarchy
		// order.
		Transform[] tfs = GetComponentsInChildren<Transform>();

		sdw = tfs[1];

		mdl = tfs[2];
		SetAtkMode();

		// Starts at 7+10 = 17, the step-1 target for spdNo 0 with downCnt 0, so no catch-up walk
		// is needed.
		nowLP = logP[0]+10;
		transform.position = csGame.GetLogP(nowLP);
		transform.rotation = Quaternion.Euler(0,csGame.GetLogW(nowLP),0);

		seAS = gameObject.AddComponent<AudioSource>() as AudioSource;
		seAS.volume = csCmn.volSE/23f;
		seAS.loop = false;
		voAS = gameObject.AddComponent<AudioSource>() as AudioSource;
		voAS.volume = csCmn.volSE/23f;
		voAS.loop = false;
	}

	void FixedUpdate()
	{
		if( csCmn.startDemo ){
			if( ++count == 15 ){ setVoice(voHow); }
			transform.position = csGame.GetLogP(nowLP);
			return;
		}

		Vector3 diff = transform.position-ply.position;
		Vector3 pagl = ply.eulerAngles;
		Vector3 pos = csCmn.RotV3( diff, -pagl.y );
		int pmid = csField.GetMapID(ply.position);

		// This resets count to 0 on every tick the test holds, so case 2 only reaches count 2, and
		// places the boss, on the first tick after it turns false.
		if( csField.IsBossBofore(pmid) ){
			csCockpit.SetBossMark(0);
			setSE(seJump);
			atkMarkFlg = false;
			step = 2;
			count = 0;
		}

		// pos.z is the boss's distance ahead along the player's facing; the flag lets the cockpit
		// mark be set once per drop, as 1 for a high attack and 2 for a low one.
		if( step > 2 && !atkMarkFlg && pos.z < csGame.runSpd*40 ){
			atkMarkFlg = true;
			csCockpit.SetBossMark( atkUF?1:2 );
		}

		switch( step ){
		case 0:
			SetRunMode();
			step++;
			break;
		case 1:
			Vector3 cpos = cam.position;
			// The model is hidden while the camera is below this height.
			if( cpos.y < 3.88f ){
				mdl.gameObject.SetActiveRecursively(false);
			}else{
				mdl.gameObject.SetActiveRecursively(true);
			}

			if( csGame.me.damageOut ){ break; }
			// count cycles 0 to 32, giving the run sound at 0 and shakes at 0 and 18.
			count = (count+1)%33;
			int next = logP[csGame.spdNo];
			switch( csGame.downCnt ){
			case 0:
				next += 10;
				break;
			case 1:
				if( count == 0 ){ setSE(seRun); }
				if( count == 0 || count == 18 ){ csCamera.QuakeB(); }
				next += 10;
				break;
			case 2:
				if( count == 0 ){ setSE(seRun); }
				if( count == 0 || count == 18 ){ csCamera.QuakeB(); }
				break;
			case 3:
				if( !getHowF ){
					getHowF = true;
					setVoice(voHow);
				}
				next = 1;
				break;
			}
			// Moving one index per tick turns a target change into a gradual approach, e.g. 17 to
			// 1 takes 16 ticks.
			if( nowLP != next ){
				nowLP += nowLP<next ? 1 : -1;
			}
			Vector3 npos = csGame.GetLogP(nowLP);
			npos.y = 0;
			transform.position = npos;
			transform.rotation = Quaternion.Euler(0,csGame.GetLogW(nowLP),0);
			break;
		case 2:
			if( ++count == 2 ){
				mdl.gameObject.SetActiveRecursively(true);

				SetAtkMode();

				sdw.Translate(-2,0,0);
				Vector3 apos = ply.position;
				Vector3 avec = new Vector3(0,0,20);
				Vector3 amv = csCmn.RotV3( avec, transform.rotation.eulerAngles.y );
				apos += amv;
				apos.x = csField.GetMCenterPos(apos.x);
				apos.y = 0;
				apos.z = csField.GetMCenterPos(apos.z);
				avec = new Vector3(0.7f,11,1);
				amv = csCmn.RotV3( avec, transform.rotation.eulerAngles.y );
				apos += amv;
				transform.position = apos;
				transform.Rotate(0,180,0);

				act.Play("falling");
				// After n ticks the fall totals 0.24n + 0.008n(n+1), e.g. 11.2 after 25 ticks.
				delY = -6.0f*0.04f;

				atkUF = Random.Range(0,2)==0 ? true : false;

				step++;
			}
			break;
		case 3:
			delY -= BOSS_G;
			Vector3 apos2 = transform.position;
			apos2.y += delY;
			if( apos2.y <= 0 ){
				apos2.y = 0;
				act.CrossFade("land",0.2f);
				setSE(seLand);
				step++;
			}
			transform.position = apos2;
			break;
		case 4:
			if( !act.IsPlaying("land") ){
				act.CrossFade("idol");
				step++;
			}
			break;
		case 5:
			// The attack starts once the player is within 8 run-speed units.
			if( pos.z < csGame.runSpd*8 ){
				act.CrossFade( atkUF ? "atkU" : "atkD", 0.15f );
				if( atkUF ){
					box0Pos.y = 2.0f;
					box1Pos.y = 2.0f;
				}else{
					box0Pos.y = 0.5f;
					box1Pos.y = 0;
				}
				count = 0;
				setSE(seAtk);
				setVoice(voAtk);
				step++;
			}
			break;
		case 6:
			count++;
			// The trigger is live from tick 6 to 12, switching to the second box at 9; the boss
			// resumes running at 20.
			if( count == 6 ){
				BoxCollider box = (BoxCollider)this.collider;
				box.center = box0Pos;
				box.size = box0Scl;
				this.collider.enabled = true;
			}
			if( count == 9 ){
				BoxCollider box = (BoxCollider)this.collider;
				box.center = box1Pos;
				box.size = box1Scl;
			}
			if( count == 12 ){ collider.enabled = false; }

			if( count == 20 ){
				act.Play("run");
				SetRunMode();
				step = 1;
			}
			break;
		}
	}

	void SetAtkMode(){
		sdw.transform.localPosition = atkSPos;
		mdl.transform.localScale = atkMScl;
	}
	void SetRunMode(){
		sdw.transform.localPosition = runSPos;
		mdl.transform.localScale = runMScl;
	}

	void setSE(AudioClip se){
		seAS.clip = se;
		seAS.Play();
	}
	void setVoice(AudioClip se){
		voAS.clip = se;
		voAS.Play();
	}
}
