// Stands in for the Unity engine: UnityAction, UnityEvent (listeners added in code, and calls
// stored in data: a target object and a method name), and the pointer-event interfaces.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	// A call kept in data: the method named methodName on target, called with no argument or with
	// the argument field that matches its one parameter.
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public string stringArgument;
		public int intArgument;
		public float floatArgument;
		public bool boolArgument;
		public Object objectArgument;

		public PersistentCall() { }

		// A one-parameter method whose parameter takes eventArgType gets eventArg (the event's value).
		internal void Invoke(Type eventArgType, object eventArg)
		{
			if (target == null || string.IsNullOrEmpty(methodName)) return;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (MethodInfo m in target.GetType().GetMethods(flags))
			{
				if (m.Name != methodName) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					m.Invoke(target, null);
					return;
				}
				if (ps.Length != 1) continue;
				Type t = ps[0].ParameterType;
				object arg;
				if (eventArgType != null && t.IsAssignableFrom(eventArgType)) arg = eventArg;
				else if (t == typeof(string)) arg = stringArgument;
				else if (t == typeof(int)) arg = intArgument;
				else if (t == typeof(float)) arg = floatArgument;
				else if (t == typeof(bool)) arg = boolArgument;
				else if (typeof(Object).IsAssignableFrom(t)) arg = objectArgument;
				else if (t.IsEnum) arg = Enum.ToObject(t, intArgument);
				else continue;
				m.Invoke(target, new object[] { arg });
				return;
			}
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] private PersistentCall[] m_PersistentCalls = new PersistentCall[0];

		protected void InvokePersistent(Type eventArgType, object eventArg)
		{
			if (m_PersistentCalls == null) return;
			foreach (PersistentCall c in m_PersistentCalls)
				if (c != null) c.Invoke(eventArgType, eventArg);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		// Listeners added in code belong to this event object alone and are kept outside it, so a
		// copy made by Instantiate starts without them.
		static readonly ConditionalWeakTable<UnityEvent, List<UnityAction>> s_Calls = new ConditionalWeakTable<UnityEvent, List<UnityAction>>();

		public UnityEvent() { }

		List<UnityAction> Calls { get { return s_Calls.GetValue(this, e => new List<UnityAction>()); } }

		public void AddListener(UnityAction call) { Calls.Add(call); }

		// Stored calls first, then listeners in the order they were added.
		public void Invoke()
		{
			InvokePersistent(null, null);
			foreach (UnityAction a in Calls.ToArray())
				a();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0)
		{
			InvokePersistent(typeof(T0), arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public class PointerEventData
	{
		public PointerEventData() { }
	}

	public class UIBehaviour : MonoBehaviour
	{
		public UIBehaviour() { }

		protected virtual void Awake() { }
	}
}
