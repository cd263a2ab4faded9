/*
 * Places and scales a UI image and checks whether a touch lands on its rectangle. Start zeroes the
 * image's anchored position and caches the starting x scale, which SetScale later overwrites and
 * GetScale returns. CheackTouch converts the touch from device pixels into canvas units centred on
 * the canvas middle. It then builds a box from the object's position, pivot and rect size, and
 * reports a hit only when the touch type also matches.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

public class MenuObject : MonoBehaviour
{
    private float m_scale;
    // Use this for initialization
    void Start ()
    {
        Image image = this.gameObject.GetComponent<Image>();
        image.rectTransform.anchoredPosition3D = Vector3.zero;
        // Only x is read, so a non-uniform starting scale is cached as its x component alone.
        this.m_scale = this.gameObject.transform.localScale.x;
    }

    public void SetPosition(Vector3 pos)
    {
        this.gameObject.transform.localPosition = pos;
    }
    public Vector3 GetPosition()
    {
        return this.gameObject.transform.localPosition;
    }

    public void SetScale(float scale)
    {
        this.m_scale = scale;
        // z stays 1 so only the 2D size changes.
        this.gameObject.transform.localScale = new Vector3(scale, scale, 1f);
    }
    public float GetScale()
    {
        return this.m_scale;
    }

    // Update is called once per frame
    void Update ()
    {
        
    }

    public bool CheackTouch(PRIROVEL.Engine.TouchInfo _info ,TouchEventType type)
    {
        if (gameObject == null)
        {
            return false;
        }

        Transform objTransform = gameObject.transform;
        float objPosX = objTransform.position.x;
        float objPosY = objTransform.position.y;

        //デバイスの解像度
        float DeviceWidth = Screen.width;
        float DeviceHeight = Screen.height;

        //キャンバスの解像度(独自の値に変える可能性あり)
        GameObject canvasObject = GameObject.Find("Canvas");
        if (canvasObject == null)
        {
            return false;
        }
        float canvasWidth = canvasObject.GetComponent<RectTransform>().rect.width;
        float canvasHesght = canvasObject.GetComponent<RectTransform>().rect.height;

        //タップ座標の変換 x , y
        float x = (_info.DevicePos.x * (canvasWidth / DeviceWidth)) - (canvasWidth / 2f);
        float y = (_info.DevicePos.y * (canvasHesght / DeviceHeight)) - (canvasHesght / 2f);


        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

        // Both offsets are negated, so the box starts left of the position
        // by the pivot's share of the width, and below it by the pivot's share of the height.
        Vector2 pivot = new Vector2(-rectTransform.pivot.x * rectTransform.rect.width, -rectTransform.pivot.y * rectTransform.rect.height);
        Vector2 size = new Vector2(rectTransform.rect.width, rectTransform.rect.height);

        Vector2 startPos = new Vector2(objPosX + pivot.x , objPosY + pivot.y );
        Vector2 endPos = new Vector2(startPos.x + size.x, startPos.y + size.y );

        // Bounds are inclusive, so a touch exactly on an edge counts as a hit.
        if (_info.TouchType == type && (x >= startPos.x && x <= endPos.x && y >= startPos.y && y <= endPos.y))
        {
            return true;
        }
        return false;
    }
}
