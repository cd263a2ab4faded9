/*
 * Shows text that drifts right and deletes itself after two seconds; Create builds it and Update
 * counts down.
 */
using UnityEngine;

public class Telop : MonoBehaviour
{
	UIFont font;
	float time;

	public static Telop Create(float x, float y, string str, float size, uint col = 0xffffffff)
	{
		var go = new GameObject("telop");
		var telop = go.AddComponent<Telop>();
		telop.font = UIFont.Create(str, size, col, 256, x, y, 0, 0);
		telop.font.transform.SetParent(go.transform, false);
		telop.time = 2f;
		return telop;
	}
	
	void Update()
	{
		time -= Time.deltaTime;
		if (time < 0) {
			transform.parent = null;
			Destroy(gameObject);
		} else {
		    // One unit per frame, so the drift speed follows the frame rate.
		    transform.Translate(1,0, 0);
		}
	}
}
