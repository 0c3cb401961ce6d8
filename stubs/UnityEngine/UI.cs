// Stands in for the Unity engine: the UI components (graphics, images, text, buttons, toggles,
// scroll views, input fields) and RectTransformUtility. Nothing is drawn; each component keeps
// what is set on it. Text measures itself with a fixed width per character.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		public VertexHelper() { }

		// No vertices are kept, so there is nothing to clear.
		public void Clear() { }
	}

	public class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;
		[SerializeField] private bool m_RaycastTarget = true;

		public Graphic() { }

		public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
		public virtual Material material { set { m_Material = value; SetMaterialDirty(); } }
		public virtual bool raycastTarget { set { m_RaycastTarget = value; } }

		// A UI object's transform is its RectTransform.
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		// Nothing is drawn, so no mesh is rebuilt.
		public virtual void SetVerticesDirty() { }

		public virtual void SetMaterialDirty() { }

		public virtual void SetNativeSize() { }

		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;
		[SerializeField] private bool m_PreserveAspect;

		public Image() { }

		public Sprite sprite { set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public bool preserveAspect { set { m_PreserveAspect = value; } }
	}

	public class RawImage : Graphic
	{
		[SerializeField] private Texture m_Texture;

		public RawImage() { }

		public Texture texture { set { m_Texture = value; } }
	}

	public class Text : Graphic
	{
		[SerializeField] protected string m_Text = "";
		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;

		public Text() { }

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
					m_Text = "";
				else
					m_Text = value;
				SetVerticesDirty();
			}
		}

		public Font font { set { m_Font = value; } }
		public int fontSize { set { m_FontSize = value; } }
		public FontStyle fontStyle { set { m_FontStyle = value; } }

		// Width of the longest line at half the font size per character.
		public virtual float preferredWidth
		{
			get
			{
				if (string.IsNullOrEmpty(m_Text)) return 0f;
				int longest = 0;
				foreach (string line in m_Text.Split('\n'))
					longest = Math.Max(longest, line.Length);
				return longest * m_FontSize * 0.5f;
			}
		}
	}

	// Text effects: an outline (stroke) or a drop shadow; kept, not drawn.
	public class Shadow : UIBehaviour
	{
		[SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		public Shadow() { }

		public Color effectColor { set { m_EffectColor = value; } }
		public Vector2 effectDistance { set { m_EffectDistance = value; } }
	}

	public class Outline : Shadow
	{
		public Outline() { }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;
		// Not data: found on the object at Awake.
		private Graphic m_TargetGraphic;

		public Selectable() { }

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// The target graphic as an Image, else the Image on the same object.
		public Image image
		{
			get
			{
				Image img = m_TargetGraphic as Image;
				if (img != null) return img;
				return GetComponent<Image>();
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
			public ButtonClickedEvent() { }
		}

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public Button() { }

		// A click is onClick.Invoke().
		public ButtonClickedEvent onClick
		{
			get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
			public ToggleEvent() { }
		}

		[SerializeField] private bool m_IsOn;
		[SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();
		// Set by the data for a toggle in a group; no placeholder stands in for it.
		private ToggleGroup m_Group;

		public Toggle() { }

		public ToggleEvent onValueChanged
		{
			get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); }
		}

		// A change of value raises onValueChanged with the new value. In a group, turning one on
		// turns the others off, and the one that is on stays on until another one turns on.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value || (!value && m_Group != null)) return;
				m_IsOn = value;
				if (m_Group != null)
					foreach (Toggle other in m_Group.GetComponentsInChildren<Toggle>(true))
						if (other != this && other.m_Group == m_Group && other.m_IsOn)
						{
							other.m_IsOn = false;
							other.onValueChanged.Invoke(false);
						}
				onValueChanged.Invoke(value);
			}
		}
	}

	// The toggles under it that name it as their group.
	public class ToggleGroup : UIBehaviour
	{
		public ToggleGroup() { }
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] private float m_Value;

		public Scrollbar() { }

		public float value { set { m_Value = Mathf.Clamp01(value); } }
	}

	public class InputField : Selectable
	{
		[SerializeField] protected string m_Text = "";

		public InputField() { }

		public string text { get { return m_Text; } }
	}

	public class ScrollRect : UIBehaviour
	{
		// Set from the data.
		[SerializeField] private RectTransform m_Content = null;

		public ScrollRect() { }

		public RectTransform content { get { return m_Content; } }
	}
}

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// Where the ray through screenPoint (from cam, or straight into the screen when cam is null)
		// meets the plane of rect, in rect's local coordinates.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 origin, dir;
			if (cam == null)
			{
				origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
				dir = Vector3.forward;
			}
			else
			{
				origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
				dir = cam.transform.rotation * Vector3.forward;
			}

			Vector3 planePoint = rect.position;
			Vector3 normal = rect.rotation * Vector3.forward;
			float denom = Vector3.Dot(dir, normal);
			if (Math.Abs(denom) < 1e-6f) return false;
			float t = Vector3.Dot(planePoint - origin, normal) / denom;
			Vector3 hit = origin + dir * t;

			Vector3 local = WorldToLocal(rect, hit);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		static Vector3 WorldToLocal(Transform t, Vector3 world)
		{
			Vector3 p = t.parent == null ? world : WorldToLocal(t.parent, world);
			Vector3 v = Quaternion.Inverse(t.localRotation) * (p - t.localPosition);
			Vector3 s = t.localScale;
			return new Vector3(
				s.x != 0f ? v.x / s.x : 0f,
				s.y != 0f ? v.y / s.y : 0f,
				s.z != 0f ? v.z / s.z : 0f);
		}
	}
}
