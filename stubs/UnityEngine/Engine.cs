// Stand-in for the Unity player loop, and the host's part: tests and the example drive the game
// through Engine (Reset, Frame, Run, RunUntil, scenes, Tap, PressKey, Click, Pause).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Seconds of one frame.</summary>
		public static float deltaTime = 0.02f;
		/// <summary>Scene builders by name: LoadLevel runs the one registered under the loaded name.</summary>
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		/// <summary>Exceptions that escaped the game's scripts; Unity logs them and goes on.</summary>
		public static List<Exception> exceptions = new List<Exception>();

		internal class InputState { public bool down, up; public KeyCode key; }
		internal class Invocation { public MonoBehaviour owner; public string methodName; public double due; public int frame; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static double time;
		internal static int frameCount;
		internal static string pendingLevel;
		static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static Queue<InputState> input = new Queue<InputState>();
		static List<MonoBehaviour> deferredAwake;
		static List<string> levels = new List<string>();
		static Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();

		public static void Reset()
		{
			foreach (var go in objects.ToList()) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear();
			input.Clear(); scenes.Clear(); exceptions.Clear(); levels.Clear();
			PlayerPrefs.values.Clear();
			Resources.loaded.Clear();
			time = 0; frameCount = 0; pendingLevel = null; deferredAwake = null;
			Time.timeScale = 1f; Time.deltaTime = 0f;
			Input.current = new InputState();
			Application.platform = RuntimePlatform.Android;
			Application.loadedLevelName = ""; Application.quitRequested = false;
			Handheld.vibrations = 0;
			Random.generator = new System.Random(1);
			LeanTween.Reset();
			iTween.Reset();
			NGUITools.soundVolume = 1f;
			Localization.Reset();
			FB.Reset();
			IgaworksUnityPluginAOS.calls.Clear();
		}

		/// <summary>One frame: Start of new behaviours, Update, coroutines and Invoke, LateUpdate,
		/// tweens, end of frame (WaitForEndOfFrame, destroys), then a pending LoadLevel.</summary>
		public static void Frame()
		{
			frameCount++;
			Input.current = input.Count > 0 ? input.Dequeue() : new InputState();
			Time.deltaTime = deltaTime * Time.timeScale;
			time += Time.deltaTime;

			foreach (var mb in behaviours.ToList())
			{
				if (mb.destroyed || !mb.awoken || mb.started || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				if (Call(mb, "Start", null, false) is IEnumerator routine) StartRoutine(mb, routine, "Start");
			}
			CallAll("Update");

			foreach (var c in routines.ToList())
			{
				if (c.done || c.waitFor is WaitForEndOfFrame || !Ready(c)) continue;
				Step(c);
			}
			foreach (var inv in invokes.ToList())
			{
				if (inv.frame >= frameCount || time < inv.due - 1e-6) continue;
				if (!invokes.Remove(inv)) continue;
				if (!inv.owner.destroyed) Call(inv.owner, inv.methodName, null, false);
			}
			CallAll("LateUpdate");

			LeanTween.Update();
			iTween.Update();
			FB.Update();

			foreach (var c in routines.ToList())
				if (!c.done && c.waitFor is WaitForEndOfFrame) Step(c);
			foreach (var d in destroys.ToList())
			{
				if (d.Value > time + 1e-6) continue;
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
			if (pendingLevel != null) LoadNow();
		}

		public static void Run(float seconds)
		{
			double end = time + seconds - 1e-6;
			do Frame(); while (time < end);
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			double end = time + maxSeconds;
			while (!done())
			{
				if (time >= end - 1e-6) return false;
				Frame();
			}
			return true;
		}

		/// <summary>A tap over the coming two frames: mouse button 0 / touch 0 down, then up.</summary>
		public static void Tap()
		{
			input.Enqueue(new InputState { down = true });
			input.Enqueue(new InputState { up = true });
		}

		/// <summary>The key is down in the coming frame.</summary>
		public static void PressKey(KeyCode key) { input.Enqueue(new InputState { key = key }); }

		/// <summary>What NGUI's UICamera does when the player taps this widget: OnClick to it, unless
		/// it is inactive or its UIButton is disabled.</summary>
		public static void Click(GameObject widget)
		{
			if (!widget || !widget.activeInHierarchy) return;
			var button = widget.GetComponent<UIButton>();
			if (button != null && !button.enabled) return;
			widget.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The host pauses or resumes the application.</summary>
		public static void Pause(bool paused)
		{
			foreach (var mb in behaviours.ToList())
				if (!mb.destroyed && mb.awoken) Call(mb, "OnApplicationPause", paused, true);
		}

		static void LoadNow()
		{
			string name = pendingLevel;
			pendingLevel = null;
			foreach (var go in objects.ToList())
				if (!go.destroyed && go.transform.parent == null && !go.persistent) DestroyNow(go);
			Application.loadedLevelName = name;
			if (!levels.Contains(name)) levels.Add(name);
			if (scenes.TryGetValue(name, out var build))
			{
				deferredAwake = new List<MonoBehaviour>();
				try { build(); }
				finally
				{
					var list = deferredAwake;
					deferredAwake = null;
					foreach (var mb in list) if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy) Awake(mb);
				}
			}
			// OnLevelWasLoaded gets the level's position in the order levels were first loaded
			// here, not its index in Unity's build settings.
			foreach (var mb in behaviours.ToList())
				if (!mb.destroyed && mb.awoken) Call(mb, "OnLevelWasLoaded", levels.IndexOf(name), true);
		}

		/// <summary>The live components of type T on active objects.</summary>
		internal static IEnumerable<T> Live<T>()
		{
			return objects.ToList().Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());
		}

		static void CallAll(string method)
		{
			foreach (var mb in behaviours.ToList())
				if (!mb.destroyed && mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, method, null, false);
		}

		static void Awake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Call(mb, "Awake", null, false);
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			if (!c.gameObject.activeInHierarchy) return;
			if (deferredAwake != null) deferredAwake.Add(mb);
			else Awake(mb);
		}

		internal static void Activated(GameObject go)
		{
			foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>())
			{
				if (mb.awoken) continue;
				if (deferredAwake != null) deferredAwake.Add(mb);
				else Awake(mb);
			}
		}

		/// <summary>
		/// Deactivation only stops coroutines; no OnDisable is sent, unlike Unity.
		/// </summary>
		internal static void Deactivated(GameObject go)
		{
			foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
				if (!mb.gameObject.activeInHierarchy) StopRoutines(mb, c => true);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToList()) if (!(c is Transform)) DestroyNow(c);
				go.destroyed = true;
				go.transform.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) return;
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				if (c is MonoBehaviour mb)
				{
					StopRoutines(mb, r => true);
					invokes.RemoveAll(i => i.owner == (object)mb);
					behaviours.Remove(mb);
					// Only OnDestroy is sent here, with no OnDisable before it as Unity sends.
					if (mb.awoken)
					{
						mb.destroyed = false;
						Call(mb, "OnDestroy", null, false);
						mb.destroyed = true;
					}
				}
			}
			else obj.destroyed = true;
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = name };
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in routines.ToList())
			{
				if (c.owner != (object)owner || !which(c)) continue;
				c.stopped = c.done = true;
				routines.Remove(c);
			}
		}

		static bool Ready(Coroutine c)
		{
			if (c.startFrame >= frameCount) return false;
			switch (c.waitFor)
			{
				case WaitForSeconds _: return time >= c.resumeAt - 1e-6;
				case Coroutine other: return other.done;
				case WWW www: return www.isDone;
				default: return true;
			}
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (c.stopped) return;
			if (!more)
			{
				c.done = true;
				routines.Remove(c);
				return;
			}
			c.waitFor = c.routine.Current;
			c.startFrame = frameCount;
			if (c.waitFor is WaitForSeconds w) c.resumeAt = time + w.seconds;
		}

		static void Report(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			exceptions.Add(e);
			Debug.LogError(e);
		}

		/// <summary>Calls a method of the behaviour by name, whatever its access; a method without a
		/// parameter is called even when an argument is passed. A message that reaches a coroutine
		/// method starts it.</summary>
		internal static object CallByName(MonoBehaviour mb, string name, object arg, bool message)
		{
			var found = Find(mb.GetType(), name);
			if (found.Length == 0) return null;
			var method = found.FirstOrDefault(m => m.GetParameters().Length == 1) ?? found[0];
			if (arg == null || method.GetParameters().Length == 0) method = found.FirstOrDefault(m => m.GetParameters().Length == 0) ?? method;
			object[] args = method.GetParameters().Length == 0 ? new object[0] : new[] { arg };
			object result;
			try { result = method.Invoke(mb, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (message && result is IEnumerator routine) return mb.StartCoroutine(routine);
			return result;
		}

		static object Call(MonoBehaviour mb, string name, object arg, bool message)
		{
			try { return CallByName(mb, name, arg, message); }
			catch (Exception e) { Report(e); return null; }
		}

		static MethodInfo[] Find(Type type, string name)
		{
			string key = type.FullName + "." + name;
			if (methods.TryGetValue(key, out var found)) return found;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(b => b.GetBaseDefinition() == m.GetBaseDefinition())));
			return methods[key] = list.ToArray();
		}
	}
}
