// Stand-in for Unity's message dispatch: finds message methods by name through reflection (private and inherited too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Methods of that name with at most one parameter, most derived first (engine base classes excluded).
		static MethodInfo[] Candidates(Type type, string name)
		{
			MethodInfo[] r;
			var key = (type, name);
			if (cache.TryGetValue(key, out r)) return r;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			return cache[key] = list.ToArray();
		}

		// argCount 1: prefer a method with one parameter; 0: prefer one without.
		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			MethodInfo other = null;
			foreach (var m in Candidates(type, name)) {
				if (m.GetParameters().Length == argCount) return m;
				if (other == null) other = m;
			}
			return other;
		}

		static void Invoke(Behaviour b, MethodInfo m, object value, bool startCoroutine)
		{
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) {
				// As Unity: a message without argument doesn't call a method that takes one; it logs an error.
				if (value == null) {
					Debug.LogError("Failed to call function " + m.Name + " of class " + b.GetType().Name + ": calling it with no parameters but the function requires 1");
					return;
				}
				if (!ps[0].ParameterType.IsInstanceOfType(value)) {
					Debug.LogError("Failed to call function " + m.Name + " of class " + b.GetType().Name + ": wrong argument type " + value.GetType().Name);
					return;
				}
				args = new[] { value };
			}
			try {
				var r = m.Invoke(b, args) as IEnumerator;
				var mb = b as MonoBehaviour;
				if (r != null && startCoroutine && mb != null) Coroutine.Start(mb, r, m.Name);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			}
		}

		// A frame/lifecycle message without argument (Start, Update, OnEnable ...).
		internal static bool Call(Behaviour b, string name)
		{
			var m = Find(b.GetType(), name, 0);
			if (m == null || m.GetParameters().Length != 0) return false;
			Invoke(b, m, null, name == "Start");
			return true;
		}

		// SendMessage on one active GameObject: every MonoBehaviour with such a method gets it (enabled or not).
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool got = false;
			foreach (var c in go.comps.ToArray()) {
				var b = c as MonoBehaviour;
				if (b == null || !Object.Alive(b)) continue;
				var m = Find(b.GetType(), name, value != null ? 1 : 0);
				if (m == null) continue;
				got = true;
				Invoke(b, m, value, true);
			}
			return got;
		}
	}
}
