/*
 * Base platform implementation whose default Initialize logs and returns an empty string, which
 * Fabric treats as no kits. Make always returns the Android implementation.
 */
using UnityEngine;

using Fabric.Internal.Runtime;

namespace Fabric.Runtime.Internal{
	internal class Impl{
		protected const string Name = "Fabric";

		public Impl(){
			
		}
		//現在Android
		public static Impl Make()
		{
			return new AndroidImpl();
		}

		public virtual string Initialize()
		{
			global::Fabric.Internal.Runtime.Utils.Log(Impl.Name, "Method Initialize () is unimplemented on this platform");
			return string.Empty;
		}
	}
}
