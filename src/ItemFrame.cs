using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using PRIROVEL.Engine;

/// <summary>
/// アイテム枠
/// An item icon in a frame of its rarity. With EnableLongPress, holding it raises onLongPress and
/// releasing it after that raises onLongPressUp (the callers show the item's details meanwhile).
/// </summary>
public class ItemFrame : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Image ItemImage;		// アイテム画像
	public Image FrameImage;	// レア度枠

	public UnityEvent onLongPress = new UnityEvent();
	public UnityEvent onLongPressUp = new UnityEvent();

	/// <summary>
	/// 長押し判定時間(秒)
	/// </summary>
	public float longPressTime = 0.5f;

	private bool isLongPressEnable = false;
	private bool isPressing = false;
	private bool isLongPressed = false;
	private float pressTime = 0.0f;

	/// <summary>
	/// Sprite name of the frame of an item's rarity.
	/// </summary>
	public static string GetFramePath(int _itemNo, int _rareNo)
	{
		return "ui_item_frame_" + _rareNo.ToString("00");
	}

	public void SetItem(int _itemNo, string _tag)
	{
		this.SetItemFrame(_itemNo, _tag, null);
	}

	public void SetItemFrame(int _itemNo, string _tag)
	{
		this.SetItemFrame(_itemNo, _tag, null);
	}

	/// <summary>
	/// Loads the item's image and frame (tagged _tag); _onLoaded, if any, is called when both have
	/// been set.
	/// </summary>
	public void SetItemFrame(int _itemNo, string _tag, UnityAction _onLoaded)
	{
		ItemDetail item = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(_itemNo);
		if (item == null) {
			Debug.LogWarning("ItemFrame: item not found. " + _itemNo);
			return;
		}

		int waitCount = 2;
		LoadEndDelegate loadEnd = (LoadParameter _parameter) => {
			Image target = _parameter.Data as Image;
			if (!_parameter.IsFailed && target != null) {
				target.sprite = _parameter.ResultObject as Sprite;
			}
			--waitCount;
			if (waitCount == 0 && _onLoaded != null) {
				_onLoaded();
			}
		};
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync(item.ImageName, typeof(Sprite), _tag, loadEnd, this.ItemImage);
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync(GetFramePath(item.ItemNo, item.RareNo), typeof(Sprite), _tag, loadEnd, this.FrameImage);
	}

	public void EnableLongPress(bool _isEnable)
	{
		this.isLongPressEnable = _isEnable;
		if (!_isEnable) {
			this.isPressing = false;
		}
	}

	public void OnPointerDown(PointerEventData _eventData)
	{
		if (!this.isLongPressEnable) {
			return;
		}
		this.isPressing = true;
		this.isLongPressed = false;
		this.pressTime = 0.0f;
	}

	public void OnPointerUp(PointerEventData _eventData)
	{
		bool wasLongPressed = this.isPressing && this.isLongPressed;
		this.isPressing = false;
		if (wasLongPressed) {
			this.onLongPressUp.Invoke();
		}
	}

	void Update()
	{
		if (!this.isPressing || this.isLongPressed) {
			return;
		}
		this.pressTime += Time.deltaTime;
		if (this.pressTime >= this.longPressTime) {
			this.isLongPressed = true;
			this.onLongPress.Invoke();
		}
	}
}
