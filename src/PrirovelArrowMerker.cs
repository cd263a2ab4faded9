/*
 * Makes an arrow marker pulse: a child overlay fades in and out while the arrow slides up to 5
 * units from its base position, repeating every 1/1.7 s. m_flickTime is static, so all markers
 * move in step. mNeedUpdateTime lets only the first Update of a frame advance it, and LateUpdate
 * re-arms it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrirovelArrowMerker : MonoBehaviour {

    const float FLICK_SPEED = 1.7f;
    const float FLICK_SPAN = 1.0f;

    const float distanceX = 5.0f;
    const float stopTime = 0.05f;
    const float expandTime = 0.3f;
    const float shrinkTime = 65.0f/100.0f;
    static bool mNeedUpdateTime = true;
    Image mOverlayImage;
    static float m_flickTime;
    Vector3 mPosition;

    private void Awake() {
        mOverlayImage = transform.FindChild("ArrowOverlay").GetComponent<Image>();
        mPosition = transform.localPosition;
    }

	void Update () {
        if (mNeedUpdateTime) {
            m_flickTime += Time.deltaTime * FLICK_SPEED;
            if (m_flickTime >= FLICK_SPAN)
            {
                m_flickTime = 0.0f;
            }
            mNeedUpdateTime = false;
        }
        mOverlayImage.color = getBlinkColor();
        if(transform.localRotation.z!=0)
        {//	回転しているとき
            transform.localPosition = mPosition+new Vector3(0,getBlickSize()*Mathf.Sin(transform.localRotation.z),0);
        } else {
            // Multiplying by localScale.x makes a mirrored arrow slide the other way.
            transform.localPosition = mPosition+new Vector3(getBlickSize()*transform.localScale.x,0,0);
        }
	}
    void LateUpdate() {
        mNeedUpdateTime = true;
    }
    Color getBlinkColor() {
        return Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f),
                                    Color.white*0.8f,
                                    myPingPong(m_flickTime, 1.0f));
    }
    float getBlickSize() {
        return Mathf.Lerp(0.0f, distanceX, myPingPong(m_flickTime, FLICK_SPAN));
    }

	/// <summary>
	/// Piecewise curve over r = t/length: 0 until 0.05, rising linearly to 1 at 0.35, then falling
	/// to 0 at 1.0; r = 0.2 gives 0.5.
	/// </summary>
	float myPingPong(float t, float length)
	{
		float ret = 0;
        float r = t/length;

        if (r < stopTime) {
            ret = 0;
        } else if (r < stopTime+expandTime) {
            ret = (r-stopTime)/expandTime;
        } else {
            ret = 1.0f-(r-stopTime-expandTime)/shrinkTime;
        }

		return ret;
	}


    public void Move(Vector3 dif) {
        mPosition += dif;
    }

    public void SetBasePosition(Vector3 localPos) {
        mPosition = localPos;
    }
}
