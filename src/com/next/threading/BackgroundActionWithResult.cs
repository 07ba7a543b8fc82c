/*
 * Background work item that produces a value. Execute runs the function on the calling thread,
 * then queues an NMMessage so that NMDispatcher later passes the result to the callback during its
 * Update.
 */
using System;
using com.next.utils;
using com.next.errors;

namespace com.next.threading
{
    public class BackgroundActionWithResult<T> : IBackgroundAction 
    {
        private Func<T> functionToExecute;
        private Action<T> onFunctionExecutionDone;

        public BackgroundActionWithResult(Func<T> functionToExecute, Action<T> onFunctionExecutionDone) 
        {            
            this.functionToExecute = functionToExecute;
            this.onFunctionExecutionDone = onFunctionExecutionDone;
        }

        public void Execute() 
        {
            if (functionToExecute != null)
            {
                T result = functionToExecute();

                if (onFunctionExecutionDone != null) 
                {
                    // ConvertAction wraps the typed callback as an Action<object> that casts its
                    // argument back to T. The tag string is the Meta that the dispatcher's debug
                    // timing log prints.
                    MonoSingleton<NMDispatcher>.RawInstance.Dispatch(new NMMessage(NMMessage.ConvertAction(onFunctionExecutionDone),
                        result, "BackgroundActionWithResult"));
                }
            }
        }

    }
}
