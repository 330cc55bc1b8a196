// Stand-in for Unity (UnityEngine): objects, components, transforms and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Engine.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object obj) {
			GameObject g = obj as GameObject ?? ((Component)obj).gameObject;
			g.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (GameObject g in Engine.objects.ToArray()) {
				if (!g.activeInHierarchy) continue;
				if (g is T) return (T)(Object)g;
				T c = g.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}

		// Copies the object with its children and components. References into the original's
		// hierarchy are pointed at the copy's.
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool building = Engine.building;
			Engine.building = true;
			GameObject copy = Clone(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
					object value = f.GetValue(pair.Key);
					Object mapped;
					if (value is Object && map.TryGetValue((Object)value, out mapped)) value = mapped;
					f.SetValue(pair.Value, value);
				}
			}
			Engine.building = building;
			if (!building) Engine.Activated(copy, true);
			return (T)map[original];
		}

		static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			copy.active = source.active;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.SetParent(parent);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component added = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(added);
				map[c] = added;
			}
			foreach (Transform child in source.transform) Clone(child.gameObject, copy.transform, map);
			return copy;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool keep;
		Transform objectTransform;

		public GameObject(string name) {
			this.name = name;
			// Every GameObject here gets a RectTransform, whereas Unity gives a plain Transform
			// unless the object belongs to UI.
			objectTransform = new RectTransform();
			Attach(objectTransform);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return objectTransform; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Engine.Activated(this, !was);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			Attach(c);
			if (!Engine.building && activeInHierarchy) Engine.Wake(c);
			return c;
		}

		internal void Attach(Component c) {
			c.owner = this;
			components.Add(c);
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		public static GameObject Find(string name) {
			foreach (GameObject g in Engine.objects) {
				if (g.name == name && g.activeInHierarchy) return g;
			}
			return null;
		}

		// Calls the method on every MonoBehaviour of this object that has it.
		public void SendMessage(string methodName, object value = null) {
			bool received = false;
			foreach (Component c in components.ToArray()) {
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
				if (m == null || !(c is MonoBehaviour)) continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { ps[0].ParameterType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, ps[0].ParameterType) };
				Engine.Invoke(c, m, args);
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
	}

	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent { get { return parentTransform; } }

		public void SetParent(Transform newParent) {
			bool was = gameObject.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (!Engine.building && was != gameObject.activeInHierarchy) Engine.Activated(gameObject, !was);
		}

		/// <summary>
		/// Only the names of direct children match here, whereas Unity's FindChild also follows a
		/// path such as a/b.
		/// </summary>
		public Transform FindChild(string childName) {
			foreach (Transform t in children) {
				if (t.name == childName) return t;
			}
			return null;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class RectTransform : Transform {
	}

	public class MonoBehaviour : Component {
		internal bool awoken, enabledRan, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }

		// Calls the method by name, and runs what it returns when that is an IEnumerator.
		public Coroutine StartCoroutine(string methodName, object value = null) {
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			object result;
			try {
				result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			return result is IEnumerator ? Engine.StartRoutine(this, (IEnumerator)result, methodName) : null;
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in Engine.routines) {
				if (c.owner == this && c.name == methodName) c.done = true;
			}
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type); }
	}

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
