// The engine stand-in (not Unity): the UI components. Nothing is drawn: graphics hold their values; Button/Toggle answer the clicks
// that EngineHost.Tap delivers; Toggle.isOn, Slider/Scrollbar.value and InputField.text fire their change events; ScrollRect moves its
// content for drags and normalized positions; layout components are plain holders (no layout is computed).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset() { }
		public RectOffset(int _left, int _right, int _top, int _bottom) { left = _left; right = _right; top = _top; bottom = _bottom; }

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_defaultMaterial;
		internal Color m_color = Color.white;
		internal Material m_material;
		public bool raycastTarget = true;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_defaultMaterial == null) s_defaultMaterial = new Material(Shader.Find("UI/Default"));
				return s_defaultMaterial;
			}
		}

		public virtual Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		public virtual Material material
		{
			get { return m_material != null ? m_material : defaultGraphicMaterial; }
			set { m_material = value; }
		}

		public virtual Material materialForRendering { get { return material; } }
		public virtual Texture mainTexture { get { return null; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }
		public int depth { get { return transform.GetSiblingIndex(); } }

		// no tweening here: the target colour is taken at once
		public virtual void CrossFadeColor(Color _targetColor, float _duration, bool _ignoreTimeScale, bool _useAlpha)
		{
			Color c = _targetColor;
			if (!_useAlpha) c.a = m_color.a;
			m_color = c;
		}

		public virtual void CrossFadeColor(Color _targetColor, float _duration, bool _ignoreTimeScale, bool _useAlpha, bool _useRGB)
		{
			CrossFadeColor(_targetColor, _duration, _ignoreTimeScale, _useAlpha);
		}

		public virtual void CrossFadeAlpha(float _alpha, float _duration, bool _ignoreTimeScale)
		{
			m_color.a = _alpha;
		}

		public virtual void SetAllDirty() { }
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetNativeSize() { }
		public virtual bool Raycast(Vector2 _sp, Camera _eventCamera) { return raycastTarget; }
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3,
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4,
		}

		public enum OriginHorizontal { Left = 0, Right = 1 }
		public enum OriginVertical { Bottom = 0, Top = 1 }
		public enum Origin90 { BottomLeft = 0, TopLeft = 1, TopRight = 2, BottomRight = 3 }
		public enum Origin180 { Bottom = 0, Left = 1, Top = 2, Right = 3 }
		public enum Origin360 { Bottom = 0, Right = 1, Top = 2, Left = 3 }

		[SerializeField] internal Sprite m_sprite;
		internal Sprite m_overrideSprite;
		internal float m_fillAmount = 1f;
		public Type type;
		public FillMethod fillMethod = FillMethod.Radial360;
		public bool fillClockwise = true;
		public int fillOrigin;
		public bool fillCenter = true;
		public bool preserveAspect;

		public Sprite sprite
		{
			get { return m_sprite; }
			set { m_sprite = value; }
		}

		public Sprite overrideSprite
		{
			get { return m_overrideSprite != null ? m_overrideSprite : m_sprite; }
			set { m_overrideSprite = value; }
		}

		public float fillAmount
		{
			get { return m_fillAmount; }
			set { m_fillAmount = Mathf.Clamp01(value); }
		}

		public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }
		public bool hasBorder { get { return false; } }
		public float preferredWidth { get { return overrideSprite != null ? overrideSprite.rect.width : 0f; } }
		public float preferredHeight { get { return overrideSprite != null ? overrideSprite.rect.height : 0f; } }

		public override void SetNativeSize()
		{
			if (overrideSprite == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = overrideSprite.rect.size;
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
		public override Texture mainTexture { get { return texture; } }

		public override void SetNativeSize()
		{
			if (texture == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
		}
	}

	public class Text : MaskableGraphic
	{
		internal string m_text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public float lineSpacing = 1f;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;
		public bool alignByGeometry;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		// rough metrics without a font: half the font size for a narrow character, the full size for a wide one
		private static float charWidth(char _c, int _size) { return _c < 0x2E80 ? _size * 0.5f : _size; }

		private string plain()
		{
			if (!supportRichText) return m_text;
			return System.Text.RegularExpressions.Regex.Replace(m_text, "<[^>]*>", "");
		}

		public float preferredWidth
		{
			get
			{
				float max = 0f;
				foreach (string line in plain().Split('\n'))
				{
					float w = 0f;
					foreach (char c in line) w += charWidth(c, fontSize);
					if (w > max) max = w;
				}
				return max;
			}
		}

		public float preferredHeight
		{
			get
			{
				string s = plain();
				int lines = 1;
				float width = rectTransform.rect.width;
				foreach (string line in s.Split('\n'))
				{
					if (horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f)
					{
						float w = 0f;
						foreach (char c in line) w += charWidth(c, fontSize);
						lines += Math.Max(0, (int)Math.Ceiling(w / width) - 1);
					}
				}
				lines += s.Split('\n').Length - 1;
				return lines * fontSize * lineSpacing * 1.15f;
			}
		}

		public override Texture mainTexture { get { return null; } }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.normalColor = new Color32(255, 255, 255, 255);
				c.highlightedColor = new Color32(245, 245, 245, 255);
				c.pressedColor = new Color32(200, 200, 200, 255);
				c.disabledColor = new Color32(200, 200, 200, 128);
				c.colorMultiplier = 1f;
				c.fadeDuration = 0.1f;
				return c;
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
		public Sprite disabledSprite;
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1,
			SpriteSwap = 2,
			Animation = 3,
		}

		internal bool m_interactable = true;
		internal ColorBlock m_colors = ColorBlock.defaultColorBlock;
		public Transition transition = Transition.ColorTint;
		public SpriteState spriteState;
		public Graphic targetGraphic;

		public bool interactable
		{
			get { return m_interactable; }
			set
			{
				if (m_interactable == value) return;
				m_interactable = value;
				applyTint();
			}
		}

		public ColorBlock colors
		{
			get { return m_colors; }
			set { m_colors = value; applyTint(); }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		private void applyTint()
		{
			if (transition != Transition.ColorTint || targetGraphic == null) return;
			Color c = (m_interactable ? m_colors.normalColor : m_colors.disabledColor) * m_colors.colorMultiplier;
			targetGraphic.CrossFadeColor(c, 0f, true, true);
		}

		public virtual bool IsInteractable()
		{
			if (!m_interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.gameObject.findComponent(typeof(CanvasGroup)) as CanvasGroup;
				if (g != null && !g.interactable) return false;
				if (g != null && g.ignoreParentGroups) break;
			}
			return true;
		}

		public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
		public virtual void OnPointerDown(PointerEventData _eventData) { }
		public virtual void OnPointerUp(PointerEventData _eventData) { }
		public virtual void OnPointerEnter(PointerEventData _eventData) { }
		public virtual void OnPointerExit(PointerEventData _eventData) { }
		public virtual void OnSelect(BaseEventData _eventData) { }
		public virtual void OnDeselect(BaseEventData _eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_onClick; }
			set { m_onClick = value; }
		}

		private void press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData _eventData)
		{
			if (_eventData.button != PointerEventData.InputButton.Left) return;
			press();
		}

		public virtual void OnSubmit(BaseEventData _eventData) { press(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		private List<Toggle> m_toggles = new List<Toggle>();

		internal void register(Toggle _t) { if (!m_toggles.Contains(_t)) m_toggles.Add(_t); }
		internal void unregister(Toggle _t) { m_toggles.Remove(_t); }

		public void RegisterToggle(Toggle _t) { register(_t); }
		public void UnregisterToggle(Toggle _t) { unregister(_t); }

		public void NotifyToggleOn(Toggle _toggle)
		{
			foreach (Toggle t in m_toggles.ToArray())
			{
				if (t != _toggle) t.isOn = false;
			}
		}

		public bool AnyTogglesOn() { return m_toggles.Exists((Toggle t) => t.isOn); }

		public IEnumerable<Toggle> ActiveToggles() { return m_toggles.FindAll((Toggle t) => t.isOn); }

		public void SetAllTogglesOff()
		{
			bool old = allowSwitchOff;
			allowSwitchOff = true;
			foreach (Toggle t in m_toggles.ToArray()) t.isOn = false;
			allowSwitchOff = old;
		}
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition
		{
			None = 0,
			Fade = 1,
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		internal bool m_isOn;
		private ToggleGroup m_group;
		public Graphic graphic;
		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_group; }
			set
			{
				if (m_group != null) m_group.unregister(this);
				m_group = value;
				if (m_group != null)
				{
					m_group.register(this);
					if (m_isOn) m_group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_isOn; }
			set { set(value, true); }
		}

		private void set(bool _value, bool _sendCallback)
		{
			if (m_isOn == _value) return;
			m_isOn = _value;
			if (m_group != null && isActiveAndEnabled)
			{
				if (m_isOn || (!m_group.AnyTogglesOn() && !m_group.allowSwitchOff))
				{
					m_isOn = true;
					m_group.NotifyToggleOn(this);
				}
			}
			if (graphic != null) graphic.CrossFadeAlpha(m_isOn ? 1f : 0f, 0f, true);
			if (_sendCallback) onValueChanged.Invoke(m_isOn);
		}

		private void internalToggle()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData _eventData)
		{
			if (_eventData.button != PointerEventData.InputButton.Left) return;
			internalToggle();
		}

		public virtual void OnSubmit(BaseEventData _eventData) { internalToggle(); }
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3,
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		internal float m_value;
		internal float m_minValue;
		internal float m_maxValue = 1f;
		internal bool m_wholeNumbers;
		public RectTransform fillRect;
		public RectTransform handleRect;
		public Direction direction;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return m_minValue; } set { m_minValue = value; set(m_value); } }
		public float maxValue { get { return m_maxValue; } set { m_maxValue = value; set(m_value); } }
		public bool wholeNumbers { get { return m_wholeNumbers; } set { m_wholeNumbers = value; set(m_value); } }

		public virtual float value
		{
			get { return m_wholeNumbers ? Mathf.Round(m_value) : m_value; }
			set { set(value); }
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_minValue, m_maxValue) ? 0f : Mathf.InverseLerp(m_minValue, m_maxValue, value); }
			set { this.value = Mathf.Lerp(m_minValue, m_maxValue, value); }
		}

		private void set(float _v)
		{
			float v = Mathf.Clamp(_v, Math.Min(m_minValue, m_maxValue), Math.Max(m_minValue, m_maxValue));
			if (m_wholeNumbers) v = Mathf.Round(v);
			if (m_value == v) return;
			m_value = v;
			onValueChanged.Invoke(v);
		}

		public virtual void OnDrag(PointerEventData _eventData) { }
		public virtual void OnInitializePotentialDrag(PointerEventData _eventData) { }
	}

	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3,
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		internal float m_value;
		internal float m_size = 0.2f;
		public int numberOfSteps;
		public Direction direction;
		public RectTransform handleRect;
		public ScrollEvent onValueChanged = new ScrollEvent();

		public float value
		{
			get
			{
				float v = m_value;
				if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
				return v;
			}
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_value == v) return;
				m_value = v;
				onValueChanged.Invoke(this.value);
			}
		}

		public float size
		{
			get { return m_size; }
			set { m_size = Mathf.Clamp01(value); }
		}

		public virtual void OnBeginDrag(PointerEventData _eventData) { }
		public virtual void OnDrag(PointerEventData _eventData) { }
		public virtual void OnInitializePotentialDrag(PointerEventData _eventData) { }
	}

	public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
	{
		public enum ContentType
		{
			Standard = 0,
			Autocorrected = 1,
			IntegerNumber = 2,
			DecimalNumber = 3,
			Alphanumeric = 4,
			Name = 5,
			EmailAddress = 6,
			Password = 7,
			Pin = 8,
			Custom = 9,
		}

		public enum InputType
		{
			Standard = 0,
			AutoCorrect = 1,
			Password = 2,
		}

		public enum CharacterValidation
		{
			None = 0,
			Integer = 1,
			Decimal = 2,
			Alphanumeric = 3,
			Name = 4,
			EmailAddress = 5,
		}

		public enum LineType
		{
			SingleLine = 0,
			MultiLineSubmit = 1,
			MultiLineNewline = 2,
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		internal string m_text = "";
		public ContentType contentType;
		public InputType inputType;
		public CharacterValidation characterValidation;
		public LineType lineType;
		public TouchScreenKeyboardType keyboardType;
		public int characterLimit;
		public bool readOnly;
		public bool hideMobileInput;
		public Text textComponent;
		public Graphic placeholder;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		private bool m_focused;

		[Obsolete]
		public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }

		public bool isFocused { get { return m_focused; } }
		public bool multiLine { get { return lineType != LineType.SingleLine; } }

		public string text
		{
			get { return m_text; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (m_text == v) return;
				m_text = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(m_text);
			}
		}

		public void ActivateInputField() { m_focused = true; }
		public void DeactivateInputField() { m_focused = false; }
		public void ForceLabelUpdate() { }

		public virtual void OnSubmit(BaseEventData _eventData) { }
		public virtual void OnPointerClick(PointerEventData _eventData) { ActivateInputField(); }
	}

	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
	{
		public enum MovementType
		{
			Unrestricted = 0,
			Elastic = 1,
			Clamped = 2,
		}

		public enum ScrollbarVisibility
		{
			Permanent = 0,
			AutoHide = 1,
			AutoHideAndExpandViewport = 2,
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = 0.1f;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public float scrollSensitivity = 1f;
		public Scrollbar horizontalScrollbar;
		public Scrollbar verticalScrollbar;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		private Vector2 m_velocity;
		private bool m_dragging;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public Vector2 velocity
		{
			get { return m_velocity; }
			set { m_velocity = value; }
		}

		public void StopMovement() { m_velocity = Vector2.zero; }

		private RectTransform viewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

		// content bounds in the view's own space
		private void bounds(out Rect _view, out Rect _content)
		{
			RectTransform v = viewRect;
			_view = v.rect;
			_content = new Rect(0f, 0f, 0f, 0f);
			if (m_Content == null) return;
			Rect c = m_Content.rect;
			Vector3 min = v.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.xMin, c.yMin, 0f)));
			Vector3 max = v.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.xMax, c.yMax, 0f)));
			_content = Rect.MinMaxRect(Math.Min(min.x, max.x), Math.Min(min.y, max.y), Math.Max(min.x, max.x), Math.Max(min.y, max.y));
		}

		private float getNormalized(int _axis)
		{
			Rect view, cont;
			bounds(out view, out cont);
			float viewMin = _axis == 0 ? view.xMin : view.yMin;
			float contMin = _axis == 0 ? cont.xMin : cont.yMin;
			float viewSize = _axis == 0 ? view.width : view.height;
			float contSize = _axis == 0 ? cont.width : cont.height;
			if (contSize <= viewSize) return viewMin > contMin ? 1f : 0f;
			return (viewMin - contMin) / (contSize - viewSize);
		}

		private void setNormalized(float _value, int _axis)
		{
			if (m_Content == null) return;
			Rect view, cont;
			bounds(out view, out cont);
			float viewMin = _axis == 0 ? view.xMin : view.yMin;
			float contMin = _axis == 0 ? cont.xMin : cont.yMin;
			float viewSize = _axis == 0 ? view.width : view.height;
			float contSize = _axis == 0 ? cont.width : cont.height;
			float newMin = viewMin - _value * (contSize - viewSize);
			float shift = newMin - contMin;
			if (Math.Abs(shift) < 0.001f) return;
			Vector3 p = m_Content.localPosition;
			p[_axis] += shift;
			m_Content.localPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { setNormalized(value.x, 0); setNormalized(value.y, 1); }
		}

		public float horizontalNormalizedPosition
		{
			get { return getNormalized(0); }
			set { setNormalized(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return getNormalized(1); }
			set { setNormalized(value, 1); }
		}

		public virtual void OnInitializePotentialDrag(PointerEventData _eventData) { m_velocity = Vector2.zero; }

		public virtual void OnBeginDrag(PointerEventData _eventData)
		{
			if (_eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			m_dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData _eventData)
		{
			if (_eventData.button != PointerEventData.InputButton.Left) return;
			m_dragging = false;
		}

		public virtual void OnDrag(PointerEventData _eventData)
		{
			if (!m_dragging || m_Content == null || !IsActive()) return;
			Vector2 d = _eventData.delta;
			if (!horizontal) d.x = 0f;
			if (!vertical) d.y = 0f;
			m_Content.localPosition += new Vector3(d.x, d.y, 0f);
			onValueChanged.Invoke(normalizedPosition);
		}

		public virtual void OnScroll(PointerEventData _data) { }
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public Graphic graphic { get { return GetComponent<Graphic>(); } }
		public virtual bool MaskEnabled() { return IsActive(); }
	}

	public class RectMask2D : UIBehaviour
	{
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public interface ILayoutElement
	{
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
	}

	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		public bool ignoreLayout;
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
		public float flexibleWidth { get; set; } = -1f;
		public float flexibleHeight { get; set; } = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true;
		public bool childForceExpandHeight = true;
		public bool childControlWidth = true;
		public bool childControlHeight = true;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

		public Corner startCorner;
		public Axis startAxis;
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing = Vector2.zero;
		public Constraint constraint;
		public int constraintCount = 2;
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained = 0,
			MinSize = 1,
			PreferredSize = 2,
		}

		public FitMode horizontalFit;
		public FitMode verticalFit;
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }
		public AspectMode aspectMode;
		public float aspectRatio = 1f;
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
		public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public ScreenMatchMode screenMatchMode;
		public float matchWidthOrHeight;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
	}

	public class GraphicRaycaster : UIBehaviour
	{
		public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

		public bool ignoreReversedGraphics = true;
		public BlockingObjects blockingObjects;
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
		public bool useGraphicAlpha = true;
	}

	public class Outline : Shadow { }

	public static class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform _rect) { }
		public static void ForceRebuildLayoutImmediate(RectTransform _layoutRoot) { }
	}
}

namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7,
	}
}
