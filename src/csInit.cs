using UnityEngine;

public class csInit : MonoBehaviour {
	public static void SetLevelName(string name) {
		next = name;
	}
	/// <summary>
	/// Scene loaded after startup unless set before this runs.
	/// </summary>
	private static string next = "Title";
	
	private enum STEP {
		INIT,
		MAIN,
		LOAD,
	}
	private STEP step;
	
	void Awake() {
		Application.targetFrameRate = 60;
		csCmn.MakeGUIMatrix();
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		switch(step) {
		// 初期化
		case STEP.INIT:
			csWipe.Black(true);
			step = STEP.MAIN;
			break;
		// メイン
		case STEP.MAIN:
			// The async load starts once; LOAD then idles until the scene replaces this one.
			Application.LoadLevelAsync(next);
			step = STEP.LOAD;
			break;
		case STEP.LOAD:
			break;
		}
	}
}
