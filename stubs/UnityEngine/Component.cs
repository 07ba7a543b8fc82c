// Stand-in for Unity's UnityEngine.Component: a part of a GameObject, with GetComponent shortcuts and messages.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		readonly GameObject go;

		public Component() { go = GameObject.adding; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go != null ? go.transform : null; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		/// <summary>
		/// Any string is compared as it is in this stub, while Unity reports an error for a tag not
		/// defined in the project.
		/// </summary>
		public bool CompareTag(string t) { return go.tag == t; }
		public bool active { get { return go.activeInHierarchy; } set { go.SetActive(value); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string method) { go.SendMessage(method); }
		public void SendMessage(string method, object value) { go.SendMessage(method, value); }
		public void SendMessage(string method, SendMessageOptions options) { go.SendMessage(method, options); }
		public void SendMessage(string method, object value, SendMessageOptions options) { go.SendMessage(method, value, options); }
		public void SendMessageUpwards(string method) { go.SendMessageUpwards(method); }
		public void SendMessageUpwards(string method, object value) { go.SendMessageUpwards(method, value); }
		public void SendMessageUpwards(string method, SendMessageOptions options) { go.SendMessageUpwards(method, options); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions options) { go.SendMessageUpwards(method, value, options); }
		public void BroadcastMessage(string method) { go.BroadcastMessage(method); }
		public void BroadcastMessage(string method, object value) { go.BroadcastMessage(method, value); }
		public void BroadcastMessage(string method, SendMessageOptions options) { go.BroadcastMessage(method, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options) { go.BroadcastMessage(method, value, options); }

		// Destroying a lone component removes it from its GameObject (the Transform only goes with its GameObject).
		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform && !go.destroying) {
				Debug.LogError("Can't destroy Transform component of '" + go.name + "'.");
				return;
			}
			var b = this as Behaviour;
			if (b != null && !go.destroying) b.Destroying();
			destroyed = true;
			if (!go.destroying) go.comps.Remove(this);
		}
	}
}
