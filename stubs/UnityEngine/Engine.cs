// Stand-in for Unity (UnityEngine): the player loop. One RunFrame call runs a frame: input,
// Start, Update, coroutines, then the end-of-frame destruction and scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Action> messages = new List<Action>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		internal static bool building;
		internal static float time;
		internal static bool mouseDown;
		static bool tapped;
		static int frame;
		static string sceneToLoad;

		public static void RegisterScene(string sceneName, Action builder) { scenes[sceneName] = builder; }

		public static void Tap() { tapped = true; }

		public static GameObject[] Roots() {
			return objects.FindAll(g => g.transform.parent == null).ToArray();
		}

		// Drops every object and coroutine at once, without callbacks, and rereads PlayerPrefs.
		public static void Reset() {
			foreach (GameObject g in objects) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			routines.Clear();
			destroyQueue.Clear();
			messages.Clear();
			sceneToLoad = null;
			PlayerPrefs.Reload();
		}

		internal static void LoadScene(string sceneName) {
			if (!scenes.ContainsKey(sceneName)) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			sceneToLoad = sceneName;
		}

		public static void RunFrame() {
			frame++;
			time = (float)clock.Elapsed.TotalSeconds;
			mouseDown = tapped;
			tapped = false;
			Action[] posted = messages.ToArray();
			messages.Clear();
			foreach (Action a in posted) a();

			foreach (MonoBehaviour b in Behaviours()) {
				if (b.started || !b.gameObject.activeInHierarchy) continue;
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.started && b.gameObject.activeInHierarchy) Call(b, "Update");
			}
			foreach (Coroutine c in routines.ToArray()) {
				if (!c.done && c.frame < frame && Ready(c)) Step(c);
			}
			routines.RemoveAll(c => c.done);

			while (destroyQueue.Count > 0) {
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			if (sceneToLoad != null) {
				string sceneName = sceneToLoad;
				sceneToLoad = null;
				foreach (GameObject g in Roots()) {
					if (!g.keep) DestroyNow(g);
				}
				Build(sceneName);
			}
		}

		// Objects of a scene are all created and wired before any of them wakes.
		static void Build(string sceneName) {
			int first = objects.Count;
			building = true;
			try {
				scenes[sceneName]();
			} finally {
				building = false;
			}
			foreach (GameObject g in objects.GetRange(first, objects.Count - first)) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) Wake(c);
			}
		}

		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray()) {
				foreach (Component c in g.components) {
					if (c is MonoBehaviour && ((MonoBehaviour)c).enabledRan) list.Add((MonoBehaviour)c);
				}
			}
			return list;
		}

		static void Hierarchy(GameObject g, List<GameObject> list) {
			list.Add(g);
			foreach (Transform t in g.transform.children) Hierarchy(t.gameObject, list);
		}

		// Awake once, then OnEnable.
		internal static void Wake(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.enabledRan || !c.gameObject.activeInHierarchy) return;
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake");
				if (!c.gameObject.activeInHierarchy) return;
			}
			b.enabledRan = true;
			Call(b, "OnEnable");
		}

		static void Disable(MonoBehaviour b) {
			if (!b.enabledRan) return;
			b.enabledRan = false;
			foreach (Coroutine c in routines) {
				if (c.owner == b) c.done = true;
			}
			Call(b, "OnDisable");
		}

		// OnDisable, then OnDestroy if it woke.
		static void Remove(MonoBehaviour b) {
			Disable(b);
			if (b.awoken) Call(b, "OnDestroy");
		}

		internal static void Activated(GameObject g, bool nowActive) {
			List<GameObject> list = new List<GameObject>();
			Hierarchy(g, list);
			foreach (GameObject o in list) {
				foreach (Component c in o.components.ToArray()) {
					if (!(c is MonoBehaviour)) continue;
					if (nowActive) Wake(c);
					else if (!o.activeInHierarchy) Disable((MonoBehaviour)c);
				}
			}
		}

		static void DestroyNow(Object o) {
			if (o == null) return;
			GameObject g = o as GameObject;
			if (g == null) {
				Component c = (Component)o;
				if (c is MonoBehaviour) Remove((MonoBehaviour)c);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			List<GameObject> list = new List<GameObject>();
			Hierarchy(g, list);
			foreach (GameObject d in list) {
				foreach (Component c in d.components.ToArray()) {
					if (c is MonoBehaviour) Remove((MonoBehaviour)c);
				}
			}
			g.transform.SetParent(null);
			foreach (GameObject d in list) {
				d.destroyed = true;
				foreach (Component c in d.components) c.destroyed = true;
				objects.Remove(d);
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string routineName) {
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.name = routineName;
			c.stack.Push(routine);
			routines.Add(c);
			Step(c);
			return c;
		}

		static bool Ready(Coroutine c) {
			if (c.waiting is WaitForSeconds) return time >= c.resumeAt;
			if (c.waiting is WWW) return ((WWW)c.waiting).isDone;
			if (c.waiting is Coroutine) return ((Coroutine)c.waiting).done;
			// Any other yielded value, such as WaitForEndOfFrame or an AsyncOperation, resumes in
			// the next frame here, unlike Unity, which resumes at the end of the same frame or
			// once the operation is done.
			return true;
		}

		// Runs the coroutine up to its next yield.
		static void Step(Coroutine c) {
			while (!c.done) {
				IEnumerator top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogError(e);
					c.done = true;
					return;
				}
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				if (top.Current is IEnumerator) {
					c.stack.Push((IEnumerator)top.Current);
					continue;
				}
				c.waiting = top.Current;
				c.frame = frame;
				if (c.waiting is WaitForSeconds) c.resumeAt = time + ((WaitForSeconds)c.waiting).seconds;
				// It goes behind the others: each frame resumes them in the order that they yielded.
				routines.Remove(c);
				routines.Add(c);
				return;
			}
		}

		internal static MethodInfo FindMethod(Type type, string methodName) {
			string key = type.FullName + "." + methodName;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType) {
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (candidate.Name == methodName && candidate.GetParameters().Length <= 1) {
						m = candidate;
						break;
					}
				}
			}
			methods[key] = m;
			return m;
		}

		static void Call(MonoBehaviour b, string methodName) {
			MethodInfo m = FindMethod(b.GetType(), methodName);
			// A message method returning IEnumerator, such as a Start written as a coroutine, is
			// called here but its result is dropped, so its body never runs, unlike Unity, which
			// starts it as a coroutine.
			if (m != null && m.GetParameters().Length == 0) Invoke(b, m, null);
		}

		// An exception in a script is logged, and the frame goes on.
		internal static void Invoke(object target, MethodInfo m, object[] args) {
			try {
				m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}
	}
}
