// Stands in for the Unity engine: Component, Behaviour, MonoBehaviour (messages and coroutines are
// driven by Runtime), ScriptableObject and TextAsset.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

		internal override string GetName() { return m_GameObject == null ? m_Name : m_GameObject.m_Name; }
		internal override void SetName(string value) { if (m_GameObject == null) m_Name = value ?? ""; else m_GameObject.name = value; }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Runtime.OnEnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_OnEnableSent;
		internal bool m_Started;
		internal bool m_StartQueued;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		public MonoBehaviour() { }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Runtime.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) Runtime.StopCoroutine(routine);
		}
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		/// <summary>
		/// Only constructs the object, unlike Unity, whose CreateInstance also sends the new
		/// instance Awake and OnEnable.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)System.Activator.CreateInstance(typeof(T), true); }
	}

	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		public TextAsset() { }

		internal TextAsset(string name, byte[] bytes) { m_Name = name; m_Bytes = bytes; }

		public string text
		{
			get
			{
				// A leading UTF-8 byte order mark is not part of the text.
				if (m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF)
					return Encoding.UTF8.GetString(m_Bytes, 3, m_Bytes.Length - 3);
				return Encoding.UTF8.GetString(m_Bytes);
			}
		}

		public override string ToString() { return text; }
	}
}
