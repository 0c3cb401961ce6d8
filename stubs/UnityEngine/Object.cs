// Stands in for the Unity engine: UnityEngine.Object, the base of every engine object
// (naming, the "destroyed equals null" rule, Instantiate, Destroy, FindObjectOfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceId = 1;

		internal string m_Name = "";
		internal bool m_Destroyed;
		internal readonly int m_InstanceId = s_NextInstanceId++;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		public int GetInstanceID() { return m_InstanceId; }

		// ---- null semantics: a destroyed object compares equal to null ----

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public override bool Equals(object other)
		{
			if (other == null) return IsNull(this);
			Object o = other as Object;
			if (ReferenceEquals(o, null)) return false;
			return this == o;
		}

		public override int GetHashCode() { return m_InstanceId; }

		public override string ToString()
		{
			if (m_Destroyed) return "null";
			return name + " (" + GetType().FullName + ")";
		}

		// ---- Instantiate ----

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, instantiateInWorldSpace);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			Runtime.ScheduleDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Runtime.DestroyNow(obj);
		}

		/// <summary>
		/// A child object marks its root as kept here, while Unity accepts only root objects and
		/// warns for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			Transform root = go.transform;
			while (root.m_Parent != null) root = root.m_Parent;
			root.m_GameObject.m_DontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Runtime.SceneObjectsSnapshot())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
				if (type.IsInstanceOfType(go)) return go;
			}
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in Runtime.SceneObjectsSnapshot())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
	}
}
