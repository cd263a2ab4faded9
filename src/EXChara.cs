/*
 * Shows one unlock condition of a quest from master data. SetParam clears every child display
 * through reset, then looks up the quest's unlock record and its cached quest. It picks condition
 * slot 1 to 5 by index and shows one of the Anyone marker, a card frame, an asynchronously loaded
 * character face or the Hatena marker, with a caption. loadSpriteDelegate completes the face once
 * its sprite arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class EXChara : MonoBehaviour
{
	public void SetParam(int questNo, int index)
	{
		// Clearing first lets a reused object show only this condition.
		reset();
		GameObject hatena = gameObject.transform.FindChild("Hatena").gameObject;
		hatena.SetActive(false);

		//クエストの解放条件取得
		string queststr = "questNo == " + questNo.ToString();
		// Builds a filter string: quest 12 gives "questNo == 12". Only the first matching record
		// is used. With no match the method returns with everything hidden, Hatena included.
		List<QuestExtremeUnlockDetail> list = SingletonBehaviour<Master>.Instance.FindEntity<QuestExtremeUnlockEntity>().FindCollection(queststr);
		if(list.Count <= 0)
		{
			return ;
		}
		QuestExtremeUnlockDetail detail = list[0];
		QuestClass q_class = QuestCache.Find(questNo);
		int conditiontype = detail.Condition1Type;
		int value = detail.Condition1Value;
		int item = detail.Condition1Item;
		// Slot 1 values are the default, so index 1 and any index outside 2..5 use condition 1.
		int flag = q_class.Condition1Flag;
		if(index == 2)
		{
			conditiontype = detail.Condition2Type;
			value = detail.Condition2Value;
			item = detail.Condition2Item;
			flag = q_class.Condition2Flag;
		}
		else if(index == 3)
		{
			conditiontype = detail.Condition3Type;
			value = detail.Condition3Value;
			item = detail.Condition3Item;
			flag = q_class.Condition3Flag;
		}
		else if(index == 4)
		{
			conditiontype = detail.Condition4Type;
			value = detail.Condition4Value;
			item = detail.Condition4Item;
			flag = q_class.Condition4Flag;
		}
		else if(index == 5)
		{
			conditiontype = detail.Condition5Type;
			value = detail.Condition5Value;
			item = detail.Condition5Item;
			flag = q_class.Condition5Flag;
		}

		// Type 1 uses a card, types 2 and above use a character, and zero or negative types mean
		// Anyone. In the first two cases a flag above 0 shows the requirement and otherwise Hatena
		// is shown.
		if(conditiontype == 1)
		{
			//武器条件
			if(flag > 0)
			{
				int card_no = item;
				// Item 0 names no specific card, so the Anyone marker is shown instead.
				if(card_no == 0)
				{
					GameObject liberate = gameObject.transform.FindChild("Anyone").gameObject;
					liberate.SetActive(true);
				}
				else
				{
					GameObject mensLimit = gameObject.transform.FindChild("MensLimit").gameObject;
					mensLimit.SetActive(true);
					// A new frame is made on every call. reset destroys frames left by earlier
					// calls.
					GameObject frame = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), "Quest")) as GameObject;
					frame.transform.SetParent(mensLimit.transform);
					CardDetail card = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(card_no);
					frame.GetComponent<CharaFrame>().SetParam(index, card.ImageBaseName + "_th", card.ForceNo, card.RareNo, "EXChara", 0, "CharaFrame", 0);
					frame.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				}
			}
			else
			{
				hatena.SetActive(true);
			}
			GameObject text = gameObject.transform.FindChild("NameText").gameObject;
			// A caption appears only for a positive value: 30 gives "LV30～".
			if(value > 0)
			{
				text.SetActive(true);
				text.GetComponent<UnityEngine.UI.Text>().text = "LV" + value.ToString() + "～";
			}
			else
			{
				text.SetActive(false);
			}
		}
		else if(conditiontype >= 2)
		{
			//キャラ条件
			if(flag > 0)
			{
				int chara_no = item;
				if(chara_no == 0)
				{
					GameObject liberate = gameObject.transform.FindChild("Anyone").gameObject;
					liberate.SetActive(true);
				}
				else
				{
					GameObject charaLimit = gameObject.transform.FindChild("CharaLimit").gameObject;
					charaLimit.SetActive(true);
					GameObject face = charaLimit.transform.FindChild("Face").gameObject;
					CharaDetail chara = SingletonBehaviour<Master>.Instance.FindEntity<CharaEntity>().Find(chara_no);
					// The face stays hidden until loadSpriteDelegate receives its sprite.
					face.SetActive(false);
					SingletonBehaviour<ResourceManager>.Instance.LoadAsync(chara.ImageBaseName + "_th", typeof(Sprite), "Quest", loadSpriteDelegate, face);
				}
			}
			else
			{
				hatena.SetActive(true);
			}
			GameObject text = gameObject.transform.FindChild("NameText").gameObject;
			text.SetActive(true);
			if(conditiontype == 2)
			{
				//スキルレベル条件
				text.GetComponent<UnityEngine.UI.Text>().text = "☆" + value.ToString() + "～";
			}
			else if(conditiontype == 3)
			{
				//キャラレベル条件
				text.GetComponent<UnityEngine.UI.Text>().text = "Lv" + value.ToString() + "～";
			}
			else if(conditiontype == 4)
			{
				//キャラ進化条件
				text.GetComponent<UnityEngine.UI.Text>().text = "進化" + value.ToString() + "回～";
			}
			else if(conditiontype == 5)
			{
				//キャラレベルMAX条件
				text.GetComponent<UnityEngine.UI.Text>().text = "LvMAX";
			}
			else
			{
				// Types above 5 get no caption.
				text.SetActive(false);
			}

			// A zero value hides the caption except for type 5, which shows no number. Example:
			// type 4 with value 2 keeps "進化2回～".
			if(conditiontype != 5 && value == 0)
			{
				text.SetActive(false);
			}
		}
		else
		{
			//誰でも可能
			GameObject liberate = gameObject.transform.FindChild("Anyone").gameObject;
			liberate.SetActive(true);
			GameObject text = gameObject.transform.FindChild("NameText").gameObject;
			text.SetActive(false);
		}
	}

	public void loadSpriteDelegate(LoadParameter p)
	{
		// A failed load leaves the face hidden.
		if(p.IsFailed == false)
		{
			Sprite sp = p.ResultObject as Sprite;
			GameObject chara = p.Data as GameObject;
			if(chara == null)
			{
				return ;
			}
			chara.GetComponent<UnityEngine.UI.Image>().sprite = sp;
			chara.SetActive(true);
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Places this object at its anchor point.
		gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

	void reset()
	{
		GameObject charaLimit = gameObject.transform.FindChild("CharaLimit").gameObject;
		charaLimit.SetActive(false);
		GameObject liberate = gameObject.transform.FindChild("Anyone").gameObject;
		liberate.SetActive(false);
		GameObject mensLimit = gameObject.transform.FindChild("MensLimit").gameObject;
		mensLimit.SetActive(false);
		GameObject text = gameObject.transform.FindChild("NameText").gameObject;
		text.SetActive(false);
		// Children are hidden at once because Destroy takes effect only at the end of the frame.
		// This removes frames left by earlier calls.
		foreach(Transform item in mensLimit.transform)
		{
			item.gameObject.SetActive(false);
			Destroy(item.gameObject);
		}
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
