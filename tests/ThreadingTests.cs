/*
 * These tests cover NMDispatcher, which runs work queued from other threads on the frames of the
 * main thread; BackgroundActionManager, which runs work on another thread and its completion back
 * on a frame; and UnityTimer. Each test drives frames itself with FrameLoop.Step or RunUntil, and
 * those frames are the only place queued callbacks run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.next.threading;
using com.next.utils;
using Xunit;

namespace Tests
{
	/// <summary>Dispatcher, background actions, timer.</summary>
	public class ThreadingTests : Frames
	{
		[Fact]
		public void DispatcherRunsOneQueuedActionAndOneMessagePerFrameOnTheMainThread()
		{
			List<string> ran = new List<string>();
			int mainThread = Thread.CurrentThread.ManagedThreadId;
			Thread worker = new Thread(() => {
				NMDispatcher.Instance.Dispatch(() => ran.Add("a" + (Thread.CurrentThread.ManagedThreadId == mainThread)));
				NMDispatcher.Instance.Dispatch((Action)null);
				NMDispatcher.Instance.Dispatch(() => ran.Add("b"));
				NMDispatcher.Instance.Dispatch(new NMMessage(o => ran.Add("m" + o), 7, o => ran.Add("done"), null, "test"));
			});
			NMDispatcher.Instance.Initialize();
			worker.Start();
			worker.Join();
			// After one frame, the message and its completion have run, followed by the first
			// action, which ran on the main thread.
			UnityEngine.FrameLoop.Step();
			Assert.Equal(new[] { "m7", "done", "aTrue" }, ran);
			UnityEngine.FrameLoop.Step();
			UnityEngine.FrameLoop.Step();
			// The null dispatch adds nothing to the list, and "b" has run within the next two
			// frames.
			Assert.Equal(new[] { "m7", "done", "aTrue", "b" }, ran);
		}

		[Fact]
		public void BackgroundActionsRunOffTheMainThreadAndReportBackOnIt()
		{
			int mainThread = Thread.CurrentThread.ManagedThreadId;
			int workThread = 0, doneThread = 0, result = 0;
			BackgroundActionManager.Instance.EnqueueAction(new BackgroundAction(() => workThread = Thread.CurrentThread.ManagedThreadId, () => doneThread = Thread.CurrentThread.ManagedThreadId));
			BackgroundActionManager.Instance.EnqueueAction(new BackgroundActionWithResult<int>(() => 6 * 7, r => result = r));
			Assert.True(RunUntil(() => doneThread != 0 && result != 0));
			Assert.NotEqual(mainThread, workThread);
			Assert.Equal(mainThread, doneThread);
			Assert.Equal(42, result);
		}

		[Fact]
		public void AFailingActionPostsNoCompletionAndTheNextActionStillRuns()
		{
			bool failedDone = false, nextDone = false;
			// The work throws, so its completion is never posted, yet the queue goes on to the
			// next action.
			BackgroundActionManager.Instance.EnqueueAction(new BackgroundAction(() => { throw new InvalidOperationException("boom"); }, () => failedDone = true));
			BackgroundActionManager.Instance.EnqueueAction(new BackgroundAction(() => { }, () => nextDone = true));
			Assert.True(RunUntil(() => nextDone));
			Assert.False(failedDone);
		}

		[Fact]
		public void EnqueueingWhileALongActionRunsDoesNotWaitForIt()
		{
			ManualResetEventSlim started = new ManualResetEventSlim(), enqueued = new ManualResetEventSlim();
			bool waitedOut = false, nextDone = false;
			// The first action blocks for up to 2 s on enqueued. If the second EnqueueAction
			// waited for it, enqueued would never be set in time, and waitedOut would become true.
			BackgroundActionManager.Instance.EnqueueAction(new BackgroundAction(() => { started.Set(); waitedOut = !enqueued.Wait(2000); }, null));
			Assert.True(started.Wait(2000));
			BackgroundActionManager.Instance.EnqueueAction(new BackgroundAction(() => { }, () => nextDone = true));
			enqueued.Set();
			Assert.True(RunUntil(() => nextDone));
			Assert.False(waitedOut);
		}

		[Fact]
		public void TimerFiresAfterItsIntervalAndNotWhenStopped()
		{
			UnityTimer timer = new UnityEngine.GameObject("timer").AddComponent<UnityTimer>();
			int fired = 0;
			timer.IntervalInSeconds = 0.05f;
			timer.Elapsed = () => fired++;
			timer.StartTimer();
			Assert.True(RunUntil(() => fired == 1));
			timer.StopTimer();
			// The sleep lasts two of the 0.05 s intervals before the frame, so a timer that was
			// still running would be due to fire again.
			Thread.Sleep(100);
			UnityEngine.FrameLoop.Step();
			Assert.Equal(1, fired);
		}
	}
}
