/*
 * Starts Fabric kit setup as soon as this component wakes.
 */
using UnityEngine;
using Fabric.Runtime;

namespace Fabric.Internal
{
	public class FabricInit : MonoBehaviour
	{
		void Awake()
		{
			Fabric.Runtime.Fabric.Initialize();
		}
	}
}
