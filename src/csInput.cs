/*
 * Turns touch, tilt or keyboard into run input. Update stores the drag direction of the first
 * touch as an angle from 0 to 359 in movA and raises movF. The IsSwipe methods match that angle
 * against a window, consume it and lock until the finger lifts. GetGyro returns tilt in [-1, 1]
 * with a dead zone. Off Android, arrow keys and Z/X are used instead.
 */
using UnityEngine;

public class csInput : MonoBehaviour {

	private bool movF;
	private int movA;
	private bool mLock;

	/// <summary>
	/// Tilt within ±5 degrees gives 0, and the next 10 degrees scale up to 1, e.g. 10 degrees gives
	/// 0.5 and 20 degrees is clamped to 1.
	/// </summary>
	private const float GYRO_CENTER_W = 5.0f;
	
	////////////
	// ジャイロ
	////////////
	private const float GYRO_MOVE_W = 10.0f;
	
	
	public void ClearSwipe() {
		movF = false;
	}

	/// <summary>
	/// Left and right accept 130-degree windows, up and down 44-degree ones. An angle such as 45
	/// matches none of them. Keys report the held state on every call.
	/// </summary>
	public bool IsSwipeL() {
		if( Application.platform == RuntimePlatform.Android ) {
			return IsSwipe(180, 130);
		}
		return Input.GetKey(KeyCode.LeftArrow);
	}
	public bool IsSwipeR() {
		if( Application.platform == RuntimePlatform.Android ) {
			return IsSwipe(  0, 130);
		}
		return Input.GetKey(KeyCode.RightArrow);
	}
	public bool IsSwipeU() {
		if( Application.platform == RuntimePlatform.Android ) {
			return IsSwipe( 90,  44);
		}
		return Input.GetKey(KeyCode.UpArrow);
	}
	public bool IsSwipeD() {
		if( Application.platform == RuntimePlatform.Android ) {
			return IsSwipe(270,  44);
		}
		return Input.GetKey(KeyCode.DownArrow);
	}
	
	bool IsSwipe(int tAng, int angW) {
		// Turning movA so that tAng sits at 180 keeps the window tAng ± angW/2 clear of the 0/360
		// wrap, e.g. right accepts 296..359 as well as 0..64. mLock allows one swipe per touch.
		if( movF && mLock == false && ClampAngle(movA - tAng + 180) > 180 - angW / 2 && ClampAngle(movA - tAng + 180) < 180 + angW / 2 ) {
			movF = false;
			mLock = true;
			return true;
		}
		return false;
	}
	
	int ClampAngle(int ang) {
		return ( ang + 360 ) % 360;
	}
	
	////////////
	// ジャイロ
	////////////
	public float GetGyro() {
		float angle = 0.0f;
		
		if( Application.platform == RuntimePlatform.Android ) {
			Input.gyro.enabled = true;
			
			// デバイスの上方向
			Vector3 gyroUp = new Vector3(1.0f, 0.0f, 0.0f);
			// Rotates the device x axis by the gyro attitude. Its angle to z minus 90 gives a
			// signed tilt from -90 to 90.
			Vector3 deviceUp = Matrix4x4.TRS(Vector3.zero, Input.gyro.attitude, Vector3.one).MultiplyPoint3x4(gyroUp);
			
			// 基準とする上方向
			Vector3 baseUp = new Vector3(0.0f, 0.0f, 1.0f);
			
			float ag = Vector3.Angle(baseUp, deviceUp) - 90.0f;
			
			if( ag < -GYRO_CENTER_W ) {
				angle = (ag + GYRO_CENTER_W) / GYRO_MOVE_W;
			} else if( ag > GYRO_CENTER_W ) {
				angle = (ag - GYRO_CENTER_W) / GYRO_MOVE_W;
			}
		}
		else {
			if( Input.GetKey(KeyCode.Z) ) {
				angle = -1.0f;
			}
			if( Input.GetKey(KeyCode.X) ) {
				angle = 1.0f;
			}
		}
		angle = Mathf.Clamp(angle, -1.0f, 1.0f);
		
		return angle;
	}

	// Use this for initialization
	void Start () {
		movF = false;
		mLock = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Began and Ended need a drag over one pixel, while Moved sets a direction for any drag
		// length. Ending the touch, or having no touch, releases mLock.
		if( Input.touchCount > 0 ) {
			Touch touch = Input.GetTouch(0);
			switch(touch.phase) {
			// タッチ開始・フリック解除
			case TouchPhase.Began:
			case TouchPhase.Ended:
				Vector2 dst = touch.deltaPosition;
				if( dst.magnitude > 1.0f ) {
					float dig = Mathf.Atan2(dst.normalized.y, dst.normalized.x) * 180.0f / Mathf.PI;
					movA = ClampAngle((int)dig);
					movF = true;
				}
				if( touch.phase == TouchPhase.Ended ) {
					mLock = false;
				}
				break;
			// フリック中
			case TouchPhase.Moved:
				dst = touch.deltaPosition;
				float dig2 = Mathf.Atan2(dst.normalized.y, dst.normalized.x) * 180.0f / Mathf.PI;
				movA = ClampAngle((int)dig2);
				movF = true;
				break;
			}
		} else {
			mLock = false;
		}
	}
}
