// The engine stand-in (not Unity): the UI components. Nothing is drawn: graphics hold their values; Button and Toggle answer the
// clicks that EngineHost.Tap delivers; Toggle.isOn, Slider/Scrollbar.value and InputField.text fire their change events; ScrollRect
// moves its content for drags and normalized positions; LayoutElement and Mask are plain holders (no layout is computed).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_defaultMaterial;
		internal Color m_color = Color.white;
		internal Material m_material;

		public virtual Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		public virtual Material material
		{
			get
			{
				if (m_material != null) return m_material;
				if (s_defaultMaterial == null) s_defaultMaterial = new Material(Shader.Find("UI/Default"));
				return s_defaultMaterial;
			}
			set { m_material = value; }
		}

		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		// no tweening here: the target colour is taken at once
		public virtual void CrossFadeColor(Color _targetColor, float _duration, bool _ignoreTimeScale, bool _useAlpha)
		{
			Color c = _targetColor;
			if (!_useAlpha) c.a = m_color.a;
			m_color = c;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] internal Sprite m_sprite;
		internal float m_fillAmount = 1f;

		public Sprite sprite
		{
			get { return m_sprite; }
			set { m_sprite = value; }
		}

		public float fillAmount
		{
			get { return m_fillAmount; }
			set { m_fillAmount = Mathf.Clamp01(value); }
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Text : MaskableGraphic
	{
		internal string m_text = "";
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
		public FontStyle fontStyle;
		public HorizontalWrapMode horizontalOverflow;
		public bool supportRichText = true;

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		// rough metrics without a font: half the font size for a narrow character, the full size for a wide one
		private float lineWidth(string _line)
		{
			float w = 0f;
			foreach (char c in _line) w += c < 0x2E80 ? fontSize * 0.5f : fontSize;
			return w;
		}

		private string[] lines() { return (supportRichText ? System.Text.RegularExpressions.Regex.Replace(m_text, "<[^>]*>", "") : m_text).Split('\n'); }

		public float preferredWidth
		{
			get
			{
				float max = 0f;
				foreach (string line in lines()) max = Math.Max(max, lineWidth(line));
				return max;
			}
		}

		// lines wrap at the width of the rectangle unless they overflow
		public float preferredHeight
		{
			get
			{
				float width = rectTransform.rect.width;
				int count = 0;
				bool wrap = horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f;
				foreach (string line in lines()) count += wrap ? Math.Max(1, (int)Math.Ceiling(lineWidth(line) / width)) : 1;
				return count * fontSize * 1.15f;
			}
		}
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

	public class Selectable : UIBehaviour
	{
		internal bool m_interactable = true;
		internal ColorBlock m_colors = ColorBlock.defaultColorBlock;

		public bool interactable
		{
			get { return m_interactable; }
			set { m_interactable = value; }
		}

		public ColorBlock colors
		{
			get { return m_colors; }
			set { m_colors = value; }
		}

		// a CanvasGroup above that is not interactable blocks it too
		internal bool isInteractable()
		{
			if (!m_interactable || !IsActive()) return false;
			// Every ancestor's CanvasGroup is checked, all the way to the root. Unity stops the
			// walk at a group whose ignoreParentGroups is set.
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.gameObject.findComponent(typeof(CanvasGroup)) as CanvasGroup;
				if (g != null && !g.interactable) return false;
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_onClick; }
			set { m_onClick = value; }
		}

		public virtual void OnPointerClick(PointerEventData _eventData)
		{
			if (_eventData.button != PointerEventData.InputButton.Left || !isInteractable()) return;
			m_onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		internal bool m_isOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn == value) return;
				m_isOn = value;
				onValueChanged.Invoke(m_isOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData _eventData)
		{
			if (_eventData.button != PointerEventData.InputButton.Left || !isInteractable()) return;
			isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		internal float m_value;
		public float minValue = 0f;
		public float maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();

		public float value
		{
			get { return m_value; }
			set
			{
				float v = Mathf.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
				if (m_value == v) return;
				m_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		internal float m_value;
		internal float m_size = 0.2f;
		public ScrollEvent onValueChanged = new ScrollEvent();

		public float value
		{
			get { return m_value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_value == v) return;
				m_value = v;
				onValueChanged.Invoke(v);
			}
		}

		public float size
		{
			get { return m_size; }
			set { m_size = Mathf.Clamp01(value); }
		}
	}

	public class InputField : Selectable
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

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		internal string m_text = "";
		public ContentType contentType;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		// no on-screen keyboard here: typing (EngineHost.Type) sets the text at once
		public bool isFocused { get { return false; } }

		public string text
		{
			get { return m_text; }
			set
			{
				// contentType is not applied here, so any characters are kept. Unity's setter
				// drops characters the content type does not allow.
				string v = value ?? "";
				if (m_text == v) return;
				m_text = v;
				onValueChanged.Invoke(m_text);
			}
		}
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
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

		// the content's and the view's rectangles in the view's own space, along one axis
		private void span(int _axis, out float _viewMin, out float _viewSize, out float _contentMin, out float _contentSize)
		{
			RectTransform view = viewport != null ? viewport : (RectTransform)transform;
			Rect v = view.rect;
			_viewMin = _axis == 0 ? v.xMin : v.yMin;
			_viewSize = _axis == 0 ? v.width : v.height;
			_contentMin = 0f;
			_contentSize = 0f;
			if (m_Content == null) return;
			Rect c = m_Content.rect;
			Vector3 a = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.xMin, c.yMin, 0f)));
			Vector3 b = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.xMax, c.yMax, 0f)));
			_contentMin = Math.Min(a[_axis], b[_axis]);
			_contentSize = Math.Abs(b[_axis] - a[_axis]);
		}

		private float getNormalized(int _axis)
		{
			float viewMin, viewSize, contentMin, contentSize;
			span(_axis, out viewMin, out viewSize, out contentMin, out contentSize);
			if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		private void setNormalized(float _value, int _axis)
		{
			if (m_Content == null) return;
			float viewMin, viewSize, contentMin, contentSize;
			span(_axis, out viewMin, out viewSize, out contentMin, out contentSize);
			float shift = viewMin - _value * (contentSize - viewSize) - contentMin;
			if (Math.Abs(shift) < 0.001f) return;
			Vector3 p = m_Content.localPosition;
			p[_axis] += shift;
			m_Content.localPosition = p;
			onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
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
			// The raw delta is added with no clamp or elastic pull at the content's edges. No
			// inertia follows release, and velocity stays as last set. Unity's ScrollRect does all
			// of these.
			m_Content.localPosition += new Vector3(horizontal ? d.x : 0f, vertical ? d.y : 0f, 0f);
			onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
		}
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}

	public class LayoutElement : UIBehaviour
	{
		public float minHeight = -1f;
		public float preferredHeight = -1f;
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// This does nothing here. Unity queues the rectangle's layout to be recomputed before the
		/// next canvas update.
		/// </summary>
		public static void MarkLayoutForRebuild(RectTransform _rect) { }
	}
}
