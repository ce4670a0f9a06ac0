/*
 * A pickup that deactivates and decrements the field count once it is 10 units behind the player.
 * Touching it starts a coroutine that shrinks it per fixed step, reaching 7 steps from scale 1; it
 * then adds to the ether count and resets its scale and collider for reuse.
 */
using UnityEngine;
using System.Collections;

public class csEther : MonoBehaviour
{
	Transform	ply;

	void Start()
	{
		ply = csGame.ply;
	}

	void FixedUpdate()
	{
		Vector3 pos = transform.position-ply.position;
		Vector3 pagl = ply.eulerAngles;
		pos = csCmn.RotV3( pos, -pagl.y );

		if( pos.z < -10 ){
			gameObject.SetActiveRecursively( false );
			csField.DecEtherNum();
		}
	}

	IEnumerator OnTriggerEnter(Collider col) {
		// Disabling the collider first stops another trigger from starting a second coroutine.
		collider.enabled = false;
		while( true ){
			Vector3 mv = new Vector3( 0.20f, 0.30f, 0.625f );
			transform.Translate( mv );
			Vector3 scl = transform.localScale;
			scl.x -= 0.15f;
			scl.y += 0.05f;
			scl.z -= 0.15f;
			transform.localScale = scl;
			if( scl.x <= 0 ){
				csCmn.IncEther();

				transform.localScale = Vector3.one;
				collider.enabled = true;
				gameObject.SetActiveRecursively( false );
				csField.DecEtherNum();
				break;
			}
			yield return new WaitForSeconds(Time.fixedDeltaTime);
		}
	}
}
