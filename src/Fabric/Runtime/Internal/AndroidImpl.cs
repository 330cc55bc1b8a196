/*
 * Android implementation that asks the Java FabricInitializer class for the kit list string that
 * Fabric.Initialize parses.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Fabric.Runtime.Internal
{
	class AndroidImpl : Impl
	{


		private static readonly AndroidJavaClass FabricInitializer =
			new AndroidJavaClass("io.fabric.unity.android.FabricInitializer");

		public AndroidImpl ()
		{
		}

		public override string Initialize()
		{
			return FabricInitializer.CallStatic<string> ("JNI_InitializeFabric");
		}
	}
}
