// Stand-in for Unity's UnityEngine.Coroutine, plus the scheduler that resumes coroutines in the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		readonly Behaviour owner;
		readonly string method;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>(); // a yielded IEnumerator runs nested on top
		object wait;      // what the top routine yielded last
		int waitFrame;    // frame in which it yielded
		double waitUntil; // game time for WaitForSeconds
		bool done;
		List<Coroutine> waiters;

		Coroutine(Behaviour owner, IEnumerator routine, string method)
		{
			this.owner = owner;
			this.method = method;
			stack.Push(routine);
		}

		// Runs synchronously up to the first yield.
		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null) {
				Debug.LogError("Coroutine couldn't be started: the routine is null.");
				return null;
			}
			if (!mb.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(mb, routine, method);
			running.Add(co);
			co.Advance();
			return co;
		}

		internal static void StopAll(Behaviour owner, string method)
		{
			foreach (var co in running.ToArray())
				if (co.owner == (object)owner && (method == null || co.method == method)) co.Finish(false);
		}

		void Advance()
		{
			while (!done) {
				var it = stack.Peek();
				bool more;
				try {
					more = it.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					Finish(true);
					return;
				}
				if (done) return;
				if (!more) {
					stack.Pop();
					if (stack.Count == 0) {
						Finish(true);
						return;
					}
					continue;
				}
				var y = it.Current;
				if (y is IEnumerator) {
					stack.Push((IEnumerator)y);
					continue;
				}
				var inner = y as Coroutine;
				if (inner != null) {
					if (inner.done) continue;
					(inner.waiters ?? (inner.waiters = new List<Coroutine>())).Add(this);
				}
				wait = y;
				waitFrame = Time.frameCount + (inEndOfFrame && y is WaitForEndOfFrame ? 1 : 0);
				var ws = y as WaitForSeconds;
				if (ws != null) waitUntil = Time.now + ws.seconds;
				return;
			}
		}

		void Finish(bool wake)
		{
			if (done) return;
			done = true;
			running.Remove(this);
			if (!wake || waiters == null) return;
			foreach (var w in waiters)
				if (!w.done && w.wait == this) {
					w.wait = null;
					w.Advance();
				}
		}

		bool Ready()
		{
			if (waitFrame >= Time.frameCount || wait is WaitForEndOfFrame || wait is Coroutine) return false;
			if (wait is WaitForSeconds) return Time.now + 1e-6 >= waitUntil;
			var www = wait as WWW;
			if (www != null) return www.isDone;
			return true;
		}

		/// <summary>
		/// OwnerGone is only checked during a resume pass, so a coroutine whose object is
		/// deactivated and then reactivated before that pass keeps running. Unity stops an object's
		/// coroutines as soon as the object is deactivated.
		/// </summary>
		bool OwnerGone { get { return !Object.Alive(owner) || !owner.gameObject.activeInHierarchy; } }

		// After Update: resume what waits for null, WaitForSeconds, WWW (or anything else) from an earlier frame.
		internal static void ResumeFrame()
		{
			foreach (var co in running.ToArray()) {
				if (co.done) continue;
				if (co.OwnerGone) co.Finish(false);
				else if (co.Ready()) {
					co.wait = null;
					co.Advance();
				}
			}
		}

		static bool inEndOfFrame;
		internal static void ResumeEndOfFrame()
		{
			inEndOfFrame = true;
			foreach (var co in running.ToArray()) {
				if (co.done || !(co.wait is WaitForEndOfFrame) || co.waitFrame > Time.frameCount) continue;
				if (co.OwnerGone) co.Finish(false);
				else {
					co.wait = null;
					co.Advance();
				}
			}
			inEndOfFrame = false;
		}
	}
}
