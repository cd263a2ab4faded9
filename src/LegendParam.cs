/*
 * Instantiates the LegendParam prefab through ResourceManager, sets its text, and resizes the
 * panel to fit; destroying the object unloads the resources held under the LegendParam key.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

public class LegendParam : MonoBehaviour
{


	public LegendParam()
	{
	}

	/// <summary>LegendParamの生成</summary>
	public static LegendParam Create(Transform parent = null, bool worldPositionStays = false)
	{
		//プレハブの読み込み
		var obj = ResourceManager.Instance.Load("LegendParam", typeof(GameObject), "LegendParam");

		//生成
		var action   = (Instantiate(obj) as GameObject).transform;
		action.gameObject.name = "LegendParam";

		var tran = action.transform;

		tran.SetParent(parent, worldPositionStays);

		return tran.gameObject.GetComponent<LegendParam>();
	}



	public void SetParam(string info)
	{
		transform.FindChild("Text").GetComponent<Text>().text = info;

		// Width stays 485 and height is the text's preferred height plus 100 (e.g. 240 becomes
		// 340), so the text must be set first.
		GetComponent<RectTransform>().sizeDelta = new Vector2(485, transform.FindChild("Text").GetComponent<Text>().preferredHeight+100);

	}

	void OnDestroy()
	{
		//MonoBehaviourを継承したスクリプトが所属するオブジェクトが破棄されたときに呼ばれます。

		if (ResourceManager.Instance != null)
		{
			//リソースのアンロード
			ResourceManager.Instance.Unload("LegendParam");
		}
	}
	
}
