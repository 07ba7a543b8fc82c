/*
 * Holds a completion callback that receives the task itself and an error callback that receives an
 * NMError; both are fixed at construction.
 */
using UnityEngine;
using com.next.errors;
using System;

namespace com.next.threading
{
	public class NMTask
	{
		public NMTask (Action<NMTask> onFinish, Action<NMError> onError)
		{
			this.OnFinishDelegateMethod = onFinish;
			this.OnErrorDelegateMethod = onError;
		}

		public Action<NMTask> OnFinishDelegateMethod{get; private set;}
		public Action<NMError> OnErrorDelegateMethod{get; private set;}
	}
}
