using UnityEngine;

namespace com.next.utils {
	/// <summary>
	/// Per-type single instance; T must be the deriving class itself, so each subclass gets its own
	/// static instance field.
	/// </summary>
	public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		private static T m_Instance;
		private bool initialized;
		public static T RawInstance {
			get { return m_Instance; }
		}
		public static T Instance {
			get {
				if (m_Instance == null)
				{
					// Adding the component runs Awake, which already registers it and calls Init;
					// the flag check below keeps Init from running a second time.
					m_Instance = new GameObject("Singleton Instance: " + typeof(T), typeof(T)).GetComponent<T>();
					
					if (m_Instance == null)
					{
						TBLog.LogError("MonoSingleton: Problem during the creation of " + typeof(T));
					}
					
					if (!((MonoSingleton<T>)m_Instance).initialized)
					{
						m_Instance.Init();
					}
				}
				
				return m_Instance;
			}
		}
		
		void Awake () 
		{
			if (m_Instance == null)
			{
				SetThisAsInstance();
			}
			else
			{
				// Destroy the old instance, take its place and report the duplicate
				// It's ok to destroy old instances, because Awake only gets called the first time a GameObject's scene is loaded.
				DestroyInstance();
				SetThisAsInstance();
				// The newer component is already the instance when this throws, so the exception
				// only reports the duplicate.
				throw new System.Exception("Duplicate Singleton of type " + this.GetType().Name + " at " + this.gameObject.name);
			}
		}
		
		private void SetThisAsInstance() {
			m_Instance = (object)this as T;
			m_Instance.Init();
			initialized = true;
		}

		void OnApplicationQuit() 
		{
			// release reference on exit
			DestroyInstance();
		}

		#region Destruction Methods
		void OnDestroy() 
		{
			// only exec destructor when scene runs
			// see: http://answers.unity3d.com/questions/212673/making-destructors-work-as-expected.html
			Unload();

			// Only the registered instance clears the static field, so destroying a replaced
			// duplicate leaves the current instance alone.
			if (m_Instance == this)
			{
				m_Instance = null;
			}
		}
		
		// this should only be called by the owner (which might be another singleton!)
		public void DestroyInstance() {
			if (m_Instance != null)
			{
				DestroyImmediate(m_Instance.gameObject);
				m_Instance = null;
			}
		}
		#endregion


		#region Init and Unload
		protected virtual void Init() {}
		protected virtual void Unload() {}
		#endregion
	}
}
