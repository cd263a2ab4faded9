using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 長押しボタン
/// onPress when the pointer goes down, onLongPress once when it stays down for longPressTime,
/// onButtonUp when it is released.
/// </summary>
public class ButtonLongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public UnityEvent onPress = new UnityEvent();
	public UnityEvent onLongPress = new UnityEvent();
	public UnityEvent onButtonUp = new UnityEvent();

	/// <summary>
	/// 長押し判定時間(秒)
	/// </summary>
	public float longPressTime = 0.5f;

	private bool isPressing = false;
	private bool isLongPressed = false;
	private float pressTime = 0.0f;

	public void OnPointerDown(PointerEventData _eventData)
	{
		if (!this.enabled) {
			return;
		}
		this.isPressing = true;
		this.isLongPressed = false;
		this.pressTime = 0.0f;
		this.onPress.Invoke();
	}

	public void OnPointerUp(PointerEventData _eventData)
	{
		if (!this.isPressing) {
			return;
		}
		this.isPressing = false;
		this.onButtonUp.Invoke();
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

	void OnDisable()
	{
		this.isPressing = false;
	}
}
