/*
 * Exercises a scene's helpers. On start it reads card and quest master records and logs their
 * fields, registers a touch rectangle whose callback logs touches, and calls Card.GetCardList with
 * a callback that logs the response text. Update pumps the touch handler each frame. Loaded assets
 * are instantiated under this object and kept in a list so Final can destroy them and shut down
 * the touch handler.
 */
using UnityEngine;
using System.Collections.Generic;

using PRIROVEL.Engine;
using GameRequest;

// Sample用クラスのサンプル
public class Sample : PFScene
{
	private TouchHandler touchHandler;
	/// <summary>
	/// Filled by LoadEndDelegate and emptied by Final, which destroys each entry.
	/// </summary>
	private List<GameObject> objlist = new List<GameObject>();
	public Sample()
	{
	}
	public void Init()
	{
		Debug.Log("Not Debug");
	}
	public void Final()
	{
		foreach( GameObject obj in objlist )
		{
			GameObject.DestroyObject(obj);
		}
		objlist.Clear();
		
		// touchHandler is only created in Start, so Final may run before it exists.
		if( touchHandler != null ) touchHandler.Final();
	}
	void Start()
	{
		Init();

		/////////////////
		// Masterテスト
		/////////////////
		/// マスターの取得
		CardEntity cardEntity = Master.Instance.FindEntity<CardEntity>();
		QuestEntity questEntity = Master.Instance.FindEntity<QuestEntity>();
		
	
		Debug.Log("CardEntity Count:" + cardEntity.GetRecodeCount());

		CardDetail card = cardEntity.Find(1);
		CardDetail card2 = cardEntity.Find(2);

		// 1件取得
		Debug.Log("CardName:" + card.Name);
		Debug.Log("CardLevelMax:" + card.CardLevelMax);
		Debug.Log("CardName:" + card2.Name);
		Debug.Log("CardLevelMax:" + card2.CardLevelMax);

		QuestDetail questDetail = questEntity.Find(1);

		// 1件取得
		Debug.Log("QuestName:" + questDetail.Name);
		Debug.Log("QuestInfo:" + questDetail.Info);

		//複数
		List<CardDetail> list = cardEntity.FindCollection("itemNo > 3 , forceNo == 2");
		foreach( CardDetail c in list )
		{
			Debug.Log("ListCardName:" + c.Name);
			Debug.Log("ListCardLevelMax:" + c.CardLevelMax);
		}


		///////////////////
		// TouchHandler機能テスト
		///////////////////
		Rect rectZero = new Rect(0f, 300f, 200f, 200f);
		touchHandler = new TouchHandler();
		touchHandler.Init();
		// The rectangle spans x 0 to 200 and y 300 to 500, and TouchFunc receives touches for it.
		touchHandler.AddRect(ref rectZero, TouchFunc);

		Card.GetCardList(homeDelegate, null, false);


	}

	//コールバック
	private  void homeDelegate( RequestParameter _parameter )
	{
		Debug.Log("homeDelegate Response!!" + _parameter.ResponseText);
	}


	private void TouchFunc( TouchInfo _info )
	{
		// Begin touches are skipped, so only the later touch types are logged.
		if( _info.TouchType != TouchType.Begin )
		{
			Debug.Log(_info.TouchType + "!");
		}

	}

	public void LoadEndDelegate(LoadParameter _parameter)
	{
		// 失敗したら
		if( _parameter.IsFailed )
		{
			// A failed load creates nothing and skips DumpSrcWork.
			return;
		}

		// 取得したAssetを生成
		GameObject obj = Object.Instantiate(_parameter.ResultObject) as GameObject;
		obj.name = "Sphere";
		obj.transform.parent = this.gameObject.transform;

		// 解放できるように残しておく方が良さそう
		objlist.Add(obj);

		ResourceManager.Instance.DumpSrcWork();
	}

	void Update()
	{
		// Frames before Start creates the handler are skipped.
		if( touchHandler != null )
		{
			touchHandler.Update();
		}
	}
}
