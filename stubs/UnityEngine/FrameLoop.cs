// Stand-in for Unity's player loop: the player and the tests step frames at a fixed time step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Per frame: Start (before a behaviour's first Update), FixedUpdate (per fixed step), Update, coroutines, LateUpdate,
	// OnGUI, WaitForEndOfFrame coroutines, deferred Destroy; then input is cleared. Awake/OnEnable happen at
	// AddComponent/activation. Frame messages reach enabled behaviours on active objects only.
	public static class FrameLoop
	{
		public static float StepSeconds = 1f / 30f;
		public static bool QuitRequested { get; set; }
		static bool quitSent;
		static double fixedDone;

		static List<Behaviour> Live(bool started)
		{
			var list = new List<Behaviour>();
			foreach (var go in GameObject.scene.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.comps) {
					var b = c as Behaviour;
					if (b != null && b.live && b.started == started && !b.destroyed) list.Add(b);
				}
			}
			return list;
		}

		static void Send(string message)
		{
			foreach (var b in Live(true))
				if (b.live && !b.destroyed) Messages.Call(b, message);
		}

		public static void Step()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = StepSeconds;
			Time.deltaTime = StepSeconds * Time.timeScale;
			Time.real += StepSeconds;
			Time.now += Time.deltaTime;
			foreach (var b in Live(false))
				if (b.live && !b.started && !b.destroyed) {
					b.started = true;
					Messages.Call(b, "Start");
				}
			float dt = Time.deltaTime;
			Time.deltaTime = Time.fixedDeltaTime;
			while (Time.fixedDeltaTime > 0 && fixedDone + Time.fixedDeltaTime <= Time.now + 1e-6) {
				fixedDone += Time.fixedDeltaTime;
				Time.fixedTime = (float)fixedDone;
				Send("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			Send("Update");
			Coroutine.ResumeFrame();
			Send("LateUpdate");
			GUI.BeginFrame();
			try {
				Send("OnGUI");
			} finally {
				GUI.EndFrame();
			}
			Coroutine.ResumeEndOfFrame();
			Object.FlushDestroys();
			if (QuitRequested && !quitSent) {
				quitSent = true;
				Send("OnApplicationQuit");
			}
			Input.EndFrame();
			Application.KeepExceptionHandlerLast();
		}

		// Steps until that much loop time (unscaled) has passed, or until Application.Quit.
		public static void Run(float seconds)
		{
			double end = Time.real + seconds - 1e-6;
			while (Time.real < end && !QuitRequested) Step();
		}

		// Destroys every object and resets the clock, input, prefs cache and GUI clicks (for tests).
		public static void Reset()
		{
			for (int i = 0; i < 3 && GameObject.scene.Count > 0; i++) // OnDestroy may create objects
				foreach (var go in GameObject.scene.ToArray())
					if (go.transform.parent == null) Object.DestroyImmediate(go);
			foreach (var go in Resources.LoadedPrefabs()) go.DestroyNow();
			GameObject.scene.Clear();
			Resources.Clear();
			Coroutine.running.Clear();
			Object.pendingDestroy.Clear();
			Time.Reset();
			fixedDone = 0;
			Input.Reset();
			PlayerPrefs.Reset();
			GUI.Reset();
			QuitRequested = quitSent = false;
		}
	}
}
