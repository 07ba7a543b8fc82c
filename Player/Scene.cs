using com.next.errors;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// What the app's Unity scene holds, built in code with its inspector references set
	/// (engine scenes are not written).
	/// </summary>
	public static class Scene
	{
		public static void Build()
		{
			new GameObject("NMExceptionHandler").AddComponent<NMExceptionHandler>();
		}
	}
}
