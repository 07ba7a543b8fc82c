// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled; it receives the frame loop's messages.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledField = true;
		internal bool awoken, started, live; // live: OnEnable sent (active and enabled), no OnDisable since

		public bool enabled {
			get { return enabledField; }
			set {
				if (value == enabledField) return;
				enabledField = value;
				if (value && awoken && !live && gameObject.activeInHierarchy) {
					live = true;
					Messages.Call(this, "OnEnable");
				} else if (!value && live) {
					live = false;
					Messages.Call(this, "OnDisable");
				}
			}
		}
		public bool isActiveAndEnabled { get { return live; } }

		internal void Activate()
		{
			if (!awoken) {
				awoken = true;
				Messages.Call(this, "Awake");
			}
			if (enabledField && !live && Alive(this) && gameObject.activeInHierarchy) {
				live = true;
				Messages.Call(this, "OnEnable");
			}
		}

		internal void Deactivate()
		{
			if (live) {
				live = false;
				Messages.Call(this, "OnDisable");
			}
			Coroutine.StopAll(this, null);
		}

		internal void Destroying()
		{
			Deactivate();
			if (awoken) Messages.Call(this, "OnDestroy");
			Coroutine.StopAll(this, null);
		}
	}
}
