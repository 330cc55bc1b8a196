/*
 * Writes a debug-level message to the Android system log, tagged with the kit name.
 */
using UnityEngine;
using Fabric.Runtime;

namespace Fabric.Internal.Runtime {
	public static class Utils {
		public static void Log(string kit, string message){
			AndroidJavaClass log = new AndroidJavaClass("android.util.Log");
			log.CallStatic<int> ("d",new object[]{kit,message});
		}
	}
}
