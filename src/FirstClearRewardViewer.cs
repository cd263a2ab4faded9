/*
 * Shows the first-clear effect once the window has opened, then lets Next finish the step.
 * OnEnable routes Next to DisplayAll and starts a wait. Display plays the effect that Awake
 * created hidden. DisplayAll stops the wait and rewires Next to raise EventEnd and then call
 * SequenceViewer.Next.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 初回クリア報酬演出
/// </summary>
public class FirstClearRewardViewer : MonoBehaviour
{
	public UnityEvent EventStart;
	public UnityEvent EventEnd;

	public Button NextButton;
	public SpriteStudio FirstClearSS;

	public void Awake()
	{
		FirstClearSS = SpriteStudio.Create("ui_battle_result.dss", "first_clear", true, "SS");
		if(FirstClearSS != null)
		{
			FirstClearSS.gameObject.SetActive(false);
			FirstClearSS.SetAutoHide(false);
			FirstClearSS.transform.SetParent(transform.FindChild("FirstClearText"), false);
		}
	}

	/// <summary>
	/// 初回クリアエフェクトアニメーション開始
	/// </summary>
	public void StartFirstClearAnimation(Vector3 position)
	{
		if(FirstClearSS== null)
		{
			return;
		}

		FirstClearSS.SetFrame(0);
		FirstClearSS.gameObject.SetActive(true);
		FirstClearSS.gameObject.transform.localPosition = position;
	}

	public void OnEnable()
	{
		NextButton.onClick.RemoveListener(transform.parent.GetComponent<SequenceViewer>().Next);
		// A tap before the window opens therefore skips the wait instead of advancing the
		// sequence.
		NextButton.onClick.AddListener(DisplayAll);

		StartCoroutine("waitWindowOpen");
	}

	/**
	 * @fn
	 * ウィンドウが開くまで待つコルーチン
	 */
	private IEnumerator waitWindowOpen()
	{
		// The scale is checked on the grandparent's WindowAnimation, while SequenceViewer is taken
		// from the direct parent.
		while (transform.parent.parent.localScale != transform.parent.parent.GetComponent<WindowAnimation>().ShowScale)
		{
			yield return new WaitForEndOfFrame();
		}
		Display();
	}

	public void Display()
	{
		StartFirstClearAnimation(Vector3.zero);

		DisplayAll();
	}

	public void DisplayAll()
	{
		StopAllCoroutines();

		NextButton.onClick.RemoveListener(DisplayAll);
		// Added before Next, so EventEnd handlers run before the sequence advances.
		NextButton.onClick.AddListener(() => {
			if(EventEnd != null)
			{
				EventEnd.Invoke();
			}
		});
		NextButton.onClick.AddListener(transform.parent.GetComponent<SequenceViewer>().Next);
	}
}
