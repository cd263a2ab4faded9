/*
 * Plays a chained window entrance. This object and the first sub-window start together; when the
 * first one finishes, subCallBack starts the second and passes on the caller's callback. The gears
 * spin only during the first stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComWindowAnimation : MonoBehaviour {

	// Gear
	public GameObject GearLeft;
	public GameObject GearRight;

	// Animation
	public GameObject WindowAnm1Obj;
	public GameObject WindowAnm2Obj;

	// 初期位置
	private Vector3 initPos;
	private Vector3 windowAnm1InitPos;
	private Vector3 windowAnm2InitPos;
	
	// 動いてる奴
	private WindowAnimation windowAnm1;
	private WindowAnimation windowAnm2;

	// インアニメ終了後に呼ぶ奴
	UnityEngine.Events.UnityAction callBack;

	// 回転用
	float rot = 10;

	// 回転可否
	bool isRollState = false;

	// 1度だけ通す様に
	bool isAwake = false;

	public void Awake()
	{
		awake();
	}

	// 1度だけ通すGetCompoent
	private void awake()
	{
		// The guard lets StartInAnimation run before Unity's Awake and still cache the start
		// positions only once.
		if(isAwake) return;

		initPos = gameObject.transform.position;
		if(WindowAnm1Obj)
		{
			windowAnm1InitPos = WindowAnm1Obj.transform.position;
			windowAnm1 = WindowAnm1Obj.GetComponent<WindowAnimation>();
		}
		if(WindowAnm2Obj)
		{
			windowAnm2InitPos = WindowAnm2Obj.transform.position;
			windowAnm2 = WindowAnm2Obj.GetComponent<WindowAnimation>();
		}

		isAwake = true;
	}

	// インアニメーション
	public void StartInAnimation(UnityEngine.Events.UnityAction _callBack = null)
	{
		awake();

		// Puts every part back at its cached start so that each replay begins from the same place.
		gameObject.transform.position = initPos;
		if(windowAnm1) windowAnm1.transform.position = windowAnm1InitPos;
		if(windowAnm2) windowAnm2.transform.position = windowAnm2InitPos;

		callBack = _callBack;

		GetComponent<WindowAnimation>().PosStartAnimation(null, 0);
		if(windowAnm1)
		{
			// The chain goes on only through this completion; without a first sub-window,
			// subCallBack and the caller's callback are not reached.
			windowAnm1.PosStartAnimation(subCallBack, 0);
		}

		isRollState = true;
	}
	
	// 途中
	private void subCallBack()
	{
		if(windowAnm2)
		{
			// With no second sub-window, the stored callback is not invoked.
			windowAnm2.PosStartAnimation(callBack, 0);
		}

		isRollState = false;
	}

	void Update ()
	{
		if(isRollState)
		{
			// Turns 10 degrees per frame, so the speed depends on frame rate; the two gears turn
			// in opposite directions.
			Vector3 rollLeft = new Vector3(0,0,rot);
			Vector3 rollRight = new Vector3(0,0,-rot);
			if(GearLeft) GearLeft.transform.Rotate(rollLeft);
			if(GearRight) GearRight.transform.Rotate(rollRight);
		}
	}
}
