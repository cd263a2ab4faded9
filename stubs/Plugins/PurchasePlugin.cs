// Stand-in for the native in-app purchase plugin (PurchasePlugin): no store is rebuilt and billing answers unpaid.
// It answers through the callback given to Init, one JSON message a frame as the native side would
// ({"function":..., "return":..., "result":...}, read by StoreManager.CallBack). The product list is the one
// the server sent (SetItemList), every item not owned. BuyItem answers "cancelled" (return 1): a purchase
// never succeeds unless a test's own call to SetPaid gives the item a receipt first; then BuyItem answers the
// purchase data ({"encode": {"productId", "developerPayload": the server's nonce, "purchaseToken": receipt}, "signature", "productId"}).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MiniJSON;
using PRIROVEL.Engine;

public class PurchasePlugin : SingletonBehaviour<PurchasePlugin>
{
	GameObject target;
	UnityAction<string> callback;
	object publicKey;
	bool debugMode;
	bool ready;

	// 店の商品一覧(サーバーのリストから)
	List<Dictionary<string, object>> products = new List<Dictionary<string, object>>();
	// テストが支払い済みにした商品のレシート
	Dictionary<string, string> paidReceipts = new Dictionary<string, string>();
	// 購入済みで未消費の商品
	Dictionary<string, string> owned = new Dictionary<string, string>();
	Queue<string> messages = new Queue<string>();

	public void Init(GameObject _target, UnityAction<string> _callback)
	{
		this.target = _target;
		this.callback = _callback;
	}

	public void IabInit(object _publicKey)
	{
		this.publicKey = _publicKey;
	}

	public void DebugMode(bool _debug)
	{
		this.debugMode = _debug;
	}

	public void SetReady()
	{
		this.ready = true;
	}

	/// <summary>
	/// The server's product list ({"items":[{"iab_product_id", "iab_price", "name"...}]}).
	/// </summary>
	public void SetItemList(string _json)
	{
		this.products.Clear();
		Dictionary<string, object> data = Json.Deserialize(_json) as Dictionary<string, object>;
		if (data == null || !(data.ContainsKey("items")) || !(data["items"] is IList))
		{
			return;
		}
		foreach (object o in (IList)data["items"])
		{
			IDictionary item = o as IDictionary;
			if (item == null || !item.Contains("iab_product_id"))
			{
				continue;
			}
			string productId = item["iab_product_id"] + "";
			Dictionary<string, object> product = new Dictionary<string, object>();
			product["product_id"] = productId;
			product["name"] = item.Contains("name") ? item["name"] + "" : productId;
			product["price"] = item.Contains("iab_price") ? item["iab_price"] + "" : string.Empty;
			this.products.Add(product);
		}
	}

	public void GetList()
	{
		List<object> list = new List<object>();
		foreach (Dictionary<string, object> product in this.products)
		{
			Dictionary<string, object> entry = new Dictionary<string, object>(product);
			entry["purchase"] = this.owned.ContainsKey((string)product["product_id"]) ? 1L : 0L;
			list.Add(entry);
		}
		this.send("GetList", 0, Json.Serialize(list));
	}

	public void BuyItem(string _itemCode, string _nonce)
	{
		string receipt;
		if (this.paidReceipts.TryGetValue(_itemCode, out receipt))
		{
			// 購入データ: 署名された内容(商品とサーバーのnonce)と署名、商品ID
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["productId"] = _itemCode;
			data["developerPayload"] = _nonce;
			data["purchaseToken"] = receipt;
			Dictionary<string, object> purchase = new Dictionary<string, object>();
			purchase["encode"] = Json.Serialize(data);
			purchase["signature"] = receipt;
			purchase["productId"] = _itemCode;
			this.paidReceipts.Remove(_itemCode);
			this.owned[_itemCode] = Json.Serialize(purchase);
			this.send("BuyItem", 0, this.owned[_itemCode]);
			return;
		}
		// 未払い: ユーザーキャンセル扱い
		this.send("BuyItem", 1, string.Empty);
	}

	/// <summary>
	/// Reads the stored purchase of an item again: 1701 with its receipt when it is owned.
	/// </summary>
	public void Purchase(string _itemCode)
	{
		string receipt;
		if (this.owned.TryGetValue(_itemCode, out receipt))
		{
			this.send("Purchase", 1701, receipt);
			return;
		}
		this.send("Purchase", 1, string.Empty);
	}

	public void Consume(string _itemCode)
	{
		if (this.owned.Remove(_itemCode))
		{
			this.send("Consume", 0, _itemCode);
			return;
		}
		// 無効なPurchaseData
		this.send("Consume", 1901, _itemCode);
	}

	/// <summary>
	/// Not part of the plugin: a test's own call that has the store charge the next BuyItem of
	/// the item and answer with this receipt.
	/// </summary>
	public void SetPaid(string _itemCode, string _receipt)
	{
		this.paidReceipts[_itemCode] = _receipt;
	}

	void send(string _function, long _return, string _result)
	{
		Dictionary<string, object> message = new Dictionary<string, object>();
		message["function"] = _function;
		message["return"] = _return;
		message["result"] = _result;
		this.messages.Enqueue(Json.Serialize(message));
	}

	void Update()
	{
		if (this.messages.Count > 0 && this.callback != null)
		{
			this.callback(this.messages.Dequeue());
		}
	}
}
