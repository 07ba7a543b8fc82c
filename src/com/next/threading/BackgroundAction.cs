/*
 * Work item for the BackgroundActionManager thread. Execute runs the action on the calling thread,
 * then hands the completion callback to NMDispatcher, which runs it later from its Update.
 */
using System;
using com.next.utils;

namespace com.next.threading {
    public class BackgroundAction : IBackgroundAction {
        private Action actionToExecute;    
        private Action onActionExecutionFinished;

        public BackgroundAction(Action actionToExecute, Action onActionExecutionFinished) {
            this.actionToExecute = actionToExecute;        
            this.onActionExecutionFinished = onActionExecutionFinished;
        }

        public void Execute() {
            // If the action is null, Execute does nothing, so the completion callback is skipped
            // as well.
            if (actionToExecute != null) {
                actionToExecute();
                if (onActionExecutionFinished != null) {
                    MonoSingleton<NMDispatcher>.RawInstance.Dispatch(onActionExecutionFinished);
                }
            }
        }
    }
}
