// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject). There is no Java runtime
// here: a class reaches the stand-in registered under its Java name, and any other class gives
// default values.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class AndroidJavaObject : IDisposable {
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type> {
			{ AndroidStandIn.BillingPlugin.JavaName, typeof(AndroidStandIn.BillingPlugin) },
		};
		readonly string className;
		readonly Type standIn;

		public AndroidJavaClass(string className) {
			this.className = className;
			classes.TryGetValue(className, out standIn);
		}

		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }

		public T CallStatic<T>(string methodName, params object[] args) {
			object result = Invoke(methodName, args);
			return result is T ? (T)result : default(T);
		}

		object Invoke(string methodName, object[] args) {
			MethodInfo m = standIn == null ? null : standIn.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
			if (m == null) {
				Debug.Log("AndroidJavaClass " + className + "." + methodName + ": no Java runtime here");
				return null;
			}
			return m.Invoke(null, args);
		}
	}
}

namespace AndroidStandIn {

	// The Java side's way back into the game: the message reaches the object's method in the next frame.
	public static class UnityPlayer {
		public static void UnitySendMessage(string gameObjectName, string methodName, string message) {
			UnityEngine.Engine.messages.Add(() => {
				UnityEngine.GameObject g = UnityEngine.GameObject.Find(gameObjectName);
				if (g != null) g.SendMessage(methodName, message);
			});
		}
	}
}
