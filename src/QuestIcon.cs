/*
 * Hit-tests a touch against a UI element by rebuilding the element's screen-space rectangle from
 * its RectTransform and the scene's "Canvas". It returns true only when the touch has the
 * requested event type and falls inside that rectangle.
 */
using UnityEngine;
using PRIROVEL.Engine;

public class QuestIcon : MonoBehaviour {


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}



    /// <summary>
    /// タッチチェック
    /// </summary>
    /// <param name="_info">タッチ情報</param>
    /// <param name="type">タイプ</param>
    /// <returns></returns>
    public bool CheackTouch(TouchInfo _info, TouchEventType type)
    {
        if (this.gameObject == null)
        {
            return false;
        }

        //ボタンの位置を取得
        RectTransform rect = this.gameObject.GetComponent<RectTransform>();
        // The rectangle's origin is the anchorMax point converted to pixels. For example,
        // anchorMax (0.5, 0.5) on a 1080x1920 screen gives 540, 960.
        float left = Screen.width * rect.anchorMax.x;
        float top = Screen.height * rect.anchorMax.y;
        float width = rect.sizeDelta.x;
        float heigth = rect.sizeDelta.y;
        // These are the pivot-relative edge offsets. For example, pivot 0.5 with width 100 gives
        // -50 on the left and +50 on the right.
        float left2 = -rect.pivot.x * width;
        float top2 = -rect.pivot.y * heigth;
        float right2 = (1f - rect.pivot.x) * width;
        float bottom2 = (1f - rect.pivot.y) * heigth;
        Vector3 pos = this.gameObject.transform.position;

        //Canvasを取得
        GameObject canvasObj = GameObject.Find("Canvas");
        RectTransform canvasRect = canvasObj.GetComponent<RectTransform>();
        //Canvasのスケールを取得
        float ScaleX = Screen.width / canvasRect.rect.width;
        float ScaleY = Screen.height / canvasRect.rect.height;

        // The edge offsets are added to the transform position and then scaled, so the bounds are
        // inclusive pixel edges measured from the anchor point.
        float fLeft = left + (left2 + pos.x) * ScaleX;
        float fRight = left + (right2 + pos.x) * ScaleX;
        float fTop = top + (top2 + pos.y) * ScaleY;
        float fBottom = top + (bottom2 + pos.y) * ScaleY;

        //タッチの位置取得
        if (_info.TouchType == type)
        {
            float touchX = _info.DevicePos.x;
            float touchY = _info.DevicePos.y;
            if (touchX >= fLeft && touchX <= fRight && touchY >= fTop && touchY <= fBottom)
            {
                return true;
            }
        }
        return false;
    }
}
