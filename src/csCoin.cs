using UnityEngine;

public class csCoin : MonoBehaviour
{
	public int	id;
	public int	score;

	Transform	ply;
	MeshRenderer	meR;
	Transform	coin;
	bool	hit;

	void Start()
	{
		ply = csGame.ply;
		meR = (MeshRenderer)GetComponentInChildren<MeshRenderer>();

		Transform[] tfs = GetComponentsInChildren<Transform>();
		// The child is pushed along its local z by the coin's world height.
		tfs[1].transform.Translate(0,0,transform.position.y);
		coin = tfs[2];
	}

	void FixedUpdate()
	{
		if( !hit ){
			coin.transform.Rotate(0,2,0);

			Vector3 pos = transform.position-ply.position;
			Vector3 pagl = ply.eulerAngles;
			pos = csCmn.RotV3( pos, -pagl.y );

			// The renderer turns on once the coin is less than 36 units ahead of the player.
			if( !meR.enabled && pos.z < 36 ){
				meR.enabled = true;
			}

			if( pos.z < -10 ){ Destroy(gameObject); }
		}else{
			csGame.me.setSE(csGame.me.seCoin);

			// The screen point is turned into layout units, as input is, and y is then flipped against
			// the 800-unit layout height for the cockpit effect.
			Vector2 pos = csCamera.cam.WorldToScreenPoint(transform.position);
			csCmn.ConvInputGUI( ref pos );
			csCockpit.SetCoinEff( id, new Vector2(pos.x,800-pos.y) );

			csCmn.AddScore(score);
			gameObject.SetActiveRecursively( false );
			gameObject.active = true;
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Disabling the collider makes a hit count once; scoring happens on the next fixed step.
	/// </summary>
	void OnTriggerEnter(Collider col){
		collider.enabled = false;
		hit = true;
	}
}
