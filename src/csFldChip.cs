/*
 * Shows this chip's mesh once it is less than 45 units ahead of the player, and destroys it once
 * 12.5 units behind within ±10 sideways.
 */
using UnityEngine;

public class csFldChip : MonoBehaviour {
	private Transform ply;
	private MeshRenderer meR;

	void Start() {
		ply = csGame.ply;
		meR = GetComponentInChildren<MeshRenderer>();
	}

	void FixedUpdate() {
		Vector3 lp = csCmn.RotV3(transform.position - ply.position, -ply.eulerAngles.y);
		if(!meR.enabled && lp.z < 45){
			meR.enabled = true;
		}
		if(!csCmn.startDemo && lp.z < -12.5f && lp.x > -10 && lp.x < 10){
			Destroy(gameObject);
		}
	}
}
