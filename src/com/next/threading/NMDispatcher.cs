/*
 * Main-thread end of the threading helpers. Other threads call Dispatch to enqueue either a plain
 * Action or an NMMessage, and each queue is guarded by locking on itself. Update drains the queues
 * one item at a time: each frame it runs at most one message and then at most one action, so five
 * queued messages take five frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.next.errors;
using com.next.utils;
using System.Diagnostics;

namespace com.next.threading
{
    public class NMDispatcher : MonoSingleton<NMDispatcher>
    {
        /// <summary>
        /// When true, each message's callbacks are timed and slow ones are logged.
        /// </summary>
        public bool EnableDebug = false;
        private Queue<Action> _actionQueue = new Queue<Action> ();
        private Queue<NMMessage> _messageQueue = new Queue<NMMessage>();
        private Stopwatch stopwatch = new Stopwatch ();

        /// <summary>
        /// A message whose callbacks take longer than this many milliseconds is logged. The check
        /// only runs while EnableDebug is set.
        /// </summary>
        public long DispatchDetectionTimeThresholdInMilliseconds = 100;

        public void Initialize(){

        }

        private void Update()
        {
            DispatchNextMessage();
            DispatchNextAction ();
        }

        public void Dispatch(NMMessage message)
        {
            lock (this._messageQueue)
            {

                    // Null messages are dropped here. Null actions, by contrast, are queued and
                    // skipped when they are dequeued.
                    if (message != null) {
                            _messageQueue.Enqueue (message);
                    }
            }
        }

        public void Dispatch(Action action){
                lock (this._actionQueue)
                {
                    _actionQueue.Enqueue(action);
                }
        }

        private void DispatchNextMessage(){



            // The unlocked count only skips the lock when the queue is empty. The count is tested
            // again under the lock before dequeuing.
            if (_messageQueue.Count > 0) {
            lock (this._messageQueue)
                {
                    if ( _messageQueue.Count > 0) {
                        NMMessage message = _messageQueue.Dequeue();


                        if (this.EnableDebug) {
                            this.stopwatch.Reset ();
                            this.stopwatch.Start ();
                        }

                        // Runs the main delegate with its input, then the completion delegate with
                        // its own input; a null delegate is skipped. Both run while the message
                        // queue is locked, so a Dispatch(NMMessage) call from another thread waits
                        // until they return.
                        if(message.DelegateMethod != null){ 
                            message.DelegateMethod.Invoke(message.DelegateMethodInput);
                        }
                    
                        if(message.DispatchingDoneMethod != null){
                            message.DispatchingDoneMethod.Invoke(message.DispatchingDoneInput);
                        }

                        if (this.EnableDebug) {
                            stopwatch.Stop ();
                            // For example, with the default threshold of 100, a message that takes
                            // 140 ms logs its Meta together with 140.
                            if (stopwatch.ElapsedMilliseconds > DispatchDetectionTimeThresholdInMilliseconds) {
                                UnityEngine.Debug.Log (">>>>> Dispatcher: dispatching message: " + message.Meta 
                                    + " took: " + stopwatch.ElapsedMilliseconds + " ms");
                            }
                        }

                    }
                }


            }

        }

        private void DispatchNextAction(){
                if(_actionQueue.Count > 0){
                        lock(this._actionQueue){
                                if(_actionQueue.Count > 0){
                                        Action action = _actionQueue.Dequeue();
                                        if(action != null)
                                        {
                                                action.Invoke();
                                        }
                                }
                        }
                }
        }
    }
}
