/*
 * Singleton that runs queued IBackgroundAction items on one background thread. Init prepares
 * NMDispatcher before starting the thread, because actions send their completions there.
 * EnqueueAction adds work under a lock on the queue, and loop takes one item per pass. Reset stops
 * the thread, clears the queue and restarts.
 */
using System.Threading;
using com.next.utils;
using System.Collections.Generic;
using System;

namespace com.next.threading
{
		public class BackgroundActionManager : MonoSingleton<BackgroundActionManager>
		{
				private Thread thread;
				/// <summary>
				/// Marked volatile so the worker thread sees the stop flag when another thread sets
				/// it.
				/// </summary>
				private volatile bool threadRunning;
				private Queue<IBackgroundAction> queue = new Queue<IBackgroundAction>();

				public void Initialize ()
				{

				}

				protected override void Init ()
				{
						NMDispatcher.Instance.Initialize ();
						startExecution ();
				}

				public void EnqueueAction (IBackgroundAction bAction)
				{

						// While the manager is stopped, the action is dropped with a warning
						// rather than kept for later.
						if (threadRunning) {
								lock (this.queue) {
										queue.Enqueue (bAction);
								}
						} else {
								TBLog.LogWarning ("Action not enqueued because the Background action manager is stopped!");
						}
				}

				public void Reset ()
				{
						stopExecution ();
						startExecution ();
				}

				private void startExecution ()
				{
						if (!threadRunning) {
								threadRunning = true;
								thread = new Thread (loop);
								thread.IsBackground = true;
								thread.Start ();
						} else {
								TBLog.LogWarning ("The BackgroundActionManager is allready started!");
						}
				}

				private void stopExecution ()
				{
						if (threadRunning) {
								threadRunning = false;
								// Join waits for the current action and the sleep to end, so the
								// queue is cleared only after the worker has exited.
								thread.Join ();
								lock (this.queue) {
										queue.Clear ();
								}
						} else {
								TBLog.LogWarning ("The BackgroundActionManager is allready stopped!");
						}
				}

				private void loop ()
				{
						while (threadRunning) {
								if (queue.Count > 0) {
										IBackgroundAction action = null;
										lock (this.queue) {
												if (queue.Count > 0) {
														action = queue.Dequeue ();
												}
										}
										if (action != null) {
			                                            // An action that throws is logged, and the loop
			                                            // carries on with the next one.
			                                            try{
															action.Execute ();
			                                            } catch (Exception ex){
			                                                UnityEngine.Debug.LogException(ex);
			                                            }
										}
								}
								// The thread sleeps after every pass, so even a full queue runs at
								// most one action per 100 ms, about ten per second.
								Thread.Sleep (100);
						}
				}
		}
}
