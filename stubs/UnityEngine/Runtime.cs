// Stands in for the Unity engine: the player loop (messages, Start/Update/LateUpdate, coroutines,
// end-of-frame destruction, asynchronous operations) and the host API `Engine` that drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: reset, run frames, feed input.</summary>
	public static class Engine
	{
		public const float FrameStep = 1f / 60f;

		/// <summary>Destroys every object and scene, clears caches and state, sets the data folder.</summary>
		public static void Reset(string persistentDataPath)
		{
			Runtime.ResetAll();
			Resources.ClearCache();
			Time.ResetState();
			Input.ResetState();
			PlayerPrefs.ResetCache();
			Debug.ResetState();
			Application.ResetState();
			Application.SetPersistentDataPath(persistentDataPath);
		}

		/// <summary>Runs n frames of 1/60 s each.</summary>
		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Runtime.RunFrame();
		}

		/// <summary>Pointer down (mouse button 0 and one touch) at a screen position, from the next frame.</summary>
		public static void Press(Vector2 screenPosition) { Input.HostPointer(true, screenPosition); }

		/// <summary>Pointer up, from the next frame.</summary>
		public static void Release() { Input.HostPointer(false, default(Vector2)); }

		/// <summary>A key goes down for the next frame (GetKeyDown true then).</summary>
		public static void PressKey(KeyCode key) { Input.HostKey(key); }

		/// <summary>Sends OnApplicationPause(paused) to every MonoBehaviour on an active object.</summary>
		public static void SetApplicationPause(bool paused)
		{
			Runtime.Broadcast("OnApplicationPause", new object[] { paused });
		}

		/// <summary>True once Application.Quit was called.</summary>
		public static bool QuitRequested { get { return Application.s_QuitRequested; } }

		/// <summary>The scene's root objects, in order.</summary>
		public static IEnumerable<GameObject> RootObjects
		{
			get
			{
				List<GameObject> list = new List<GameObject>();
				foreach (GameObject go in Runtime.s_Roots) if (!go.m_Destroyed) list.Add(go);
				return list;
			}
		}
	}

	internal static class Runtime
	{
		internal static readonly List<GameObject> s_SceneObjects = new List<GameObject>();
		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
		static bool s_InEndOfFrame;

		// ---- scene registry ----

		internal static void RegisterSceneObject(GameObject go)
		{
			s_SceneObjects.Add(go);
			if (go.m_Transform.m_Parent == null) s_Roots.Add(go);
		}

		internal static List<GameObject> SceneObjectsSnapshot() { return new List<GameObject>(s_SceneObjects); }

		internal static void MoveRoot(GameObject go, int index)
		{
			if (!s_Roots.Remove(go)) return;
			if (index < 0) index = 0;
			if (index > s_Roots.Count) index = s_Roots.Count;
			s_Roots.Insert(index, go);
		}

		internal static void OnParentChanged(GameObject go, bool wasActive)
		{
			if (!go.m_InScene) return;
			if (go.m_Transform.m_Parent == null) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
			else s_Roots.Remove(go);
			bool now = go.activeInHierarchy;
			if (now && !wasActive) ActivateHierarchy(go);
			else if (!now && wasActive) DeactivateHierarchy(go);
		}

		internal static void ResetAll()
		{
			foreach (GameObject go in s_SceneObjects.ToArray())
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			foreach (Coroutine c in s_Coroutines) c.m_Done = true;
			s_SceneObjects.Clear();
			s_Roots.Clear();
			s_StartQueue.Clear();
			s_DestroyQueue.Clear();
			s_Coroutines.Clear();
			s_PendingOps.Clear();
			s_InEndOfFrame = false;
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMessage(Type type, string name, int argCount)
		{
			MethodInfo mi;
			var key = (type, name, argCount);
			if (s_Methods.TryGetValue(key, out mi)) return mi;
			mi = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && mi == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length != argCount) continue;
					mi = m;
					break;
				}
			}
			s_Methods[key] = mi;
			return mi;
		}

		internal static bool Send(MonoBehaviour mb, string name, object[] args = null)
		{
			MethodInfo mi = FindMessage(mb.GetType(), name, args == null ? 0 : args.Length);
			if (mi == null) return false;
			object result;
			try
			{
				result = mi.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.ReportException(e.InnerException ?? e, mb);
				return true;
			}
			catch (ArgumentException e)
			{
				Debug.ReportException(e, mb);
				return true;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !mb.m_Destroyed) StartCoroutine(mb, routine);
			return true;
		}

		internal static void Broadcast(string name, object[] args)
		{
			foreach (GameObject go in SceneObjectsSnapshot())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed) Send(mb, name, args);
				}
			}
		}

		// ---- activation ----

		internal static void ActivateHierarchy(GameObject go)
		{
			if (!go.m_InScene || go.m_Destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (go.m_Destroyed || !go.activeInHierarchy) return;
				AwakeAndEnable(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) return;
				if (child.m_GameObject.m_ActiveSelf && ReferenceEquals(child.m_Parent, go.m_Transform)) ActivateHierarchy(child.m_GameObject);
			}
		}

		static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Send(mb, "Awake");
			}
			if (mb.m_Destroyed || mb.m_GameObject.m_Destroyed) return;
			if (mb.m_Enabled && !mb.m_OnEnableSent && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_OnEnableSent = true;
				Send(mb, "OnEnable");
				QueueStart(mb);
			}
		}

		internal static void DeactivateHierarchy(GameObject go)
		{
			if (!go.m_InScene) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				StopAll(mb);
				if (mb.m_OnEnableSent)
				{
					mb.m_OnEnableSent = false;
					Send(mb, "OnDisable");
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) DeactivateHierarchy(child.m_GameObject);
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.m_InScene) return;
			if (!mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled) AwakeAndEnable(mb);
			else if (mb.m_OnEnableSent)
			{
				mb.m_OnEnableSent = false;
				Send(mb, "OnDisable");
			}
		}

		internal static void OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !c.m_GameObject.m_InScene || !c.m_GameObject.activeInHierarchy) return;
			AwakeAndEnable(mb);
		}

		static void QueueStart(MonoBehaviour mb)
		{
			if (mb.m_Started || mb.m_StartQueued) return;
			mb.m_StartQueued = true;
			s_StartQueue.Add(mb);
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj)
		{
			if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component c = obj as Component;
			if (c != null) { DestroyComponent(c); return; }
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopAll(mb);
				if (mb.m_OnEnableSent)
				{
					mb.m_OnEnableSent = false;
					Send(mb, "OnDisable");
				}
				if (mb.m_Awoken) Send(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
			if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_InScene && go.activeInHierarchy) DeactivateHierarchy(go);
			SendOnDestroy(go);
			if (go.m_Destroyed) return;
			Transform parent = go.m_Transform.m_Parent;
			MarkDestroyed(go);
			if (parent != null) parent.m_Children.Remove(go.m_Transform);
		}

		static void SendOnDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed && mb.m_Awoken && go.m_InScene) Send(mb, "OnDestroy");
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) SendOnDestroy(child.m_GameObject);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) StopAll(mb);
				c.m_Destroyed = true;
			}
			if (go.m_InScene)
			{
				s_SceneObjects.Remove(go);
				s_Roots.Remove(go);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) MarkDestroyed(child.m_GameObject);
		}

		static void RunPendingDestroys()
		{
			for (int guard = 0; guard < 100 && s_DestroyQueue.Count > 0; guard++)
			{
				Object[] list = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.m_InScene || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = mb;
			c.m_Stack.Push(routine);
			mb.m_Coroutines.Add(c);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			if (c.m_Done) return;
			Finish(c, false);
		}

		static void StopAll(MonoBehaviour mb)
		{
			foreach (Coroutine c in mb.m_Coroutines.ToArray()) StopCoroutine(c);
		}

		static void Finish(Coroutine c, bool natural)
		{
			c.m_Done = true;
			c.m_Stack.Clear();
			s_Coroutines.Remove(c);
			if (c.m_Owner != null) c.m_Owner.m_Coroutines.Remove(c);
			Coroutine[] waiters = c.m_Waiters.ToArray();
			c.m_Waiters.Clear();
			foreach (Coroutine w in waiters)
			{
				if (w.m_Done) continue;
				if (natural) Step(w);
				else { w.m_Wait = Coroutine.WaitKind.NextFrame; w.m_YieldFrame = Time.s_FrameCount - 1; }
			}
		}

		static void Step(Coroutine c)
		{
			while (true)
			{
				if (c.m_Done) return;
				if (c.m_Stack.Count == 0) { Finish(c, true); return; }
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.ReportException(e, c.m_Owner);
					if (!c.m_Done) Finish(c, false);
					return;
				}
				if (c.m_Done) return;
				if (!more) { c.m_Stack.Pop(); continue; }
				object y = top.Current;
				c.m_YieldFrame = Time.s_FrameCount;
				c.m_YieldInEndOfFrame = s_InEndOfFrame;
				c.m_WaitObject = null;
				if (y == null) { c.m_Wait = Coroutine.WaitKind.NextFrame; return; }
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { c.m_Stack.Push(nested); continue; }
				Coroutine other = y as Coroutine;
				if (other != null)
				{
					if (other.m_Done) continue;
					c.m_Wait = Coroutine.WaitKind.Coroutine;
					c.m_WaitObject = other;
					other.m_Waiters.Add(c);
					return;
				}
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) { c.m_Wait = Coroutine.WaitKind.Seconds; c.m_Until = Time.s_Time + ws.m_Seconds; return; }
				WaitForSecondsRealtime wr = y as WaitForSecondsRealtime;
				if (wr != null) { c.m_Wait = Coroutine.WaitKind.Realtime; c.m_Until = Time.s_UnscaledTime + wr.waitTime; return; }
				if (y is WaitForEndOfFrame) { c.m_Wait = Coroutine.WaitKind.EndOfFrame; return; }
				if (y is AsyncOperation || Poll(y) != null) { c.m_Wait = Coroutine.WaitKind.Poll; c.m_WaitObject = y; return; }
				c.m_Wait = Coroutine.WaitKind.NextFrame;
				return;
			}
		}

		// For a yielded object with "isDone" or "keepWaiting": whether it is ready; null when it has neither.
		static bool? Poll(object y)
		{
			AsyncOperation op = y as AsyncOperation;
			if (op != null) return op.isDone;
			Type t = y.GetType();
			PropertyInfo p = t.GetProperty("keepWaiting", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (p != null && p.PropertyType == typeof(bool)) return !(bool)p.GetValue(y);
			p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(y);
			return null;
		}

		static void ResumeCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				bool later = Time.s_FrameCount > c.m_YieldFrame;
				bool go = false;
				switch (c.m_Wait)
				{
					case Coroutine.WaitKind.NextFrame: go = later; break;
					case Coroutine.WaitKind.Seconds: go = later && Time.s_Time >= c.m_Until - 1e-5; break;
					case Coroutine.WaitKind.Realtime: go = later && Time.s_UnscaledTime >= c.m_Until - 1e-5; break;
					case Coroutine.WaitKind.Poll: go = Poll(c.m_WaitObject) == true; break;
					case Coroutine.WaitKind.Coroutine: go = ((Coroutine)c.m_WaitObject).m_Done; break;
				}
				if (go) Step(c);
			}
		}

		static void ResumeEndOfFrame()
		{
			s_InEndOfFrame = true;
			try
			{
				foreach (Coroutine c in s_Coroutines.ToArray())
				{
					if (c.m_Done || c.m_Wait != Coroutine.WaitKind.EndOfFrame) continue;
					if (c.m_YieldFrame == Time.s_FrameCount && c.m_YieldInEndOfFrame) continue;
					Step(c);
				}
			}
			finally { s_InEndOfFrame = false; }
		}

		// ---- asynchronous operations ----

		internal static void QueueOperation(AsyncOperation op)
		{
			op.m_DueFrame = Time.s_FrameCount + 1;
			s_PendingOps.Add(op);
		}

		static void CompleteOperations()
		{
			foreach (AsyncOperation op in s_PendingOps.ToArray())
			{
				if (op.m_DueFrame > Time.s_FrameCount) continue;
				s_PendingOps.Remove(op);
				try
				{
					if (op.m_Action != null) op.m_Action();
				}
				catch (Exception e)
				{
					Debug.ReportException(e, null);
				}
				op.Complete();
			}
		}

		// ---- the frame ----

		internal static void RunFrame()
		{
			// Unlike Unity's player loop, no FixedUpdate, physics or rendering step runs here; a
			// frame is only starts, Update, coroutines, LateUpdate, end-of-frame coroutines and
			// deferred destroys.
			Time.BeginFrame();
			Input.BeginFrame();
			CompleteOperations();
			RunStarts();
			RunMessage("Update");
			ResumeCoroutines();
			RunMessage("LateUpdate");
			ResumeEndOfFrame();
			RunPendingDestroys();
		}

		static void RunStarts()
		{
			for (int guard = 0; guard < 100 && s_StartQueue.Count > 0; guard++)
			{
				MonoBehaviour[] list = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in list)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started || !mb.m_OnEnableSent) continue;
					mb.m_Started = true;
					Send(mb, "Start");
				}
			}
		}

		static void RunMessage(string name)
		{
			List<MonoBehaviour> targets = new List<MonoBehaviour>();
			foreach (GameObject go in s_SceneObjects)
			{
				foreach (Component c in go.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Started && mb.m_OnEnableSent && FindMessage(mb.GetType(), name, 0) != null) targets.Add(mb);
				}
			}
			foreach (MonoBehaviour mb in targets)
			{
				if (mb.m_Destroyed || !mb.m_OnEnableSent) continue;
				Send(mb, name);
			}
		}
	}

	// ---- yield instructions ----

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind { NextFrame, Seconds, Realtime, EndOfFrame, Coroutine, Poll }

		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
		internal bool m_Done;
		internal WaitKind m_Wait;
		internal double m_Until;
		internal object m_WaitObject;
		internal int m_YieldFrame;
		internal bool m_YieldInEndOfFrame;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame() { }
	}

	/// <summary>
	/// Only isDone is offered here; Unity's AsyncOperation also has progress, priority,
	/// allowSceneActivation and a completed event, none of which exist in this stub.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal Action m_Action;
		internal int m_DueFrame;
		bool m_IsDone;

		public bool isDone { get { return m_IsDone; } }

		internal void Complete()
		{
			m_IsDone = true;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	// ---- time ----

	public static class Time
	{
		internal static int s_FrameCount;
		internal static double s_Time;
		internal static double s_UnscaledTime;
		static float s_TimeScale = 1f;

		internal static void ResetState()
		{
			s_FrameCount = 0;
			s_Time = 0;
			s_UnscaledTime = 0;
			s_TimeScale = 1f;
		}

		internal static void BeginFrame()
		{
			s_FrameCount++;
			s_UnscaledTime += Engine.FrameStep;
			s_Time += Engine.FrameStep * s_TimeScale;
		}

		/// <summary>
		/// A fixed 1/60 s scaled by timeScale in this stub, whereas Unity measures the actual
		/// duration of the last frame.
		/// </summary>
		public static float deltaTime { get { return Engine.FrameStep * s_TimeScale; } }
		public static float unscaledDeltaTime { get { return Engine.FrameStep; } }
		public static float time { get { return (float)s_Time; } }
		/// <summary>
		/// Advances by a fixed 1/60 s per frame here instead of by wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }

		/// <summary>
		/// Only a setter exists in this stub, so code that reads Time.timeScale will not compile,
		/// while Unity's property can be read as well.
		/// </summary>
		public static float timeScale
		{
			set { s_TimeScale = value < 0f ? 0f : value; }
		}
	}

	// ---- input ----

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>
	/// Only phase is given; Unity's Touch also carries position, deltaPosition, fingerId and more.
	/// </summary>
	public struct Touch
	{
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		struct PointerEvent { public bool down; public Vector2 pos; }

		static readonly Queue<PointerEvent> s_Pending = new Queue<PointerEvent>();
		static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static bool s_HostDown;
		static Vector2 s_HostPos;
		static bool s_Held, s_Down, s_Up;
		static Vector2 s_Pos, s_PrevPos;

		internal static void ResetState()
		{
			s_Pending.Clear();
			s_PendingKeys.Clear();
			s_KeysDown.Clear();
			s_HostDown = s_Held = s_Down = s_Up = false;
			s_HostPos = s_Pos = s_PrevPos = default(Vector2);
		}

		internal static void HostPointer(bool down, Vector2 pos)
		{
			if (!down) pos = s_Pending.Count > 0 ? s_HostPos : (s_HostDown ? s_HostPos : s_Pos);
			s_HostDown = down;
			if (down) s_HostPos = pos;
			s_Pending.Enqueue(new PointerEvent { down = down, pos = pos });
		}

		internal static void HostKey(KeyCode key) { s_PendingKeys.Add(key); }

		internal static void BeginFrame()
		{
			s_Down = s_Up = false;
			s_PrevPos = s_Pos;
			if (s_Pending.Count > 0)
			{
				PointerEvent e = s_Pending.Dequeue();
				if (e.down)
				{
					if (!s_Held) { s_Down = true; s_PrevPos = e.pos; }
					s_Held = true;
					s_Pos = e.pos;
				}
				else if (s_Held)
				{
					s_Held = false;
					s_Up = true;
				}
			}
			s_KeysDown.Clear();
			foreach (KeyCode k in s_PendingKeys) s_KeysDown.Add(k);
			s_PendingKeys.Clear();
		}


		/// <summary>
		/// Only button 0 is ever reported here; Unity also reports the right and middle buttons for
		/// 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }

		/// <summary>
		/// At most one touch exists, derived from the host pointer rather than from touchscreen
		/// input as in Unity, and it stays counted on the frame it ends.
		/// </summary>
		public static int touchCount { get { return (s_Held || s_Up) ? 1 : 0; } }

		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			Touch t = new Touch();
			if (s_Down) t.phase = TouchPhase.Began;
			else if (s_Up) t.phase = TouchPhase.Ended;
			else if (s_Pos.x != s_PrevPos.x || s_Pos.y != s_PrevPos.y) t.phase = TouchPhase.Moved;
			else t.phase = TouchPhase.Stationary;
			return t;
		}

		/// <summary>
		/// Keys exist only as a one-frame GetKeyDown; this stub has no GetKey or GetKeyUp, which
		/// Unity provides for held and released keys.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
	}
}
