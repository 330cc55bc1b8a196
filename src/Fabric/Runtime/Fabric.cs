/*
 * Runs each kit's setup method named by the platform implementation, which returns a
 * comma-separated list of type and method names. Each entry is split at its last dot and the type
 * is found by name. An instance is then made, through CreateInstance for ScriptableObject types,
 * and the static method is invoked. Entries whose type or method cannot be found are skipped.
 */
using Fabric.Runtime.Internal;

namespace Fabric.Runtime
{
	using System;
	using System.Reflection;

	public class Fabric
	{
		private static readonly Impl impl;

		static Fabric()
		{
			Fabric.impl = Impl.Make();
		}

		public static void Initialize()
		{
			string kit = Fabric.impl.Initialize();
			if (String.IsNullOrEmpty(kit))
			{
				return;
			}

			string[] kits = kit.Split(',');
			foreach (string kitMethod in kits)
			{
				Fabric.Initialize(kitMethod);
			}
		}

		internal static void Initialize(string kitMethod)
		{
			// For A.B.Kit.Init the type is A.B.Kit and the method is Init. An entry with no dot
			// gives -1, and Substring throws.
			int lastIndex = kitMethod.LastIndexOf('.');
			string kitType = kitMethod.Substring(0, lastIndex);
			string methodName = kitMethod.Substring(lastIndex + 1);

			Type type = Type.GetType(kitType);
			if (type == null)
			{
				return;
			}

			MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			if (method == null)
			{
				return;
			}

			object kit = typeof(UnityEngine.ScriptableObject).IsAssignableFrom(type) ?
				UnityEngine.ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type);
			if (kit == null)
			{
				return;
			}

			method.Invoke(kit, new object[0]);
		}
	}
}
