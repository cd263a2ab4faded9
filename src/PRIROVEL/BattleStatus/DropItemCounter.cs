/*
 * Runs the battle drop-item effects and the on-screen counters they feed. Awake builds fixed pools
 * of sprite effects per item type; every type except Heal is wired to a DropCounter's AddCnt and
 * to the UI icon it flies to. The public Drop methods take a free pooled item, play its effect at
 * a position and set it to the Drop phase. Update then moves each active item through Drop, Vacuum
 * and Vanish; when an item finishes it fires its finish event, adds its count to its counter and
 * returns to the pool. Update also steps each counter's displayed number toward its total.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace PRIROVEL.BattleStatus
{
	/// <summary>
	/// バトルステータスのドロップアイテム/カウンター
	/// </summary>
	public class DropItemCounter : MonoBehaviour
	{
		public class UnityIntEvent : UnityEvent<int> {}

		/// <summary>
		/// One pooled drop: a sprite effect plus its phase, movement targets and the count it
		/// carries, reused for many drops instead of being created per drop.
		/// </summary>
		public class DropItem
		{
			public Phase Phase;
			public float Time;
			public float DropSpeed = 1.0f;
			public SpriteStudio DropEffect;
			public bool UseTransform = true;
			public Transform VacuumTargetTransform
			{
				get{ return vacuumTargetTransform;  }
				set{ vacuumTargetTransform = value; }
			}
			private Transform vacuumTargetTransform;
			public Vector3 DropTargetPosition;
			public float DropTimer;
			/// <summary>
			/// The getter reads the live transform when UseTransform is true, and the stored vector
			/// otherwise. The setter stores nothing while UseTransform is true, so UseTransform
			/// must be set false before assigning a position.
			/// </summary>
			public Vector3 VacuumTargetPosition
			{
				get
				{
					if(UseTransform)
					{
						return VacuumTargetTransform.position;
					}else
					{
						return vacuumTargetPosition;
					}
				}
				set
				{
					if(UseTransform){}else
					{
						vacuumTargetPosition = value;
					}
				}
			}
			private Vector3 vacuumTargetPosition;
			protected CountUpDelegate countUpDelegateFunction;
			public UnityIntEvent EventVacuumFinish;
			/// <summary>
			/// Must run before CallCountUpDelegate, because Reset replaces EventVacuumFinish and
			/// drops every listener added for this drop.
			/// </summary>
			virtual public void OnVacuumFinish()
			{
				EventVacuumFinish.Invoke(Cnt);
			}
			protected DropItemType type;
			public int Cnt;
			public DropItemType Type{ get{ return type; }}

			public DropItem()
			{
				Reset();
			}

			/// <summary>
			/// Replacing the event means a listener added in one drop never fires again for a later
			/// reuse. Cnt, DropTimer and both targets are left as they were.
			/// </summary>
			public void Reset()
			{
				this.Phase = Phase.Nothing;
				Time = 0.0f;
				EventVacuumFinish = new UnityIntEvent();
			}

			public void SetCountUpDelegate(CountUpDelegate func)
			{
				countUpDelegateFunction = func;
			}

			/// <summary>
			/// Adds the carried count to the counter's TotalCnt, hides the effect so
			/// getSpriteStudio can treat the item as free again, and returns the phase to Nothing.
			/// Heal items have no delegate, so only the hide and reset happen.
			/// </summary>
			public void CallCountUpDelegate(int cnt)
			{
				if(countUpDelegateFunction != null){ countUpDelegateFunction(cnt); }
				DropEffect.gameObject.SetActive(false);
				Reset();
			}
		}

		/// <summary>
		/// Filled in Awake in this order: Zeni items, then Chara, Gem, Other, Heal and Star, so
		/// index 0 is always a Zeni item.
		/// </summary>
		private List<DropItem> dropItemList;
		/// <summary>
		/// Fraction of the remaining distance covered per frame in Vacuum. With 0.2, a gap of 100
		/// becomes 80, then 64, and so on.
		/// </summary>
		public float MoveRate = 0.2f;
		/// <summary>
		/// An item counts as arrived once both its x and y gaps to the target are below this value.
		/// z is not checked.
		/// </summary>
		public float VanishThreshold = 10.0f;
		public float VacuumWaitTime = 1.53f;
		/// <summary>
		/// Animation frame at which an item leaves Drop and starts flying to its target.
		/// </summary>
		public int VacuumWaitFrame = 44;
		/// <summary>
		/// Pool size per type. Zeni gets ten times this, so with 6 the list holds 60 Zeni plus 6 of
		/// each of the other five types, 90 in all.
		/// </summary>
		public int MaxDropItemEffectCnt = 6;
		public string DSS_SortingLayerName = "SSAX";
		public class DropItemZeni : DropItem
		{
			/// <summary>
			/// Creates its own hidden effect under the pool parent. It stays inactive until
			/// playSpriteStudio shows it.
			/// </summary>
			public DropItemZeni(Transform parent_transform)
			{
				type = DropItemType.Zeni;
				DropEffect = SpriteStudio.Create("battle_drop.dss", "battle_drop_coin", true, "SS");
				DropEffect.gameObject.name = "zeni";
				DropEffect.SetAutoHide(true);
				DropEffect.gameObject.SetActive(false);
				DropEffect.transform.parent = parent_transform;
				DropEffect.gameObject.layer = 8;
			}

			/// <summary>
			/// Fires the base finish event first, then plays the coin pickup sound.
			/// </summary>
			public override void OnVacuumFinish()
			{
				base.OnVacuumFinish();
				SoundManager.Play("SE_BA_UI_COIN_UP");
			}
		}

		public class DropItemChara : DropItem
		{
			public int RareNo;
			public SpriteStudio NormalChara;
			public SpriteStudio SilverChara;
			public SpriteStudio GoldChara;
			/// <summary>
			/// Builds three effects, one per rarity look, and DropChara swaps DropEffect among them
			/// for each drop. Silver and gold have auto-hide turned off, unlike the normal one.
			/// </summary>
			public DropItemChara(Transform parent_transform)
			{
				type = DropItemType.Chara;
				NormalChara = SpriteStudio.Create("battle_drop.dss", "battle_drop_chara", true, "SS");
				NormalChara.gameObject.name = "chara";
				NormalChara.SetAutoHide(true);
				NormalChara.gameObject.SetActive(false);
				NormalChara.transform.parent = parent_transform;
				NormalChara.gameObject.layer = 8;
				SilverChara = SpriteStudio.Create("battle_drop.dss", "battle_drop_chara_silver", true, "SS");
				SilverChara.gameObject.name = "chara_s";
				SilverChara.SetAutoHide(false);
				SilverChara.gameObject.SetActive(false);
				SilverChara.transform.parent = parent_transform;
				SilverChara.gameObject.layer = 8;
				GoldChara = SpriteStudio.Create("battle_drop.dss", "battle_drop_chara_gold", true, "SS");
				GoldChara.gameObject.name = "chara_g";
				GoldChara.SetAutoHide(false);
				GoldChara.gameObject.SetActive(false);
				GoldChara.transform.parent = parent_transform;
				GoldChara.gameObject.layer = 8;
				DropEffect = NormalChara;
			}

			public override void OnVacuumFinish()
			{
				base.OnVacuumFinish();
				SoundManager.Play("SE_BA_UI_MEMO_UP");
			}
		}

		public class DropItemGem : DropItem
		{
			public DropItemGem(Transform parent_transform)
			{
				type = DropItemType.Gem;
				DropEffect = SpriteStudio.Create("battle_drop.dss", "battle_drop_otokogidama", true, "SS");
				DropEffect.gameObject.name = "gem";
				DropEffect.SetAutoHide(true);
				DropEffect.gameObject.SetActive(false);
				DropEffect.transform.parent = parent_transform;
				DropEffect.gameObject.layer = 8;
			}
		}

		public class DropItemOther : DropItem
		{
			public DropItemOther(Transform parent_transform)
			{
				type = DropItemType.Item;
				DropEffect = SpriteStudio.Create("battle_drop.dss", "battle_drop_item", true, "SS");
				DropEffect.SetAutoHide(true);
				DropEffect.gameObject.SetActive(false);
				DropEffect.transform.parent = parent_transform;
				DropEffect.gameObject.layer = 8;
			}
		}

		public class DropItemHeal : DropItem
		{
			public DropItemHeal(Transform parent_transform)
			{
				type = DropItemType.Heal;
				DropEffect = SpriteStudio.Create("battle_drop.dss", "battle_drop_cure", true, "SS");
				DropEffect.SetAutoHide(true);
				DropEffect.gameObject.SetActive(false);
				DropEffect.transform.parent = parent_transform;
				DropEffect.gameObject.layer = 8;
				// Heal is the only item type that also sets a sorting layer on its effect.
				DropEffect.renderer.sortingLayerName = "SSAX";
			}
		}

		public class DropItemStar : DropItem
		{
			public DropItemStar(Transform parent_transform)
			{
				type = DropItemType.Star;
				DropEffect = SpriteStudio.Create("battle_drop.dss", "battle_drop_medal", true, "SS");
				DropEffect.gameObject.name = "star";
				DropEffect.SetAutoHide(true);
				DropEffect.gameObject.SetActive(false);
				DropEffect.transform.parent = parent_transform;
				DropEffect.gameObject.layer = 8;
			}

			/// <summary>
			/// Adds no sound, unlike Zeni and Chara.
			/// </summary>
			public override void OnVacuumFinish()
			{
				base.OnVacuumFinish();
			}
		}

		// カウンター用のクラス
		public class DropCounter
		{
			public int TotalCnt;		// 変化予定の値
			public int CurrentCnt;		// 最後に変化した値
			public int CurrentDisplayCnt;		// 表示されている値
			public int Place;			// 有効桁数
			public Text CntText;		// Text
			public DropItemCounter.DropItemType Type;
			public Transform VacuumTargetTransform;

			/// <summary>
			/// Type defaults to 0, which is DropItemType.None.
			/// </summary>
			public DropCounter(int total_cnt, int current_cnt, int current_display_cnt, int place, Text cnt_text = null, DropItemType type = 0)
			{
				TotalCnt	= total_cnt;
				CurrentCnt	= current_cnt;
				CurrentDisplayCnt = current_display_cnt;
				CntText		= cnt_text;
				Place		= place;
				Type		= type;
			}

			/// <summary>
			/// Raises only the target. Update then moves CurrentDisplayCnt up by max((TotalCnt -
			/// CurrentDisplayCnt) / 5, 1) each frame. From 0 to 100 the display shows 20, then 36,
			/// then 48, and the last steps are 1 at a time.
			/// </summary>
			public void AddCnt(int cnt)
			{
				TotalCnt += cnt;
			}

			public void ResetCnt()
			{
				SetCnt(0);
			}

			/// <summary>
			/// Sets all three values equal, so the count-up in Update sees no gap and the text
			/// jumps straight to the value.
			/// </summary>
			public void SetCnt(int cnt)
			{
				TotalCnt = cnt;
				CurrentCnt = cnt;
				CurrentDisplayCnt = cnt;

				if(CntText != null)
				{
					CntText.text = CurrentDisplayCnt.ToString();
				}
			}
		}

		private SpriteStudio flashEffectSs;
		private Transform dropItemSsParent;
		private List<DropCounter> dropCounterList;
		/// <summary>
		/// Holds the same five counters as dropCounterList, keyed by type so Awake can look up each
		/// item's counter. There is no Heal entry.
		/// </summary>
		private Dictionary<DropItemType , DropCounter> dropItemCounterDic;

		public enum DropItemType
		{
			None = 0,
			Zeni,
			Chara,
			Gem,
			Item,
			Heal,
			Star,
			DropItemTypeMax,
		}

		public delegate void CountUpDelegate(int cnt);

		/// <summary>
		/// Items go from Nothing to Drop through the drop helpers. Update then moves them to Vacuum
		/// and Vanish, and CallCountUpDelegate brings them back to Nothing.
		/// </summary>
		public enum Phase
		{
			Nothing = 0,
			Drop,
			Bound,
			Vacuum,
			Vanish,
		}

		/// <summary>
		/// Expects the parent to hold the UI children named below; FindChild paths are relative to
		/// that parent. The pool root is a new top-level object, not a child of this one.
		/// </summary>
		void Awake()
		{
			Transform parent = transform.parent;

			// DropItemSS表示用Transform
			string pool_name = "DropItemPool";
			if(dropItemSsParent == null)
			{
				dropItemSsParent = new GameObject(pool_name).transform;
			}
			
			dropItemList			= new List<DropItem>();
			dropCounterList			= new List<DropCounter>();
			dropItemCounterDic		= new Dictionary<DropItemType, DropCounter>();
			
			// それぞれのカウントを開始するドロップアイテムに設定
			DropCounter counter;

			// Each counter writes to its Text and gives its Image transform as the point where its
			// items are drawn in.
			counter = new DropCounter(0, 0, 0, 6, parent.FindChild("DropItemCounter/Zeny/ZenyText").GetComponent<Text>(), DropItemType.Zeni);
			counter.VacuumTargetTransform = parent.FindChild("DropItemCounter/Zeny/ZenyImage");
			dropItemCounterDic.Add(DropItemType.Zeni,	counter);		dropCounterList.Add(counter);

			counter = new DropCounter(0, 0, 0, 3, parent.FindChild("RoundAndSoul/Soul/SoulText").GetComponent<Text>(), DropItemType.Gem);
			counter.VacuumTargetTransform = parent.FindChild("RoundAndSoul/Soul/SoulImage");
			dropItemCounterDic.Add(DropItemType.Gem,	counter);		dropCounterList.Add(counter);

			counter = new DropCounter(0, 0, 0, 3, parent.FindChild("DropItemCounter/Chara/CharaText").GetComponent<Text>(), DropItemType.Chara);
			counter.VacuumTargetTransform = parent.FindChild("DropItemCounter/Chara/CharaImage");
			dropItemCounterDic.Add(DropItemType.Chara,	counter);		dropCounterList.Add(counter);

			counter = new DropCounter(0, 0, 0, 3, parent.FindChild("DropItemCounter/Item/ItemText").GetComponent<Text>(), DropItemType.Item);
			counter.VacuumTargetTransform = parent.FindChild("DropItemCounter/Item/ItemImage");
			dropItemCounterDic.Add(DropItemType.Item,	counter);		dropCounterList.Add(counter);

			counter = new DropCounter(0, 0, 0, 3, parent.FindChild("PvpInfo/Star/StarText").GetComponent<Text>(), DropItemType.Star);
			counter.VacuumTargetTransform = parent.FindChild("PvpInfo/Star/StarImage");
			dropItemCounterDic.Add(DropItemType.Star,	counter);		dropCounterList.Add(counter);

			DropItem item = new DropItem();

			// Zeni gets ten times the pool size because DropZeni can release several coins per
			// call.
			for (int i = 0; i < MaxDropItemEffectCnt * 10; i++) {
				item = new DropItemZeni(dropItemSsParent);
				item.SetCountUpDelegate(dropItemCounterDic[item.Type].AddCnt);
				item.VacuumTargetTransform = dropItemCounterDic[item.Type].VacuumTargetTransform;
				dropItemList.Add(item);
			}			

			for (int i = 0; i < MaxDropItemEffectCnt; i++) {
				item = new DropItemChara(dropItemSsParent);
				item.SetCountUpDelegate(dropItemCounterDic[item.Type].AddCnt);
				item.VacuumTargetTransform = dropItemCounterDic[item.Type].VacuumTargetTransform;
				dropItemList.Add(item);
			}

			for (int i = 0; i < MaxDropItemEffectCnt; i++) {
				item = new DropItemGem(dropItemSsParent);
				item.SetCountUpDelegate(dropItemCounterDic[item.Type].AddCnt);
				item.VacuumTargetTransform = dropItemCounterDic[item.Type].VacuumTargetTransform;
				dropItemList.Add(item);
			}

			for (int i = 0; i < MaxDropItemEffectCnt; i++) {
				item = new DropItemOther(dropItemSsParent);
				item.SetCountUpDelegate(dropItemCounterDic[item.Type].AddCnt);
				item.VacuumTargetTransform = dropItemCounterDic[item.Type].VacuumTargetTransform;
				dropItemList.Add(item);
			}

			// Heal items get no count-up delegate. Their target here is this object, but both
			// DropHeal overloads set their own target per drop.
			for (int i = 0; i < MaxDropItemEffectCnt; i++) {
				item = new DropItemHeal(dropItemSsParent);
				item.VacuumTargetTransform = transform;
				dropItemList.Add(item);
			}

			for (int i = 0; i < MaxDropItemEffectCnt; i++) {
				item = new DropItemStar(dropItemSsParent);
				item.SetCountUpDelegate(dropItemCounterDic[item.Type].AddCnt);
				item.VacuumTargetTransform = dropItemCounterDic[item.Type].VacuumTargetTransform;
				dropItemList.Add(item);
			}

			// One flash effect is shared by all items and replayed at each arrival point. Layer 5
			// is Unity's built-in UI layer.
			flashEffectSs = SpriteStudio.Create("battle_drop.dss", "battle_drop_geteff", true, "SS");
			flashEffectSs.SetAutoHide(true);
			flashEffectSs.gameObject.SetActive(false);
			flashEffectSs.transform.parent = dropItemSsParent;
			flashEffectSs.gameObject.layer = 5;
			flashEffectSs.renderer.sortingLayerName = "SSAX";
		
			// Sets every counter and its text to 0.
			Reset();
		}

		public void Reset()
		{
			if (dropCounterList.Count == 0) { return; }

			foreach(var counter in dropCounterList)
			{
				counter.ResetCnt();
			}
		}

		/// <summary>
		/// Changes only the counter whose Type matches. For Heal, or any type without a counter, it
		/// does nothing.
		/// </summary>
		public void SetCnt(DropItemType type, int cnt)
		{
			foreach(var counter in dropCounterList)
			{
				if(counter.Type != type){ continue; }
				counter.SetCnt(cnt);
			}
		}

		/// <summary>
		/// The pool root is not parented under this object, so it has to be destroyed here along
		/// with all the effects under it.
		/// </summary>
		void OnDestroy()
		{
			if(dropItemSsParent != null)
			{
				GameObject.Destroy(dropItemSsParent.gameObject);
			}
		}

		public void DropZeni(Vector3 pos, int cnt, int zeniCnt = 1)
		{
			// 複数個ゼニーを出すかどうか
			if(zeniCnt == 1) 
			{
				// 出す個数が一個の場合、普通に落とす
				DropItem dropItem = drop(pos, DropItemType.Zeni, cnt);
				// Random.Range with ints returns -10 to 9, so the x offset is one of -100, -90, …
				// 90.
				dropItem.DropTargetPosition = pos + Vector3.right * 10f * UnityEngine.Random.Range(-10, 10);
				dropItem.DropTimer = 0.0f;
				SoundManager.Play("SE_BA_UI_COIN_DERU");
			}
			else
			{
				// Splits cnt so the shares add up to it, with any remainder in the later shares.
				// cnt 10 over 3 coins gives 10/3=3 (7 left), 7/2=3 (4 left), 4/1=4. When zeniCnt
				// is 0 the loops run zero times and nothing drops.
				int[] cnts = new int[zeniCnt];
				for(int i = 0; i < zeniCnt; i++)
				{
					cnts[i] = cnt / (zeniCnt - i);
					cnt -= cnts[i];
				}

				for(int i = 0; i < zeniCnt; i++)
				{
					DropItem dropItem = drop(pos, DropItemType.Zeni, cnts[i]);
					// The value is in degrees and converted by Deg2Rad. Over 180–360 the sine is
					// at most 0, so each coin lands 50 units away on the x–z plane with a z offset
					// between -50 and 0.
					float radian = UnityEngine.Random.Range(180f, 360f);
					dropItem.DropTargetPosition = pos + (Vector3.right * Mathf.Cos(radian * Mathf.Deg2Rad) + Vector3.forward * Mathf.Sin(radian * Mathf.Deg2Rad)) * 50f;
					dropItem.DropTimer = 0.0f;
					SoundManager.Play("SE_BA_UI_COIN_DERU");
				}
			}
		}

		/// <summary>
		/// getDropItem first settles any in-flight drop of the pooled item. The rarity then picks
		/// the look: 3 or 4 gives silver, 5 gives gold, and any other value gives normal.
		/// </summary>
		public void DropChara(Vector3 pos, int cnt, int rareNo = 0)
		{
			DropItemChara item = getDropItem(DropItemType.Chara) as DropItemChara;
			item.DropTargetPosition = pos;

			switch(rareNo)
			{
				case 0:
				default:
				item.DropEffect = item.NormalChara;
				break;
				case 3:
				case 4:
				item.DropEffect = item.SilverChara;
				break;
				case 5:
				item.DropEffect = item.GoldChara;
				break;
			}

			dropDo(item, cnt, pos);
			SoundManager.Play("SE_BA_UI_MEMO_DERU");
		}

		public void DropGem(Vector3 pos, int cnt)
		{
			DropItem dropItem = drop(pos, DropItemType.Gem, cnt);
			dropItem.DropTargetPosition = pos;
		}

		public void DropOther(Vector3 pos, int cnt)
		{
			DropItem dropItem = drop(pos, DropItemType.Item, cnt);
			dropItem.DropTargetPosition = pos;
		}

		/// <summary>
		/// Uses finish_action if given. Otherwise the finish event adds the carried amount to the
		/// battle HP.
		/// </summary>
		public void DropHeal(Vector3 start_pos, Transform target_transform, int cnt, UnityAction<int> finish_action = null)
		{
			DropItem drop_item = getSpriteStudio(dropItemList, DropItemType.Heal);
			if(finish_action != null)
			{
				drop(drop_item, cnt, start_pos, target_transform, finish_action);
			}else
			{
				drop(drop_item, cnt, start_pos, target_transform, healListener(drop_item));
			}
		}

		public void DropHeal(Vector3 start_pos, Vector3 target_pos, int cnt, UnityAction<int> finish_action = null)
		{
			DropItem drop_item = getSpriteStudio(dropItemList, DropItemType.Heal);
			drop(drop_item, cnt, start_pos, target_pos, finish_action ?? healListener(drop_item));
		}

		/// <summary>
		/// The lambda reads drop_item.Cnt when the event fires, not when it is built. It does
		/// nothing if no object named BattleStatusUICanvas(Clone) exists.
		/// </summary>
		private UnityAction<int> healListener(DropItem drop_item)
		{
			return (int a) => {
				GameObject canvas = GameObject.Find("BattleStatusUICanvas(Clone)");
				if(canvas != null){ canvas.GetComponent<BattleStatusController>().AddCurrentHp(drop_item.Cnt); }
			};
		}

		public void DropStar(Vector3 pos, int cnt)
		{
			DropItem dropItem = drop(pos, DropItemType.Star, cnt);
			dropItem.DropTargetPosition = pos;
		}

		/// <summary>
		/// Sets localScale x to -1 or 1 to mirror the effect at random. Speed, DropTimer and
		/// DropTargetPosition are not touched, so they keep what the item last had.
		/// </summary>
		private void drop(DropItem drop_item, int cnt, Vector3 start_pos, Transform target, UnityAction<int> vacuum_finish_action = null)
		{
			drop_item.DropEffect.transform.localScale = new Vector3(UnityEngine.Random.Range(0, 2) * 2 - 1, 1.0f);
			playSpriteStudio(drop_item.DropEffect, start_pos, UnityEngine.Random.Range(0.8f, 1.0f), Quaternion.identity);
			// UseTransform goes first so the Vacuum step reads the transform target.
			drop_item.UseTransform = true;
			drop_item.VacuumTargetTransform = target;
			drop_item.Phase = Phase.Drop;
			drop_item.Time = 0.0f;
			drop_item.Cnt = cnt;
			// Reset clears this listener after the drop finishes, so listeners don't pile up
			// across reuses.
			drop_item.EventVacuumFinish.AddListener(vacuum_finish_action);
			// Logs only persistent listener count, which does not include listeners added at
			// runtime with AddListener.
			Debug.Log(drop_item.EventVacuumFinish.GetPersistentEventCount());
		}

		private void drop(DropItem drop_item, int cnt, Vector3 start_pos, Vector3 target_pos, UnityAction<int> vacuum_finish_action = null)
		{
			drop_item.DropEffect.transform.localScale = new Vector3(UnityEngine.Random.Range(0, 2) * 2 - 1, 1.0f);
			playSpriteStudio(drop_item.DropEffect, start_pos, UnityEngine.Random.Range(0.8f, 1.0f), Quaternion.identity);
			// Must come before the next line; while UseTransform is true the VacuumTargetPosition
			// setter discards its value.
			drop_item.UseTransform = false;
			drop_item.VacuumTargetPosition = target_pos;
			drop_item.Phase = Phase.Drop;
			drop_item.Time = 0.0f;
			drop_item.Cnt = cnt;
			drop_item.EventVacuumFinish.AddListener(vacuum_finish_action);
			Debug.Log(drop_item.EventVacuumFinish.GetPersistentEventCount());
		}

		/// <summary>
		/// Reuses an item of this type. If the item is still in Drop or Vacuum, it is finished
		/// first so its count is credited before Cnt is overwritten.
		/// </summary>
		private DropItem drop(Vector3 pos, DropItemType type, int cnt, float scale = 1.0f)
		{
			DropItem drop_item = getSpriteStudio(dropItemList, type);			// 現在表示中のタイプを取得
			if (drop_item.Phase == Phase.Drop || drop_item.Phase == Phase.Vacuum)
			{
				drop_item.OnVacuumFinish();
				drop_item.CallCountUpDelegate(drop_item.Cnt);
			}

			// スケールは普段は、0.8から1.0の間
			scale = (scale == 1.0f)? UnityEngine.Random.Range(0.8f, 1.0f): scale;
			// The same random speed drives both the animation speed and the drop lerp rate in
			// Update.
			float speed = UnityEngine.Random.Range(0.5f, 1.5f);
			drop_item.DropSpeed = speed;
			drop_item.DropEffect.SetSpeed(speed);
			// The rotation is either none or a half turn, chosen at random, to mirror the effect.
			playSpriteStudio(drop_item.DropEffect, pos, scale, Quaternion.FromToRotation(Vector3.left, Vector3.left * (UnityEngine.Random.Range(0, 2) * 2 - 1)));

			drop_item.Phase = Phase.Drop;
			drop_item.Time = 0.0f;
			drop_item.Cnt = cnt;

			return drop_item;
		}

		/// <summary>
		/// Same lookup and early settle as drop, without playing anything, so DropChara can pick
		/// the look before dropDo plays it.
		/// </summary>
		private DropItem getDropItem(DropItemType type)
		{
			DropItem drop_item = getSpriteStudio(dropItemList, type);			// 現在表示中のタイプを取得
			if (drop_item.Phase == Phase.Drop || drop_item.Phase == Phase.Vacuum)
			{
				drop_item.OnVacuumFinish();
				drop_item.CallCountUpDelegate(drop_item.Cnt);
			}

			return drop_item;
		}
		
		/// <summary>
		/// The play-and-arm part of drop, for an item already fetched.
		/// </summary>
		private DropItem dropDo(DropItem drop_item, int cnt, Vector3 pos, float scale = 1.0f)
		{
			// スケールは普段は、0.8から1.0の間
			scale = (scale == 1.0f)? UnityEngine.Random.Range(0.8f, 1.0f): scale;
			float speed = UnityEngine.Random.Range(0.5f, 1.5f);
			drop_item.DropSpeed = speed;
			drop_item.DropEffect.SetSpeed(speed);
			playSpriteStudio(drop_item.DropEffect, pos, scale, Quaternion.FromToRotation(Vector3.left, Vector3.left * (UnityEngine.Random.Range(0, 2) * 2 - 1)));
			
			drop_item.Phase = Phase.Drop;
			drop_item.Time = 0.0f;
			drop_item.Cnt = cnt;
			
			return drop_item;
		}

		/// <summary>
		/// ドロップアイテム全体の再生
		/// </summary>
		void Update()
		{
			// ドロップアイテムの移動
			for(int i = 0; i < MaxDropItemEffectCnt * 6 + MaxDropItemEffectCnt * 9; i++)
			{
				// The loop bound (15 × pool size) must match the item count Awake adds to
				// dropItemList; changing the pool loops without changing this either skips items
				// or indexes past the list.
				DropItem item = dropItemList[i];
				if(item.Phase == Phase.Nothing)
				{
					continue;
				}

				item.Time += Time.deltaTime;
				
				switch(item.Phase)
				{
					case Phase.Drop:
					Vector3 start_pos, end_pos;
					end_pos = item.DropTargetPosition;
					// Each frame lerps from the current position by t = DropTimer × DropSpeed /
					// 1.5, so the motion compounds and eases toward the target. Lerp clamps t at
					// 1.
					start_pos = item.DropEffect.transform.localPosition;
					//目的地が決まってるとき
					end_pos = Vector3.Lerp(start_pos, end_pos, item.DropTimer * item.DropSpeed / 1.5f);
					item.DropTimer += Time.deltaTime;

					item.DropEffect.transform.localPosition = end_pos;
					// Leaving Drop depends on the animation reaching VacuumWaitFrame, not on
					// DropTimer or distance.
					if(item.DropEffect.GetFrame() >= VacuumWaitFrame)
					{
						item.Phase = Phase.Vacuum;
						item.DropEffect.SetTime(VacuumWaitFrame);
					}
					break;
					
					case Phase.Vacuum:
					// Undoes the random drop speed so the rest of the animation plays at normal
					// rate.
					item.DropEffect.SetSpeed(1.0f);
					if(item.UseTransform)
					{
						end_pos = item.VacuumTargetTransform.position;

					}else
					{
						end_pos = item.VacuumTargetPosition;
					}
					start_pos = item.DropEffect.transform.localPosition;
					
					// Moves MoveRate of the remaining gap each frame. From 100 units with 0.2 and
					// a threshold of 10, the gap is 10.7 after 10 frames and 8.6 after 11, so
					// arrival takes 11 frames.
					Vector3 move = start_pos * (1.0f - MoveRate) + end_pos * MoveRate;
					item.DropEffect.transform.localPosition = move;

					// ターゲットへの最短距離
					if(Mathf.Abs(item.DropEffect.transform.localPosition.x - end_pos.x) < VanishThreshold)
					{
						if(Mathf.Abs(item.DropEffect.transform.localPosition.y - end_pos.y) < VanishThreshold)
						{
							item.DropEffect.transform.localPosition = end_pos;
							item.Phase = Phase.Vanish;
							// Snaps the item onto the target and plays the shared flash there.
							playSpriteStudio(flashEffectSs, end_pos, 1.0f, Quaternion.identity);
						}
					}
					break;
					
					case Phase.Vanish:
					// Runs one frame after arrival: fires the finish listeners, credits the count
					// and returns the item to the pool.
					item.OnVacuumFinish();
					item.CallCountUpDelegate(item.Cnt);
					break;
				}
			}

			// カウントのカウントアップ
			foreach(var counter in dropCounterList)
			{
				// カウントプラス終了時は何もしない
				if (counter.TotalCnt > counter.CurrentDisplayCnt)
				{
					// カウントプラス実行
					counter.CurrentDisplayCnt += Mathf.Max((counter.TotalCnt - counter.CurrentDisplayCnt) / 5, 1);
					// 文字列代入
					counter.CntText.text = counter.CurrentDisplayCnt.ToString();
				}
			}
		}

		/// <summary>
		/// Restarts the effect from frame 0 at a world position with the given scale and rotation,
		/// and makes it visible, which also marks it busy for getSpriteStudio.
		/// </summary>
		private void playSpriteStudio(SpriteStudio ss, Vector3 pos, float scale, Quaternion rot)
		{
			ss.SetScale(scale);
			ss.transform.position = pos;
			ss.transform.rotation = rot;
			ss.SetFrame(0);
			ss.gameObject.SetActive(true);
		}

		/// <summary>
		/// Returns the first item of the given type whose effect is inactive. If none is free, it
		/// falls back to list[default_index], or to the first item of the type when that one is of
		/// another type, so a busy pool hands back an item that may still be in flight.
		/// </summary>
		private DropItem getSpriteStudio(List<DropItem> list, DropItemType type, int default_index = 0)
		{
			DropItem drop_item = list[default_index];
			
			foreach(DropItem s in list)
			{
				if(s.DropEffect.gameObject.activeSelf == false && s.Type == type)
				{
					drop_item = s;
					break;
				}
			}
			
			// The default index 0 is a Zeni item, so the fallback only replaces it for other
			// types.
			if(drop_item.Type != type){ drop_item = list.Find(d => d.Type == type); }
			return drop_item;
		}
	}
}
