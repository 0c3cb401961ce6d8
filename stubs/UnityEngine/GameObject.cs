// Stands in for the Unity engine: GameObject (components, activation, Find).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform m_Transform;
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_InScene;
		internal bool m_DontDestroyOnLoad;

		public GameObject() : this("New Game Object", true) { }

		internal GameObject(string name, bool inScene)
		{
			m_Name = name ?? "";
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_InScene = inScene;
			if (inScene) Runtime.RegisterSceneObject(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (!m_InScene || was == now) return;
			if (now) Runtime.ActivateHierarchy(this);
			else Runtime.DeactivateHierarchy(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return AddComponentInternal(componentType, true);
		}

		internal Component AddComponentInternal(Type type, bool sendMessages)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform)) UpgradeToRectTransform();
				return m_Transform;
			}
			// Only the first type a RequireComponent names is read here, unlike Unity, which adds
			// every type the attribute names, up to three.
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type r = req.m_Type0;
				if (r == null || r.IsAbstract || r.IsInterface) continue;
				if (GetComponent(r) == null) AddComponentInternal(r, sendMessages);
			}
			if (NeedsRectTransform(type)) UpgradeToRectTransform();
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			Serializer.ApplyUnityDefaults(c);
			if (sendMessages) Runtime.OnComponentAdded(c);
			return c;
		}

		internal static bool NeedsRectTransform(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				if (t.FullName == "UnityEngine.EventSystems.UIBehaviour" || t.FullName == "UnityEngine.Canvas") return true;
			return false;
		}

		internal void UpgradeToRectTransform()
		{
			if (m_Transform is RectTransform) return;
			Transform old = m_Transform;
			RectTransform rt = new RectTransform();
			rt.m_GameObject = this;
			rt.m_LocalPosition = old.m_LocalPosition;
			rt.m_LocalRotation = old.m_LocalRotation;
			rt.m_LocalScale = old.m_LocalScale;
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null)
			{
				int i = old.m_Parent.m_Children.IndexOf(old);
				old.m_Parent.m_Children[i] = rt;
			}
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = rt;
				rt.m_Children.Add(child);
			}
			old.m_Children.Clear();
			old.m_Parent = null;
			old.m_Destroyed = true;
			m_Components[0] = rt;
			m_Transform = rt;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return default(T);
			return FindInChildren<T>(this, includeInactive);
		}

		static T FindInChildren<T>(GameObject go, bool includeInactive)
		{
			T found = go.GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in go.m_Transform.m_Children)
			{
				if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
				found = FindInChildren<T>(child.m_GameObject, includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			if (includeInactive || activeInHierarchy) CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
		{
			foreach (Component c in go.m_Components)
				if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
				CollectInChildren(child.m_GameObject, includeInactive, list);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		// ---- Find ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Runtime.SceneObjectsSnapshot())
			{
				if (go.m_Destroyed || !go.activeInHierarchy || go.m_Name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.m_Parent;
					if (t == null || t.m_GameObject.m_Name != parts[i]) { ok = false; break; }
				}
				if (ok && fromRoot && t.m_Parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}
	}
}
