/*
 * Slides a UI element between the start, show and end positions and fades a CanvasGroup in or out,
 * using the Curve and Duration of the WindowAnimation base. Each public call stores its callback,
 * sets the starting state and starts a coroutine. The coroutine samples the curve every frame,
 * snaps to the exact end state and then invokes the stored callback. There is one callback field
 * per animation kind, read when its coroutine ends, so if a kind is restarted before finishing,
 * the newest callback is the one run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIPartsAnimation : WindowAnimation {

    // フェード用
    [SerializeField] public CanvasGroup FadeCanvasGroup;

    UnityEngine.Events.UnityAction posStartCallBack;
    UnityEngine.Events.UnityAction posEndCallBack;
    UnityEngine.Events.UnityAction fadeStartCallBack;
    UnityEngine.Events.UnityAction fadeEndCallBack;

    Vector3 partsSubPosition;

    /// <summary>
    /// 位置アニメスタート
    /// </summary>
    public void PosStartAnimation(UnityEngine.Events.UnityAction action)
    {
        posStartCallBack = action;

        // 位置設定
        this.transform.GetComponent<RectTransform>().localPosition = StartPosition;

        // The coroutine adds this delta, scaled by the curve, to the position it reads at its
        // start, which is the StartPosition just set.
        partsSubPosition = this.ShowPosition - this.StartPosition;

        StartCoroutine(PosCoroutine(0));
    }

    /// <summary>
    /// 位置アニメエンド
    /// </summary>
    public void PosEndAnimation(UnityEngine.Events.UnityAction action)
    {
        posEndCallBack = action;

        // 位置設定
        this.transform.GetComponent<RectTransform>().localPosition = ShowPosition;

        // Leaving follows the same pattern, moving from ShowPosition by EndPosition -
        // ShowPosition.
        partsSubPosition = this.EndPosition - this.ShowPosition;
        StartCoroutine(PosCoroutine(1));
    }

    /// <summary>
    /// フェードスタートアニメーション
    /// </summary>
    public void FadeStartAnimation(UnityEngine.Events.UnityAction action)
    {
        // Without a CanvasGroup there is nothing to fade, so the callback is called at once.
        if (FadeCanvasGroup == null)
        {
            if (action != null)
            {
                action();
            }
            return;
        }

        fadeStartCallBack = action;
        
        // レイヤーに入っているかも
        FadeCanvasGroup.gameObject.SetActive(true);
        FadeCanvasGroup.alpha = 0.0f;
        
        StartCoroutine(FadeStartCoroutine(0));
    }

    /// <summary>
    /// フェードエンドアニメーション
    /// </summary>
    public void FadeEndAnimation(UnityEngine.Events.UnityAction action)
    {
        if (FadeCanvasGroup == null)
        {
            if (action != null)
            {
                action();
            }
            return;
        }

        fadeEndCallBack = action;
        
        // レイヤーに入っているかも
        FadeCanvasGroup.gameObject.SetActive(true);
        FadeCanvasGroup.alpha = 1.0f;
        
        StartCoroutine(FadeEndCoroutine(0));
    }
    
    /// <summary>
    /// アニメーションコルーチ
    /// </summary>
    IEnumerator PosCoroutine(int state)
    {
        float startTime = Time.time;

        // The base is the local position, the same space the frames write.
        Vector3 initPosition = this.transform.GetComponent<RectTransform>().localPosition;

        // Each frame the offset is the delta times Curve at the elapsed fraction: with a linear
        // curve, half of Duration and a delta of (100, 0, 0) give +50 in X.
        while (Time.time - startTime < Duration) {

            this.transform.GetComponent<RectTransform>().localPosition = initPosition + partsSubPosition * Curve.Evaluate((Time.time - startTime) / Duration);

            yield return 0;
        }

        // Snapping to the full delta makes the end exact whatever the curve's last sample was;
        // with a Duration of 0 or less the loop is skipped and only this snap happens.
        this.transform.GetComponent<RectTransform>().localPosition = initPosition + partsSubPosition;

        // State 0 is the start slide and 1 the end slide; it only selects which callback runs.
        switch(state) {

        case 0:
            if (posStartCallBack != null)
            {
                posStartCallBack();
            }
            break;
        case 1:
            if (posEndCallBack != null)
            {
                posEndCallBack();
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// フェードスタートアニメーション
    /// </summary>
    protected IEnumerator FadeStartCoroutine(int state)
    {
        float startTime = Time.time;

        FadeCanvasGroup.alpha = 0.0f;
        FadeCanvasGroup.gameObject.SetActive(true);
        while (Time.time - startTime < Duration)
        {
            if (FadeCanvasGroup != null)
            {
                float value = this.Curve.Evaluate((Time.time - startTime) / Duration);
                // Curve values above 1 are capped, so an overshooting curve cannot push alpha past
                // fully opaque.
                if (value > 1.0f)
                {
                    value = 1.0f;
                }
                FadeCanvasGroup.alpha = value;
            }
            yield return 0;
        }
        
        FadeCanvasGroup.alpha = 1.0f;

        if (fadeStartCallBack != null)
        {
            fadeStartCallBack();
        }
    }

    /// <summary>
    /// フェードエンドアニメーション
    /// </summary>
    protected IEnumerator FadeEndCoroutine(int state)
    {
        float startTime = Time.time;
        
        FadeCanvasGroup.alpha = 1.0f;
        while (Time.time - startTime < Duration)
        {
            if (FadeCanvasGroup != null)
            {
                // Fading out uses 1 minus the curve, and values below 0 are capped at 0.
                float value = 1.0f - this.Curve.Evaluate((Time.time - startTime) / Duration);
                if (value < 0.0f)
                {
                    value = 0.0f;
                }
                FadeCanvasGroup.alpha = value;
            }
            yield return 0;
        }

        // The group ends fully transparent before the callback runs, and its object is left
        // active.
        FadeCanvasGroup.alpha = 0.0f;
        
        if (fadeEndCallBack != null)
        {
            fadeEndCallBack();
        }
    }
}
