/*
 * Makes the attached UI Image pulse by moving its color between white divided by 1.5 and white
 * times 1.5, one second each way.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvolutionFlicker : MonoBehaviour
{
    private const float FLICK_SPEED = 1.0f;

    private float m_flickTime = 0.0f;

    // Update is called once per frame
    void Update()
    {
        m_flickTime += Time.deltaTime * FLICK_SPEED;
        GetComponent<Image>().color = getBlinkColor();
    }

    /// <summary>
    /// 点滅の色を取得する
    /// </summary>
    private Color getBlinkColor()
    {
        return Color.Lerp(Color.white / 1.5f, Color.white * 1.5f, Mathf.PingPong(m_flickTime, 1));
    }
}
