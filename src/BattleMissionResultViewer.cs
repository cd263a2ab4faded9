/*
 * Shows the results of four battle challenges as stamps, revealing them one after another once the
 * parent window has finished opening. Each ChallengeNClearState drives the matching StampN and
 * BattleMissionN children: 1 shows the stamp at once when the object is enabled, 2 plays a stamp
 * sound and the shared SpriteStudio stamp effect during the reveal, and any value above 0 ends
 * with the clear icon. OnEnable starts the waitWindowOpen coroutine, which calls Display. Display
 * chains the four stamp scale animations through their completion callbacks, and the last callback
 * calls DisplayAll. The full-screen button lets the player jump to DisplayAll early, and only
 * DisplayAll wires and enables the Next button, which raises EventEnd.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class BattleMissionResultViewer : MonoBehaviour
{
    public UnityEvent EventStart;
    public UnityEvent EventEnd;

    public Button NextButton;
	public Button FullScreenButton;

    /// <summary>
    /// Awake replaces any value set here with a newly created animation object, which stays hidden
    /// until StartStampAnimation needs it.
    /// </summary>
    public SpriteStudio StampSS;
    public Sprite IconNon;
    public Sprite IconClear;

    //リザルト情報取得
    public int Challenge1ClearState = 0;
    public int Challenge2ClearState = 0;
    public int Challenge3ClearState = 0;
    public int Challenge4ClearState = 0;

	public void Awake()
    {
        // SpriteStudio.Create may return null; StartStampAnimation and OnDestroy both check
        // StampSS first, so a failed load only drops the stamp effect.
        StampSS = SpriteStudio.Create("ui_battle_result.dss", "stamp", true, "SS");
        if (StampSS != null)
        {
            StampSS.gameObject.SetActive(false);
            StampSS.SetAutoHide(true);
            // Parenting under this transform puts the stamp in the same space as the Stamp0 to
            // Stamp3 children, so their localPosition can be copied straight into it.
            StampSS.transform.SetParent(transform, false);
        }
	}

    public void OnDestroy()
    {
        if (StampSS != null)
        {
            Destroy(StampSS.gameObject);
        }
    }

    /// <summary>
    /// Plays the one shared stamp effect at a stamp slot's local position; because the object is
    /// shared, a new call restarts it from frame 0 at the new position.
    /// </summary>
    public void StartStampAnimation(Vector3 position)
    {
        if (StampSS == null)
        {
            return;
        }

        StampSS.SetFrame(0);
        StampSS.gameObject.SetActive(true);
        StampSS.gameObject.transform.localPosition = position;
        StampSS.StartOutAnimation();
    }

    public void OnEnable()
    {
        // State 1 stamps get their final look before the reveal starts: running scale animations
        // are stopped and the scale is snapped to ShowScale, so these stamps are already visible
        // while the window opens.
        if(Challenge1ClearState == 1)
        {
            transform.FindChild("Stamp0").gameObject.SetActive(true);
            transform.FindChild("Stamp0").GetComponent<Image>().enabled = true;
            transform.FindChild("Stamp0").GetComponent<WindowAnimation>().StopAllCoroutines();
            transform.FindChild("BattleMission0/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
            transform.FindChild("Stamp0").localScale = transform.FindChild("Stamp0").GetComponent<WindowAnimation>().ShowScale;
        }
        if (Challenge2ClearState == 1)
        {
            transform.FindChild("Stamp1").gameObject.SetActive(true);
            transform.FindChild("Stamp1").GetComponent<Image>().enabled = true;
            transform.FindChild("Stamp1").GetComponent<WindowAnimation>().StopAllCoroutines();
            transform.FindChild("BattleMission1/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
            transform.FindChild("Stamp1").localScale = transform.FindChild("Stamp1").GetComponent<WindowAnimation>().ShowScale;
        }
        if (Challenge3ClearState == 1)
        {
            transform.FindChild("Stamp2").gameObject.SetActive(true);
            transform.FindChild("Stamp2").GetComponent<Image>().enabled = true;
            transform.FindChild("Stamp2").GetComponent<WindowAnimation>().StopAllCoroutines();
            transform.FindChild("BattleMission2/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
            transform.FindChild("Stamp2").localScale = transform.FindChild("Stamp2").GetComponent<WindowAnimation>().ShowScale;
        }
        if(Challenge4ClearState == 1)
        {
            transform.FindChild("Stamp3").gameObject.SetActive(true);
            transform.FindChild("Stamp3").GetComponent<Image>().enabled = true;
            transform.FindChild("Stamp3").GetComponent<WindowAnimation>().StopAllCoroutines();
            transform.FindChild("BattleMission3/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
            transform.FindChild("Stamp3").localScale = transform.FindChild("Stamp3").GetComponent<WindowAnimation>().ShowScale;
        }

        // Started by name as a coroutine of this component, so DisplayAll's StopAllCoroutines
        // cancels it if the player skips before the window is open.
        StartCoroutine("waitWindowOpen");
    }

    /// <summary>
    /// Polls once per frame until the parent window's scale equals its WindowAnimation.ShowScale;
    /// Unity's Vector3 == compares approximately, so small float drift still matches. If the parent
    /// never reaches that scale, Display is never called and only the full-screen skip reaches
    /// DisplayAll.
    /// </summary>
    IEnumerator waitWindowOpen()
    {
        while (transform.parent.localScale != transform.parent.GetComponent<WindowAnimation>().ShowScale)
        {
            Debug.Log(transform.parent.localScale);
            yield return new WaitForEndOfFrame();
        }

        Display();
    }

    /// <summary>
    /// Reveals Stamp0 to Stamp3 in order: each stamp's ScaleStartAnimation callback applies that
    /// stamp's result and starts the next stamp, so one animation has to complete before the next
    /// begins. A state of 2 plays the sound and the stamp effect, and any other state sets that
    /// stamp's animation Duration to 0. The stamp image and the clear icon are switched on only for
    /// states above 0.
    /// </summary>
    public void Display()
    {
        transform.FindChild("Stamp0").gameObject.SetActive(true);
        if (Challenge1ClearState == 2)
        {
            SoundManager.Play("SE_RE_UI_HANKO");
            StartStampAnimation(transform.FindChild("Stamp0").localPosition);
        }
        else
        {
            transform.FindChild("Stamp0").GetComponent<WindowAnimation>().Duration = 0;
        }
        transform.FindChild("Stamp0").GetComponent<WindowAnimation>().ScaleStartAnimation(() =>
        {
            if (Challenge1ClearState > 0)
            {
                transform.FindChild("Stamp0").GetComponent<Image>().enabled = true;
                transform.FindChild("BattleMission0/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
            }

            transform.FindChild("Stamp1").gameObject.SetActive(true);
            if (Challenge2ClearState == 2)
            {
                SoundManager.Play("SE_RE_UI_HANKO");
                StartStampAnimation(transform.FindChild("Stamp1").localPosition);
            }
            else
            {
                transform.FindChild("Stamp1").GetComponent<WindowAnimation>().Duration = 0;
            }
            transform.FindChild("Stamp1").GetComponent<WindowAnimation>().ScaleStartAnimation(() =>
            {
                if (Challenge2ClearState > 0)
                {
                    transform.FindChild("Stamp1").GetComponent<Image>().enabled = true;
                    transform.FindChild("BattleMission1/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
                }

                transform.FindChild("Stamp2").gameObject.SetActive(true);
                if (Challenge3ClearState == 2)
                {
                    SoundManager.Play("SE_RE_UI_HANKO");
                    StartStampAnimation(transform.FindChild("Stamp2").localPosition);
                }
                else
                {
                    transform.FindChild("Stamp2").GetComponent<WindowAnimation>().Duration = 0;
                }
                transform.FindChild("Stamp2").GetComponent<WindowAnimation>().ScaleStartAnimation(() =>
                {
                    if (Challenge3ClearState > 0)
                    {
                        transform.FindChild("Stamp2").GetComponent<Image>().enabled = true;
                        transform.FindChild("BattleMission2/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
                    }

                    transform.FindChild("Stamp3").gameObject.SetActive(true);
                    if (Challenge4ClearState == 2)
                    {
                        SoundManager.Play("SE_RE_UI_HANKO");
                        StartStampAnimation(transform.FindChild("Stamp3").localPosition);
                    }
                    else
                    {
                        transform.FindChild("Stamp3").GetComponent<WindowAnimation>().Duration = 0;
                    }
                    transform.FindChild("Stamp3").GetComponent<WindowAnimation>().ScaleStartAnimation(() =>
                    {
                        if (Challenge4ClearState > 0)
                        {
                            transform.FindChild("Stamp3").GetComponent<Image>().enabled = true;
                            transform.FindChild("BattleMission3/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
                        }
                        DisplayAll();
                    });
                });
            });
        });

		// The skip listener and the disabled Next button are set as soon as the chain is started,
		// so they hold for the whole reveal; DisplayAll removes the listener again.
		FullScreenButton.onClick.AddListener(DisplayAll);
		FullScreenButton.gameObject.SetActive(true);

		NextButton.gameObject.GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// Puts every stamp with a state above 0 into its final visible state at once, whether it is
    /// reached at the end of the chain or through the full-screen button. Stamps with state 0 are
    /// left as they are.
    /// </summary>
    public void DisplayAll()
    {
        // Stops this component's coroutines, such as a waitWindowOpen that is still waiting, so
        // Display does not start after a skip; the stamps' own WindowAnimation coroutines are
        // stopped separately below.
        StopAllCoroutines();

		FullScreenButton.onClick.RemoveListener(DisplayAll);
		FullScreenButton.gameObject.SetActive(false);

        if (Challenge1ClearState > 0)
        {
            transform.FindChild("Stamp0").gameObject.SetActive(true);
            transform.FindChild("Stamp0").GetComponent<Image>().enabled = true;
            transform.FindChild("Stamp0").GetComponent<WindowAnimation>().StopAllCoroutines();
            transform.FindChild("BattleMission0/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
            transform.FindChild("Stamp0").localScale = transform.FindChild("Stamp0").GetComponent<WindowAnimation>().ShowScale;
        }
        if (Challenge2ClearState > 0)
        {
            transform.FindChild("Stamp1").gameObject.SetActive(true);
            transform.FindChild("Stamp1").GetComponent<Image>().enabled = true;
            transform.FindChild("Stamp1").GetComponent<WindowAnimation>().StopAllCoroutines();
            transform.FindChild("BattleMission1/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
            transform.FindChild("Stamp1").localScale = transform.FindChild("Stamp1").GetComponent<WindowAnimation>().ShowScale;
        }
        if (Challenge3ClearState > 0)
        {
            transform.FindChild("Stamp2").gameObject.SetActive(true);
            transform.FindChild("Stamp2").GetComponent<Image>().enabled = true;
            transform.FindChild("Stamp2").GetComponent<WindowAnimation>().StopAllCoroutines();
            transform.FindChild("BattleMission2/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
            transform.FindChild("Stamp2").localScale = transform.FindChild("Stamp2").GetComponent<WindowAnimation>().ShowScale;
        }
        if (Challenge4ClearState > 0)
        {
            transform.FindChild("Stamp3").gameObject.SetActive(true);
            transform.FindChild("Stamp3").GetComponent<Image>().enabled = true;
            transform.FindChild("Stamp3").GetComponent<WindowAnimation>().StopAllCoroutines();
            transform.FindChild("BattleMission3/BattleMissionClearImage").GetComponent<Image>().sprite = IconClear;
            transform.FindChild("Stamp3").localScale = transform.FindChild("Stamp3").GetComponent<WindowAnimation>().ShowScale;
        }

        // Next gets its listener only here, so EventEnd can be raised only after the stamps have
        // been shown.
        NextButton.onClick.AddListener(() =>
        {
            SoundManager.Play("SE_SYS_TOUCH");
            if (EventEnd != null)
            {
                EventEnd.Invoke();
            }
        });

        NextButton.gameObject.GetComponent<Button>().interactable = true;
    }
}
