// Stand-in for Unity's UnityEngine.GameObject: components, activation with Awake/OnEnable/OnDisable, tags, Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		[ThreadStatic] internal static GameObject adding;
		internal readonly List<Component> comps = new List<Component>();
		internal readonly bool asset;
		bool selfActive = true;
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (var t in components) AddComponent(t);
		}
		// asset: a template loaded by Resources; it is not in the scene and gets no messages.
		internal GameObject(string name, bool asset)
		{
			base.name = name;
			this.asset = asset;
			if (!asset) scene.Add(this);
			tr = (Transform)AddRaw(typeof(Transform));
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here. Unity only accepts layers in the range 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is stored, and CompareTag is a plain string comparison. Unity reports an
		/// error for a tag that is not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string t) { return tag == t; }
		public bool activeSelf { get { return selfActive; } }
		// active in the tree, ignoring whether this is an asset template
		internal bool activeInTree { get { return selfActive && (tr.parent == null || tr.parent.gameObject.activeInTree); } }
		public bool activeInHierarchy { get { return !asset && activeInTree; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		internal void SetActiveQuiet(bool v) { selfActive = v; }

		public void SetActive(bool value)
		{
			if (value == selfActive) return;
			bool was = activeInHierarchy;
			selfActive = value;
			bool now = activeInHierarchy;
			if (!was && now) Activated();
			else if (was && !now) Deactivated();
		}

		// This object's tree just became active: Awake (once) and OnEnable for each behaviour, parents first.
		internal void Activated()
		{
			foreach (var c in comps.ToArray()) {
				var b = c as Behaviour;
				if (b != null && Alive(b) && activeInHierarchy) b.Activate();
			}
			foreach (var ch in tr.children.ToArray())
				if (ch.gameObject.selfActive && activeInHierarchy) ch.gameObject.Activated();
		}

		internal void Deactivated()
		{
			foreach (var c in comps.ToArray()) {
				var b = c as Behaviour;
				if (b != null && Alive(b)) b.Deactivate();
			}
			foreach (var ch in tr.children.ToArray())
				if (ch.gameObject.selfActive) ch.gameObject.Deactivated();
		}

		internal Component AddRaw(Type t)
		{
			var prev = adding;
			adding = this;
			try {
				var c = (Component)Activator.CreateInstance(t, true);
				comps.Add(c);
				return c;
			} finally {
				adding = prev;
			}
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return tr;
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogError("AddComponent: can't add component of type " + type + " to " + name);
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			Component c;
			try {
				c = AddRaw(type);
			} catch (System.Reflection.TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			var b = c as Behaviour;
			if (b != null && activeInHierarchy) b.Activate();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (Alive(c) && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return Gather(type, false, false); }
		public T[] GetComponents<T>() { return (T[])(object)Gather(typeof(T), false, false); }
		public Component GetComponentInChildren(Type type)
		{
			var a = Gather(type, true, false);
			return a.Length > 0 ? a[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Gather(type, true, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return (T[])(object)Gather(typeof(T), true, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return (T[])(object)Gather(typeof(T), true, includeInactive); }

		// Components of a type (array of that exact type), on this object and (deep) its active descendants.
		internal Component[] Gather(Type type, bool deep, bool includeInactive)
		{
			var found = new List<Component>();
			if (!deep) {
				foreach (var c in comps) if (Alive(c) && type.IsInstanceOfType(c)) found.Add(c);
			} else {
				foreach (var t in tr.Descendants()) {
					if (!includeInactive && !t.gameObject.activeInTree) continue;
					foreach (var c in t.gameObject.comps) if (Alive(c) && type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			// For an interface type the array is a Component[]. The generic GetComponents<T> and
			// GetComponentsInChildren<T> then fail their cast with InvalidCastException, while
			// Unity returns interface-typed arrays.
			var arr = (Component[])Array.CreateInstance(type.IsInterface ? typeof(Component) : type, found.Count);
			found.CopyTo(arr);
			return arr;
		}

		// An active object by name, or by a path of names from a root object ("A/B").
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var go in scene.ToArray()) {
				if (!go.activeInHierarchy || go.name != parts[0] || (parts.Length > 1 && go.tr.parent != null)) continue;
				var t = parts.Length > 1 ? go.tr.Find(parts[1]) : go.tr;
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var found = new List<GameObject>();
			foreach (var go in scene) if (Alive(go) && go.activeInHierarchy && go.tag == tag) found.Add(go);
			return found.ToArray();
		}
		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, method, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void SendMessageUpwards(string method) { SendMessageUpwards(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string method, object value) { SendMessageUpwards(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string method, SendMessageOptions options) { SendMessageUpwards(method, null, options); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions options)
		{
			bool got = false;
			for (var t = tr; t != null; t = t.parent) got |= Messages.Send(t.gameObject, method, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, object value) { BroadcastMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options)
		{
			bool got = false;
			foreach (var t in tr.Descendants()) got |= Messages.Send(t.gameObject, method, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + method + " has no receiver!");
		}

		// Behaviours get OnDisable, then children and components are destroyed (OnDestroy), then the object leaves its parent.
		internal bool destroying;
		internal override void DestroyNow()
		{
			if (destroyed || destroying) return;
			destroying = true;
			if (activeInHierarchy) Deactivated();
			foreach (var ch in tr.children.ToArray()) ch.gameObject.DestroyNow();
			// As in Unity, every behaviour gets OnDestroy while its siblings can still be found; then they all go.
			foreach (var c in comps.ToArray()) if (c is Behaviour) ((Behaviour)c).Destroying();
			foreach (var c in comps.ToArray()) c.DestroyNow();
			if (tr.parent != null) tr.parent.children.Remove(tr);
			destroyed = true;
			scene.Remove(this);
		}
	}
}
