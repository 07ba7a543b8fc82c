// Stand-in for Unity's UnityEngine.MonoBehaviour: the base of the project's scripts, with coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.Find(GetType(), methodName, value != null ? 1 : 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			return Coroutine.Start(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(string methodName) { Coroutine.StopAll(this, methodName); }
		public void StopAllCoroutines() { Coroutine.StopAll(this, null); }

		public static void print(object message) { Debug.Log(message); }
	}
}
