/*
 * Sets the Canvas scale factor to screen width divided by defaultWidth, so a 1536-pixel-wide
 * screen gives 2.
 */
using UnityEngine;

/*
 * Canvasに設定してキャンバスサイズを調整する
 */
public class CanvasUtil : MonoBehaviour
{
    //!	ベースの幅
    public int defaultWidth = 768;

    void Start()
    {
        Canvas can = GetComponent<Canvas>();

        float scaleFactor = (float)Screen.width / (float)defaultWidth;

        can.scaleFactor = scaleFactor;

    }
}
