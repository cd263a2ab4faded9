// The engine stand-in (not Unity): Transform and RectTransform. Every GameObject here carries a RectTransform
// (a Transform with the UI rectangle), so GetComponent<RectTransform>() always answers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the parent and child tree of game objects with each object's local position, rotation
	/// and scale, and works out world values by walking up through the parents; RectTransform adds
	/// the UI anchors, size and pivot. Under a placeholder object, a lookup by index or by path
	/// builds the missing children instead of failing.
	/// </summary>
	public enum Space
	{
		World = 0,
		Self = 1,
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal virtual void copyLocal(Transform _src)
		{
			m_localPosition = _src.m_localPosition;
			m_localRotation = _src.m_localRotation;
			m_localScale = _src.m_localScale;
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public void SetParent(Transform _parent) { SetParent(_parent, true); }

		// Unity's parameter names: callers pass worldPositionStays by name
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent) return;
			for (Transform t = parent; t != null; t = t.m_parent)
			{
				if (t == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
			}
			setParentRaw(parent, worldPositionStays);
			EngineHost.RefreshActive(m_gameObject);
		}

		internal void setParentRaw(Transform _parent, bool _worldPositionStays)
		{
			Vector3 pos = Vector3.zero, scale = Vector3.one;
			Quaternion rot = Quaternion.identity;
			if (_worldPositionStays) { pos = position; rot = rotation; scale = lossyScale; }
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = (_parent != null && !_parent.m_destroyed) ? _parent : null;
			if (m_parent != null) m_parent.m_children.Add(this);
			if (_worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = m_parent != null ? m_parent.lossyScale : Vector3.one;
				m_localScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
			}
		}

		private static float div(float _a, float _b) { return _b == 0f ? 0f : _a / _b; }

		public Transform GetChild(int _index)
		{
			// Asking a placeholder for an index past its last child makes children named Child0,
			// Child1 and so on up to that index. Unity throws for any index out of range, and this
			// still does so for objects that are not placeholders.
			if (_index >= m_children.Count && m_gameObject.m_placeholder)
			{
				while (m_children.Count <= _index) Placeholders.CreateChild(m_gameObject, "Child" + m_children.Count);
			}
			if (_index < 0 || _index >= m_children.Count) throw new UnityException("Transform child out of bounds");
			return m_children[_index];
		}

		/// <summary>A child by name or by path "a/b/c"; under a placeholder a missing child is made on demand.</summary>
		public Transform Find(string _name)
		{
			if (_name == null) return null;
			Transform t = this;
			foreach (string part in _name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = t.findChildRaw(part);
				if (next == null)
				{
					// Unity gives null when any part of the path is missing. Under a live
					// placeholder, this builds the missing child and goes on down the path.
					if (!t.m_gameObject.m_placeholder || t.m_gameObject.m_destroyed) return null;
					next = Placeholders.CreateChild(t.m_gameObject, part).m_transform;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string _name) { return Find(_name); }

		internal Transform findChildRaw(string _name)
		{
			foreach (Transform c in m_children)
			{
				if (c.m_gameObject.name == _name && !c.m_gameObject.m_destroyed) return c;
			}
			return null;
		}

		public void DetachChildren()
		{
			foreach (Transform c in m_children.ToArray()) c.SetParent(null, true);
		}


		public void SetAsLastSibling()
		{
			// A root transform is left where it is here. In Unity it moves to the end of the
			// scene's root objects.
			if (m_parent == null) return;
			m_parent.m_children.Remove(this);
			m_parent.m_children.Add(this);
		}

		/// <summary>
		/// foreach walks a copy of the children taken when it starts, so reparenting children
		/// inside the loop does not disturb it. Unity's enumerator reads the live children by
		/// index.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		// ---- placement ----

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 TransformPoint(Vector3 _p)
		{
			Vector3 v = m_localRotation * Vector3.Scale(m_localScale, _p) + m_localPosition;
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 _p)
		{
			Vector3 local = m_parent == null ? _p : m_parent.InverseTransformPoint(_p);
			Vector3 v = Quaternion.Inverse(m_localRotation) * (local - m_localPosition);
			return new Vector3(div(v.x, m_localScale.x), div(v.y, m_localScale.y), div(v.z, m_localScale.z));
		}


		public void Translate(Vector3 _translation) { Translate(_translation, Space.Self); }

		public void Translate(Vector3 _translation, Space _relativeTo)
		{
			if (_relativeTo == Space.World) position += _translation;
			else position += rotation * _translation;
		}

		public void Translate(float _x, float _y, float _z) { Translate(new Vector3(_x, _y, _z), Space.Self); }

		public void Rotate(Vector3 _eulers) { Rotate(_eulers, Space.Self); }

		public void Rotate(Vector3 _eulers, Space _relativeTo)
		{
			Quaternion q = Quaternion.Euler(_eulers);
			if (_relativeTo == Space.Self) m_localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float _x, float _y, float _z) { Rotate(new Vector3(_x, _y, _z), Space.Self); }

		public void Rotate(Vector3 _axis, float _angle) { Rotate(_axis, _angle, Space.Self); }

		public void Rotate(Vector3 _axis, float _angle, Space _relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(_angle, _axis);
			if (_relativeTo == Space.Self) m_localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		public void LookAt(Vector3 _worldPosition) { rotation = Quaternion.LookRotation(_worldPosition - position); }
	}

	// The UI rectangle. anchoredPosition is kept as the x/y of localPosition (anchors taken at the parent's pivot),
	// so code that mixes the two reads back what it wrote.
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		internal override void copyLocal(Transform _src)
		{
			base.copyLocal(_src);
			RectTransform r = _src as RectTransform;
			if (r == null) return;
			m_anchorMin = r.m_anchorMin;
			m_anchorMax = r.m_anchorMax;
			m_sizeDelta = r.m_sizeDelta;
			m_pivot = r.m_pivot;
		}

		public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
		public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_localPosition.x, m_localPosition.y); }
			set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
			set
			{
				Vector2 d = value - offsetMin;
				m_sizeDelta -= d;
				anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
			set
			{
				Vector2 d = value - offsetMax;
				m_sizeDelta += d;
				anchoredPosition += Vector2.Scale(d, m_pivot);
			}
		}

		private Vector2 parentSize()
		{
			RectTransform p = m_parent as RectTransform;
			if (p != null) return p.rect.size;
			return new Vector2(Screen.width, Screen.height);
		}

		public Rect rect
		{
			get
			{
				Vector2 size = m_sizeDelta + Vector2.Scale(parentSize(), m_anchorMax - m_anchorMin);
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}
	}
}
