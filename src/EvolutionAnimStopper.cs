using UnityEngine;

/// <summary>
/// マスク用のレイヤーにアタッチして、開始時にスプライトスタジオアニメを止める。
/// </summary>
public class EvolutionAnimStopper : MonoBehaviour {

	private SpriteStudio ssOjb;

	/// <summary>
	/// SpriteStudioオブジェクトの設定
	/// </summary>
	/// <param name="ssobj">Ssobj.</param>
	public void SetSpriteStudioObject(SpriteStudio ssobj){
		ssOjb = ssobj;
		// A null object is kept as is and nothing is stopped; otherwise playback is frozen on its
		// first frame.
		if (ssOjb != null) {
			ssOjb.SetSpeed (0);
			ssOjb.SetFrame (0);
		}
	}
}
