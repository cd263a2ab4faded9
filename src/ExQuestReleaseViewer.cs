/*
 * Plays the extreme-quest unlock effect inside a sequence window and then hands the Next button
 * back to the parent SequenceViewer. Awake builds the hidden effect and the message. OnEnable
 * points Next at DisplayAll and waits for the window to open, after which Display starts the
 * effect. DisplayAll stops that wait and rewires Next so a tap plays a sound, raises EventEnd,
 * then advances the sequence.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// EXクエスト開放演出
/// </summary>
public class ExQuestReleaseViewer : MonoBehaviour
{
	public UnityEvent EventStart;
	public UnityEvent EventEnd;

	public Button NextButton;
	public SpriteStudio ReleaseEffectSS;
	public Text ReleaseMessage;

	public bool IsEx;

	public void Awake()
	{
		//エクストリーム判定
		if(IsEx)
		{
			// IsEx must be set before Awake, because it picks the animation name here ("anime_1"
			// versus "uex") and the quest label passed into the localized message.
			ReleaseEffectSS = SpriteStudio.Create("ui_battle_result.dss", "anime_1", true, "SS");
			if(ReleaseEffectSS != null)
			{
				// Kept inactive and not auto-hidden, so nothing shows until
				// StartReleaseEffectAnimation resets it to frame 0 and activates it.
				ReleaseEffectSS.gameObject.SetActive(false);
				ReleaseEffectSS.SetAutoHide(false);
				ReleaseEffectSS.transform.SetParent(transform.FindChild("ExQuestReleaseText"), false);
			}

			if (ReleaseMessage != null) {
				ReleaseMessage.text = string.Format(LocalizedString.Get("battleResultMessageQuestRelease"), "エクストリームクエスト");
			}
		}
		else
		{
			ReleaseEffectSS = SpriteStudio.Create("ui_battle_result.dss", "uex", true, "SS");
			if (ReleaseEffectSS != null) 
			{
				ReleaseEffectSS.gameObject.SetActive(false);
				ReleaseEffectSS.SetAutoHide(false);
				ReleaseEffectSS.transform.SetParent(transform.FindChild("ExQuestReleaseText"), false);
			}

			if (ReleaseMessage != null) {
				ReleaseMessage.text = string.Format(LocalizedString.Get("battleResultMessageQuestRelease"), "ウルトラエクストリームクエスト");
			}
		}
	}

	/// <summary>
	/// 開放エフェクトアニメーション開始
	/// </summary>
	public void StartReleaseEffectAnimation(Vector3 position)
	{
		if (ReleaseEffectSS == null) {
			return;
		}

		ReleaseEffectSS.SetFrame(0);
		ReleaseEffectSS.gameObject.SetActive(true);
		ReleaseEffectSS.gameObject.transform.localPosition = position;

		SoundManager.Play("SE_RE_UI_EX");
	}

	public void OnEnable()
	{
		// Routing Next to DisplayAll means a tap during the window-open wait skips straight to the
		// final state instead of advancing the sequence.
		NextButton.onClick.RemoveListener(transform.parent.GetComponent<SequenceViewer>().Next);
		NextButton.onClick.AddListener(DisplayAll);

		StartCoroutine("waitWindowOpen");
	}

	/**
	 * @fn
	 * ウィンドウが開くまで待つコルーチン
	 */
	private IEnumerator waitWindowOpen()
	{
		// Exact vector equality, polled once per frame, so the effect starts only when the
		// parent's scale has fully reached WindowAnimation.ShowScale.
		while (transform.parent.localScale != transform.parent.GetComponent<WindowAnimation>().ShowScale)
		{
			yield return new WaitForEndOfFrame();
		}
		Display();
	}

	public void Display()
	{
		StartReleaseEffectAnimation(Vector3.zero);

		DisplayAll();
	}

	public void DisplayAll()
	{
		StopAllCoroutines();

		NextButton.onClick.RemoveListener(DisplayAll);
		NextButton.onClick.AddListener(
			() => {
				SoundManager.Play("SE_SYS_TOUCH");

				if(EventEnd != null)
				{
					EventEnd.Invoke();
				}
			}
		);
		NextButton.onClick.AddListener(transform.parent.GetComponent<SequenceViewer>().Next);
	}
}
