using UnityEngine;

public class csLex : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		audio.volume = csCmn.volSE / 23.0f;
	}
	
	/// <summary>
	/// Called by the run-clip events added in csGame; the number is ignored.
	/// </summary>
	void footSE(int no) {
		audio.Play();
	}
}
