// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: the "Java" class of a name is the C# class of the same full name
// (stubs/Android); calls are reached by reflection.
using System;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Maps a Java class name to the C# type of the same full name, looked up in loaded assemblies
	/// and then an assembly named Android. Calls reach that type's public methods by reflection,
	/// with IConvertible arguments converted. An unknown class or method throws an exception whose
	/// message names the Java error.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		internal Type type;
		internal object instance;
		string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			Bind(className);
			if (type != null) instance = Activator.CreateInstance(type, args ?? new object[0]);
		}

		internal AndroidJavaObject(object instance, string className)
		{
			this.instance = instance;
			this.className = className;
			type = instance.GetType();
		}

		protected AndroidJavaObject() { }

		internal void Bind(string name)
		{
			className = name;
			type = Find(name);
			if (type == null) throw new Exception("java.lang.ClassNotFoundException: " + name);
		}

		static Type Find(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			try { return Assembly.Load("Android").GetType(name); }
			catch (Exception) { return null; }
		}

		// Calls the public method of that name whose parameters take the arguments (numbers converted as Java would).
		object Invoke(string methodName, bool isStatic, object[] args)
		{
			args = args ?? new object[0];
			if (type == null) return null;
			BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in type.GetMethods(flags))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name != methodName || ps.Length != args.Length) continue;
				object[] converted = new object[args.Length];
				bool fits = true;
				for (int i = 0; i < args.Length && fits; i++)
				{
					Type pt = ps[i].ParameterType;
					if (args[i] == null || pt.IsInstanceOfType(args[i])) converted[i] = args[i];
					else if (args[i] is IConvertible && typeof(IConvertible).IsAssignableFrom(pt)) converted[i] = Convert.ChangeType(args[i], pt);
					else fits = false;
				}
				if (!fits) continue;
				try { return m.Invoke(isStatic ? null : instance, converted); }
				catch (TargetInvocationException e) { throw e.InnerException; }
			}
			throw new Exception("java.lang.NoSuchMethodError: " + className + "." + methodName);
		}

		static T Result<T>(object value)
		{
			if (value == null) return default(T);
			if (value is T) return (T)value;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value, value.GetType().FullName);
			return (T)Convert.ChangeType(value, typeof(T));
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
		public T Call<T>(string methodName, params object[] args) { return Result<T>(Invoke(methodName, false, args)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, true, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Invoke(methodName, true, args)); }
		/// <summary>
		/// Releases nothing here, whereas Unity's Dispose frees the underlying Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { Bind(className); }
	}
}
