/*
 * Instantiates a special attack row from a prefab loaded through ResourceManager and fills it from
 * master data: name, turn text from CardCache.GetSpTurn, level, an optional level-up badge and a
 * buff icon. The icon sprite loads asynchronously, with LoadSprite as the callback and the Icon
 * child passed as its data. CreateSubWindow instantiates a detail frame under the same resource
 * key, and OnDestroy unloads that key.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

public class SpecialAttackParam : MonoBehaviour
{


	public SpecialAttackParam()
	{
	}

	/// <summary>SpecialAttackParamの生成</summary>
	public static SpecialAttackParam Create(Transform parent = null, bool worldPositionStays = false)
	{
		//プレハブの読み込み
		var obj = ResourceManager.Instance.Load("SpecialAttackParam", typeof(GameObject), "SpecialAttackParam");

		//生成
		var action   = (Instantiate(obj) as GameObject).transform;
		action.gameObject.name = "SpecialAttackParam";

		var tran = action.transform;

		tran.SetParent(parent, worldPositionStays);

		return tran.gameObject.GetComponent<SpecialAttackParam>();
	}


	/// <summary>サブウィンドウの生成</summary>
	public static GameObject CreateSubWindow(Transform parent = null, bool worldPositionStays = false , string name = "SpecialAttackFrame")
	{
		//サブウィンドウを読み込み
		var obj = ResourceManager.Instance.Load("SpecialAttackDetailFrame", typeof(GameObject), "SpecialAttackParam");

		//生成
		var action   = (Instantiate(obj) as GameObject).transform;
		action.gameObject.name = name;

		var tran = action.transform;

		tran.SetParent(parent, worldPositionStays);

		return tran.gameObject;
	}



	/// <summary>
	/// An lvUp above zero shows the Plus label as text such as "+2"; zero or a negative value hides
	/// it. The attack number must match a master entry, because the lookup result is used without a
	/// null check.
	/// </summary>
	public void SetParam(int _special_attack_no , int _special_attack_level , int lvUp=0)
	{
		//上昇予定のレベルがあれば表示する
		if(lvUp > 0){
			transform.FindChild("Plus").gameObject.SetActive(true);
			transform.FindChild("Plus").GetComponent<Text>().text = "+" + lvUp;
		}else{
			transform.FindChild("Plus").gameObject.SetActive(false);
		}
		SpecialAttackDetail	_SpecialAttackDetail	=  SingletonBehaviour<Master>.Instance.FindEntity<SpecialAttackEntity>().Find(_special_attack_no);

		//-------------------------------------------
		transform.FindChild("ActionName").GetComponent<Text>().text = _SpecialAttackDetail.Name;
		
		transform.FindChild("Turn").GetComponent<Text>().text = "ターン"+ CardCache.GetSpTurn(_SpecialAttackDetail.LevelTurnMin,_SpecialAttackDetail.LevelTurnMax,_special_attack_level,_SpecialAttackDetail.SpecialAttackLevelMax);

		transform.FindChild("Level").GetComponent<Text>().text = "Lv"+ _special_attack_level;

        //攻撃バフ効果を取得し、アイコンを表示する
        var abDetail = SingletonBehaviour<Master>.Instance.FindEntity<AttackBuffEntity>().Find(_SpecialAttackDetail.AttackBuffGroupNo);
        // The sprite name is ui_icon_style_ followed by the buff's icon index as two digits (index
        // 7 gives ui_icon_style_07). The buff type number is cast to BuffId to look that index up.
        SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("common", "ui_icon_style_" + BuffDebuff.GetIconIndex((BuffDebuff.BuffId)abDetail.BuffTypeNo).ToString("00"), typeof(Sprite), "SpecialAttackParam",
            new LoadEndDelegate(LoadSprite), transform.FindChild("Icon").gameObject);

	}


	public void SetNewIcon(bool isShow)
	{
		transform.FindChild("New").gameObject.SetActive(isShow);
	}


	public void AddOffset(float xofs , float yofs)
	{
		Vector2 v = GetComponent<RectTransform>().anchoredPosition;
		GetComponent<RectTransform>().anchoredPosition = v + new Vector2(xofs , yofs);
	}


	/// <summary>ロード完了通知.</summary>
	/// <param name="p">パラメータの参照.</param>
	/// <remarks>
	/// ResourceManager.LoadAllAsyncから呼び出されます.
	/// ここでは指定されたオブジェクトに読み込んだスプライトを設定します.
	/// </remarks>
	public void LoadSprite(LoadParameter p)
	{
		//エラーが発生していなければ、読み込んだ画像を設定する
		if (!p.IsFailed)
		{
			var sp = p.ResultObject as Sprite;
			var o  = p.Data as GameObject;
			// A null sprite is still assigned and the icon is then hidden; when loading fails, the
			// icon is left unchanged.
			o.GetComponent<Image>().sprite = sp;

            if (sp == null)
                o.gameObject.SetActive(false);
		}
	}



	void OnDestroy()
	{
		//MonoBehaviourを継承したスクリプトが所属するオブジェクトが破棄されたときに呼ばれます。

		if (ResourceManager.Instance != null)
		{
			//リソースのアンロード
			ResourceManager.Instance.Unload("SpecialAttackParam");
		}
	}
	
}
