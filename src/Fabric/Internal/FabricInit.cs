using UnityEngine;
using Fabric.Runtime;

namespace Fabric.Internal
{
	public class FabricInit : MonoBehaviour
	{
	}
}
