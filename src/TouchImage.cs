/*
 * Tests whether a touch falls inside a UI element's on-screen rectangle, and offers a search up
 * the hierarchy for a component. CheackTouch converts the element's edges from canvas units to
 * screen pixels, then compares them with the touch's device position. It needs a root-level object
 * named "Canvas".
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// タップできるUIの画像の座標自動補正を実装する
/// </summary>
public class TouchImage : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }


    /// <summary>
    /// Returns the first T on go or its nearest ancestor, or null when none has one or go is null.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        var comp = go.GetComponent<T>();
        while (comp == null && go.transform.parent != null)
        {
            go = go.transform.parent.gameObject;
            comp = go.GetComponent<T>();
        }

        return comp;
    }


    public bool CheackTouch(TouchInfo _info,TouchEventType type)
    {
        if (gameObject == null)
        {
            return false;
        }
        RectTransform r = gameObject.GetComponent<RectTransform>();
        float back_x = Screen.width  * 0.5f ;
        float back_y = Screen.height * 0.5f ;
        float w = r.sizeDelta.x;
        float h = r.sizeDelta.y;

        // pl and pt use -pivot, so a centred pivot gives -w/2 and -h/2.
        float pl = -r.pivot.x * w;
        float pt = -r.pivot.y * h;
        float pr = (1 - r.pivot.x) * w;
        float pb = (1 - r.pivot.y) * h;
        Vector3 corners = gameObject.transform.position;


        GameObject cobj = GameObject.Find("Canvas");
        RectTransform rect = cobj.GetComponent<RectTransform>();

        // Pixels per canvas unit: a 1080 pixel wide screen with a 540 unit wide canvas gives 2.
        float sw = Screen.width / rect.rect.width ;
        float sh = Screen.height / rect.rect.height ;
        // Offsets from the screen centre: a 100 unit wide element with a centred pivot at x 0
        // spans 440 to 640 pixels on that screen.
        float ql = back_x + ((pl + corners.x) * sw);
        float qr = back_x + ((pr + corners.x) * sw);
        float qt = back_y + ((pt + corners.y) * sh);
        float qb = back_y + ((pb + corners.y) * sh);

        // Only a touch of the requested type is tested; the bounds are inclusive.
        if (_info.TouchType == type){

            float tx =_info.DevicePos.x;
            float ty = _info.DevicePos.y;

            if (tx >= ql && tx <= qr && ty >= qt && ty <= qb)
            {
                return true;
            }

        }
        return false;

    }


}
