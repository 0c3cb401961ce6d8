// Stands in for the Unity engine: Transform (hierarchy and local/world position, rotation, scale)
// and RectTransform (anchors, pivot, size).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		// ---- hierarchy ----

		public Transform parent
		{
			// Read-only in this stub. In Unity, parent can also be set, which works like SetParent
			// with worldPositionStays true.
			get { return m_Parent; }
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent)) return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (ReferenceEquals(t, this)) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
				m_LocalScale = new Vector3(TMath.Div(scale.x, ps.x), TMath.Div(scale.y, ps.y), TMath.Div(scale.z, ps.z));
			}
			Runtime.OnParentChanged(m_GameObject, wasActive);
		}

		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_Children)
					if (c.m_GameObject.m_Name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		/// <summary>
		/// In this stub, a root transform, one with no parent, stays where it is. In Unity,
		/// SetAsLastSibling also moves a root object to the end of its scene's root objects.
		/// </summary>
		public void SetAsLastSibling() { if (m_Parent != null) SetSiblingIndex(m_Parent.m_Children.Count - 1); }

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) { Runtime.MoveRoot(m_GameObject, index); return; }
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		// ---- local values ----

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = TMath.Normalize(value); } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		// ---- world values ----

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = TMath.Normalize(m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value); }
		}

		/// <summary>
		/// This stub has only a setter. In Unity, eulerAngles can also be read, giving the world
		/// rotation as angles in degrees.
		/// </summary>
		public Vector3 eulerAngles
		{
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_LocalScale;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
					s = new Vector3(s.x * t.m_LocalScale.x, s.y * t.m_LocalScale.y, s.z * t.m_LocalScale.z);
				return s;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			Vector3 r = m_LocalRotation * s;
			Vector3 inParent = new Vector3(r.x + m_LocalPosition.x, r.y + m_LocalPosition.y, r.z + m_LocalPosition.z);
			return m_Parent == null ? inParent : m_Parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 d = new Vector3(q.x - m_LocalPosition.x, q.y - m_LocalPosition.y, q.z - m_LocalPosition.z);
			Vector3 r = Quaternion.Inverse(m_LocalRotation) * d;
			return new Vector3(TMath.Div(r.x, m_LocalScale.x), TMath.Div(r.y, m_LocalScale.y), TMath.Div(r.z, m_LocalScale.z));
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			Vector3 pos = position;
			Vector3 d = q * new Vector3(pos.x - point.x, pos.y - point.y, pos.z - point.z);
			position = new Vector3(point.x + d.x, point.y + d.y, point.z + d.z);
			rotation = q * rotation;
		}
	}

	public sealed class RectTransform : Transform
	{
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

		internal RectTransform() { }

		// Parent rect in the parent's local space: x, y (lower-left corner) and size.
		void ParentRect(out float px, out float py, out float pw, out float ph)
		{
			RectTransform p = m_Parent as RectTransform;
			if (p == null) { px = py = pw = ph = 0f; return; }
			p.RectValues(out px, out py, out pw, out ph);
		}

		internal void RectValues(out float x, out float y, out float w, out float h)
		{
			float px, py, pw, ph;
			ParentRect(out px, out py, out pw, out ph);
			w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * pw;
			h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * ph;
			x = -m_Pivot.x * w;
			y = -m_Pivot.y * h;
		}

		void AnchorReference(out float ax, out float ay)
		{
			float px, py, pw, ph;
			ParentRect(out px, out py, out pw, out ph);
			ax = px + pw * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x);
			ay = py + ph * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
		}

		public Rect rect
		{
			get { float x, y, w, h; RectValues(out x, out y, out w, out h); return new Rect(x, y, w, h); }
		}

		public Vector2 anchoredPosition
		{
			get { float ax, ay; AnchorReference(out ax, out ay); return new Vector2(m_LocalPosition.x - ax, m_LocalPosition.y - ay); }
			set { float ax, ay; AnchorReference(out ax, out ay); m_LocalPosition = new Vector3(value.x + ax, value.y + ay, m_LocalPosition.z); }
		}

		public Vector2 offsetMax
		{
			get { Vector2 a = anchoredPosition; return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
			set
			{
				Vector2 cur = offsetMax;
				float dx = value.x - cur.x, dy = value.y - cur.y;
				Vector2 a = anchoredPosition;
				m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
				anchoredPosition = new Vector2(a.x + dx * m_Pivot.x, a.y + dy * m_Pivot.y);
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	// Quaternion and vector arithmetic used by Transform, on the x, y, z, w fields.
	internal static class TMath
	{
		internal static Quaternion Normalize(Quaternion q)
		{
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (n < 1e-12f) return Quaternion.identity;
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		internal static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}
}
