// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour and coroutines): a plain engine that lets the game's scripts run under .NET.
// No rendering, no collision detection. Engine.cs drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Engine objects where a destroyed Object equals null and is false, as in Unity; GameObject
	/// registers with Engine when built and reports activation changes and added components, which
	/// trigger Awake, while coroutines and Invoke queue work on Engine's lists for Frame.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		[NonSerialized] internal string objectName = "";
		[NonSerialized] internal bool destroyed;

		public string name {
			get { return this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.objectName : objectName; }
			set { if (this is Component c && !ReferenceEquals(c.gameObject, null)) c.gameObject.objectName = value; else objectName = value; }
		}

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && IsNull(this)); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Cloner.Clone(original, t => { t.position = position; t.rotation = rotation; });
			return clone;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfFlag = true;
		[NonSerialized] internal bool persistent;
		Transform transformComponent;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			objectName = name;
			transformComponent = new Transform();
			transformComponent.gameObject = this;
			components.Add(transformComponent);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public bool activeInHierarchy {
			get { return activeSelfFlag && !destroyed && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (was && !activeInHierarchy) Engine.Deactivated(this);
			if (!was && activeInHierarchy) Engine.Activated(this);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		internal Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		internal T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			foreach (var c in go.components) if (!c.destroyed && c is T t) list.Add(t);
			foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, list);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		/// <summary>
		/// The options argument is ignored: a message no behaviour receives passes silently, while
		/// Unity logs an error for RequireReceiver.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (var mb in components.OfType<MonoBehaviour>().ToList())
				if (!mb.destroyed) Engine.CallByName(mb, methodName, value, true);
		}

		/// <summary>
		/// Compares the whole name only; Unity also accepts a '/' path through the hierarchy, which
		/// matches nothing here.
		/// </summary>
		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.objectName == name);
		}
		/// <summary>
		/// An undefined tag gives null here, unlike Unity, which throws a UnityException.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			return Engine.objects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.tag == tag);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;
		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool enabledFlag = true;
		public bool enabled {
			get { return enabledFlag; }
			set { if (enabledFlag == value) return; enabledFlag = value; OnEnabledChanged(); }
		}
		/// <summary>
		/// The base hook does nothing, so toggling enabled sends no OnEnable or OnDisable unless a
		/// subclass overrides it, whereas Unity sends them.
		/// </summary>
		internal virtual void OnEnabledChanged() { }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		internal object waitFor;
		internal double resumeAt;
		internal int startFrame;
		internal bool done;
		internal bool stopped;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Engine.CallByName(this, methodName, value, false) as IEnumerator;
			if (routine == null) throw new MissingMethodException(GetType().Name, methodName);
			return Engine.StartRoutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopRoutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { Engine.StopRoutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, methodName = methodName, due = Engine.time + time, frame = Engine.frameCount }); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == (object)this && i.methodName == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
