/*
 * A camera that follows behind the player, moving at most 0.85 units per tick toward its position
 * and look targets, plus a decaying shake. The static cam lets other classes read the camera's
 * position. Quake and QuakeB set a shake offset, which FixedUpdate applies in the player's
 * rotation. During the opening demo, the camera only looks at a point behind the player. Outside
 * Android, a render-per-second count is shown.
 */
using UnityEngine;

public class csCamera : MonoBehaviour
{
	public static Camera	cam;

	int		iCnt;
	float	iTim;
	string	info;

	csGame	game;
	Transform	ply;
	static Vector3	qoff;

	public static void Quake(){ qoff.Set( 0.2f, 0.05f, 0 ); }
	public static void QuakeB(){ qoff.Set( 0, 0.05f, 0 ); }

	Vector3	cpos, look;
	const float	camOY  = 3.95f;
	const float	camOZ  = -3.75f;
	const float	lookOY = 0.8f;
	const float	lookOZ = 3.1f;

	void Awake()
	{
		cam = gameObject.camera;
		camera.pixelRect = csCmn.scrOff;

		GameObject gmo = GameObject.Find( "EtherCamera" );
		gmo.camera.pixelRect = csCmn.scrOff;
	}

	void Start()
	{
		game = csGame.me;
		ply = csGame.ply;

		look.Set( 10, 0.1f, 10 );
		cpos.Set( -2, 8, 7 );
		cpos += look;

		transform.position = cpos;
		transform.LookAt(look);

		qoff = Vector3.zero;
	}

	void OnDestroy()
	{
		cam = null;
	}

	void Update()
	{
		if( Application.platform != RuntimePlatform.Android ){
			iCnt++;
			iTim += Time.deltaTime;
			if( iTim >= 1.0f ){
				info = "render/sec="+iCnt;
				iCnt = 0;
				iTim = 0.0f;
			}
		}
	}

	void OnGUI()
	{
		if( Application.platform != RuntimePlatform.Android ){
			GUILayout.Label( info );
		}
	}

	void FixedUpdate()
	{
		if( csCmn.startDemo ){
			if( ply.position.z >= 12.5f ){
				look = ply.position;
				look.z -= 2.5f;
				if( csCmn.startDCnt < 15 ){
					cpos.Set( -2, 8, 7 );
					cpos += look;
					transform.position = cpos;
				}

				transform.LookAt(look);
			}
			return;
		}

		Quaternion rot = ply.rotation;
		Matrix4x4 mtx = Matrix4x4.TRS( Vector3.zero,rot, Vector3.one );
		// The sign flips and the size shrinks before each use, so a 0.05 shake is applied as
		// -0.04, 0.032, -0.0256 and so on.
		qoff *= -0.8f;

		Vector3 tpos = mtx.MultiplyVector( new Vector3(0,0,camOZ) );
		tpos.x = ply.position.x + tpos.x;
		tpos.z = ply.position.z + tpos.z;
		// A player at y 0 gives 3.95; at y -3 it gives 2.45, which is raised to 3.0; rolling
		// overrides both with 1.0.
		tpos.y = ply.position.y/2 + camOY;
		if( tpos.y < 3.0f ){ tpos.y = 3.0f; }
		if( game.IsRoll() ){ tpos.y = 1.0f; }

		Vector3 mov = tpos - cpos;
		// Close targets are taken exactly, so the camera settles without jitter.
		if( mov.magnitude < 0.850f ){
			cpos = tpos;
		}else{
			mov.Normalize();
			cpos += mov*0.850f;
		}
		transform.position = cpos + mtx.MultiplyVector(qoff);

		tpos = mtx.MultiplyVector( new Vector3(0,0,lookOZ) );
		tpos.x = ply.position.x + tpos.x;
		tpos.z = ply.position.z + tpos.z;
		tpos.y = ply.position.y + lookOY;
		if( tpos.y < -2.0f ){ tpos.y = -2.0f; }

		mov = tpos - look;
		if( mov.magnitude < 0.850f ){
			look = tpos;
		}else{
			mov.Normalize();
			look += mov*0.850f;
		}
		transform.LookAt( look + mtx.MultiplyVector(qoff) );
	}
}
