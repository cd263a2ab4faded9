/*
 * Runs the clear-reward screen. After the back panel and the Clear banner finish their scale
 * animations, a currency counter counts up to ZeniCnt, and then the reward item images, character
 * images and result badges appear one by one. SetParam gathers every entry to reveal into the
 * images list. Update drives the count, starts a Display coroutine per entry once the target is
 * reached, and calls DisplayAll after the last one. DisplayAll, reached that way or through the
 * full-screen button, shows everything in its final state and hooks the Next button, which raises
 * EventEnd; Close stops the jingle started when the banner appears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class ClearRewardViewer : MonoBehaviour
{
    public UnityEvent EventStart;
    public UnityEvent EventEnd;

    public Button NextButton;
	public Button FullScreenButton;

    /// <summary>
    /// Entries in reveal order: items, then characters, then any result badges; the index also sets
    /// each entry's delay in Display.
    /// </summary>
    List<Image> images;
    private bool isDisplayAll = false;

    /// <summary>
    /// Target amount; DisplayZeniCnt is the value shown on screen while Update counts toward it.
    /// </summary>
    public int ZeniCnt = 500;
    /// <summary>
    /// True while Update is moving the counter; it is set when the Clear banner finishes.
    /// </summary>
    private bool isDisplayZeni = false;
    public int DisplayZeniCnt = 0;

    /// <summary>
    /// Record which result badges were active when the screen opened, because OnEnable hides them
    /// until their turn.
    /// </summary>
    bool isFirstResult = false;
    bool isNoContinueClear = false;
    bool isNoContinueFailure = false;
    
    /// <summary>
    /// Handle returned by SoundManager.Play for the jingle, used by Close to stop it.
    /// </summary>
    int jingleInstance;

    public void OnEnable()
    {
        transform.FindChild("Zeni").gameObject.SetActive(false);
        transform.FindChild("ZeniText").gameObject.SetActive(false);

        Debug.Log(transform.FindChild("ItemList").childCount);
        Debug.Log(transform.FindChild("CharaList").childCount);

        // The nested callbacks run the back panel first, then the Clear banner, and only then the
        // sounds, the music change and the counter start.
        transform.parent.parent.parent.FindChild("BackPanel").GetComponent<WindowAnimation>().ScaleStartAnimation(() =>
        {
            transform.parent.parent.FindChild("Clear").gameObject.SetActive(true);
            transform.parent.parent.FindChild("Clear").GetComponent<WindowAnimation>().ScaleStartAnimation(() =>
            {
                SoundManager.Play("SE_RE_UI_CLEAR");

                SoundManager.StopCategoryWithName("CATE_BGM_A");
                jingleInstance = SoundManager.Play("BGM_JINGLE_01");

                transform.FindChild("Zeni").gameObject.SetActive(true);
                transform.FindChild("ZeniText").gameObject.SetActive(true);
                // Counting starts only if the full-screen button is still active. DisplayAll hides
                // that button, so a skip before the banner finishes keeps the counter from running
                // afterwards.
                isDisplayZeni = FullScreenButton.gameObject.activeSelf;
            }); 
        });

        // These flags must be set before SetParam, which reads them to add the badges to the
        // reveal list.
        if (transform.parent.FindChild("FirstClearResult").gameObject.activeSelf)
        {
            isFirstResult = true;
            transform.parent.FindChild("FirstClearResult").gameObject.SetActive(false);
        }
        if (transform.parent.FindChild("NoContinueClearResult").gameObject.activeSelf)
        {
            isNoContinueClear = true;
            transform.parent.FindChild("NoContinueClearResult").gameObject.SetActive(false);
        }
        if (transform.parent.FindChild("NoContinueFailureResult").gameObject.activeSelf)
        {
            isNoContinueFailure = true;
            transform.parent.FindChild("NoContinueFailureResult").gameObject.SetActive(false);
        }

        SetParam();

        NextButton.gameObject.GetComponent<Button>().interactable = false;

        FullScreenButton.onClick.AddListener(DisplayAll);
        FullScreenButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rebuilds images from scratch. The two arguments only set the list's initial capacity (20 by
    /// default) and do not limit how many entries are added. An empty list gets a placeholder
    /// instead: NoRewardItemImage or NoRewardCharaImage is added with its image and text disabled,
    /// so "no reward" still takes a reveal slot.
    /// </summary>
    public void SetParam(int maxItemCnt = 12, int maxCharaCnt = 8)
    {
        images = new List<Image>(maxItemCnt + maxCharaCnt);

        //報酬リスト
        if (transform.FindChild("ItemList").childCount > 0)
        {
            foreach (Transform item in transform.FindChild("ItemList"))
            {
                item.FindChild("ItemImage").gameObject.SetActive(false);
                images.Add(item.FindChild("ItemImage").GetComponent<Image>());
            }
        }
        else
        {
            images.Add(transform.FindChild("NoRewardItemImage").GetComponent<Image>());
            transform.FindChild("NoRewardItemImage").GetComponent<Image>().enabled = false;
            transform.FindChild("NoRewardItemImage/Text").GetComponent<Text>().enabled = false;
        }
        if (transform.FindChild("CharaList").childCount > 0)
        {
            foreach (Transform chara in transform.FindChild("CharaList"))
            {
                chara.FindChild("CharaImage").gameObject.SetActive(false);
                images.Add(chara.FindChild("CharaImage").GetComponent<Image>());
            }
        }
        else
        {
            images.Add(transform.FindChild("NoRewardCharaImage").GetComponent<Image>());
            transform.FindChild("NoRewardCharaImage").GetComponent<Image>().enabled = false;
            transform.FindChild("NoRewardCharaImage/Text").GetComponent<Text>().enabled = false;
        }

        if (isFirstResult)
        {
            images.Add(transform.parent.FindChild("FirstClearResult").GetComponent<Image>());
            transform.parent.FindChild("FirstClearResult").GetComponent<Image>().enabled = false;
        }

        if (isNoContinueClear)
        {
            images.Add(transform.parent.FindChild("NoContinueClearResult").GetComponent<Image>());
            transform.parent.FindChild("NoContinueClearResult").GetComponent<Image>().enabled = false;
        }

        if (isNoContinueFailure)
        {
            images.Add(transform.parent.FindChild("NoContinueFailureResult").GetComponent<Image>());
            transform.parent.FindChild("NoContinueFailureResult").GetComponent<Image>().enabled = false;
        }
    }

    /// <summary>
    /// Reveals entry i after i/5 seconds, so entries appear 0.2 s apart (entry 3 appears at 0.6 s).
    /// The delays grow with i, so the last entry fires last, and its flag hands control to
    /// DisplayAll in the next Update.
    /// </summary>
    IEnumerator Display(int i)
    {
        yield return new WaitForSeconds(i / 5f);

        images[i].gameObject.SetActive(true);
        images[i].enabled = true;

        if (images[i].name == "NoRewardItemImage" || images[i].name == "NoRewardCharaImage")
        {
            images[i].transform.FindChild("Text").GetComponent<Text>().enabled = true;
        }

        if (images[i].gameObject.name == "FirstClearResult")
        {
            SoundManager.Play("SE_RE_UI_FIRST");
        }
        else if (images[i].gameObject.name == "NoContinueClearResult")
        {
            SoundManager.Play("SE_RE_UI_NO_CON");
        }
        else if (images[i].gameObject.name == "NoContinueFailureResult")
        {
            SoundManager.Play("SE_RE_UI_FAIL");
        }

        // Character entries also get their CharaFrame images enabled, inactive ones included, and
        // play their own sound; every other entry plays the other sound, since it was just
        // activated above.
        if (images[i].gameObject.GetComponentInChildren<CharaFrame>() != null)
        {
            List<Image> image_list = new List<Image>();
            images[i].gameObject.GetComponentInChildren<CharaFrame>().gameObject.GetComponentsInChildren<Image>(true, image_list);

            foreach (Image image in image_list)
            {
                image.enabled = true;
            }
            
            SoundManager.Play("SE_RE_UI_SQUARE");
        }
        else if (images[i].gameObject.activeSelf)
        {
            SoundManager.Play("SE_RE_UI_RED");
        }

        if (i >= images.Count - 1)
        {
            isDisplayAll = true;
        }
    }

    public void Close()
    {
        SoundManager.Stop(jingleInstance);
    }

	void OnDestroy ()
    {
    }
    

    /// <summary>
    /// Outside the tutorial's END step, Next is forced on or off every frame depending on the demo
    /// state, independent of the reveal.
    /// </summary>
    void Update()
    {
        if (!Tutorial.Instance.IsTutorialStep(TutorialStep.END))
        {
            if (Tutorial.Instance.IsDemo() && !Tutorial.Instance.IsEndDemo())
            {
                NextButton.gameObject.GetComponent<Button>().interactable = false;
            }
            else
            {
                NextButton.gameObject.GetComponent<Button>().interactable = true;
                if (!Tutorial.Instance.IsFingerAnime())
                {
                    Tutorial.Instance.SetTapFingerAnime(NextButton.gameObject, Vector3.zero, "ResultUITutorialButton");
                    NextButton.onClick.AddListener(() =>
                    {
                        Tutorial.Instance.DeleteFingerAnime();
                    });
                }
            }
        }

        if (isDisplayAll)
        {
            DisplayAll();
        }

        if (isDisplayZeni)
        {
            if (DisplayZeniCnt < ZeniCnt)
            {
                // Each frame the counter closes a fifth of the remaining gap, at least 1, so it
                // slows near the target: counting from 0 to 500 it shows 100, 180, 244, 295, and
                // the last few steps are 1. A tick sound plays on every fifth frame while counting
                // up.
                DisplayZeniCnt += Mathf.Max((ZeniCnt - DisplayZeniCnt) / 5, 1);
                if(Time.frameCount % 5 == 0){
                    SoundManager.Play("SE_RE_UI_TERI");
                }
            }
            else if (ZeniCnt < DisplayZeniCnt)
            {
                DisplayZeniCnt -= Mathf.Max((DisplayZeniCnt - ZeniCnt) / 5, 1);
            }
            else if (ZeniCnt == DisplayZeniCnt)
            {
                isDisplayZeni = false;
                if (images.Count == 0)
                {
                    isDisplayAll = true;
                }
                for (int i = 0; i < images.Count; i++)
                {
                    // Each entry is hidden before its Display coroutine starts, so it stays off
                    // until its delay passes.
                    images[i].gameObject.SetActive(false);
                    StartCoroutine("Display", i);
                }
            }
            transform.FindChild("ZeniText").GetComponent<Text>().text = DisplayZeniCnt.ToString();
        }
    }
    public void DisplayAll()
    {
        // Cancels pending Display coroutines; the loop below shows the entries they had not
        // reached yet.
        StopAllCoroutines();

		FullScreenButton.onClick.RemoveListener(DisplayAll);
		FullScreenButton.gameObject.SetActive(false);

        isDisplayAll = false;
        isDisplayZeni = false;

        transform.FindChild("Zeni").gameObject.SetActive(true);
        transform.FindChild("ZeniText").gameObject.SetActive(true);
        transform.FindChild("ZeniText").GetComponent<Text>().text = ZeniCnt.ToString();
        for (int i = 0; i < images.Count; i++)
        {
            images[i].gameObject.SetActive(true);
            images[i].enabled = true;

            if (images[i].gameObject.GetComponentInChildren<CharaFrame>() != null)
            {
                List<Image> image_list = new List<Image>();
                images[i].gameObject.GetComponentInChildren<CharaFrame>().GetComponentsInChildren<Image>(true, image_list);

                foreach (Image image in image_list)
                {
                    image.enabled = true;
                }
            }
        }

        // Removing before adding keeps exactly one OnNextButton listener however many times
        // DisplayAll runs.
        NextButton.onClick.RemoveListener(OnNextButton);
        NextButton.onClick.AddListener(OnNextButton);

        NextButton.gameObject.GetComponent<PrirovelButton>().SetEnable(true);
    }

    private void OnNextButton()
    {
        SoundManager.Play("SE_SYS_TOUCH");
        if (EventEnd != null)
        {
            EventEnd.Invoke();
        }
    }
}
