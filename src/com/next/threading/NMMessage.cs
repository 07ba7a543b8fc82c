/*
 * Carries work handed to NMDispatcher: a delegate with its input, an optional completion delegate
 * with its own input, and a Meta label used in the dispatcher's timing log. Both constructors go
 * through init, and the shorter one leaves the completion pair null. Values are set once and
 * exposed through read-only properties.
 */
using UnityEngine;
using System;
using com.next.utils;
using com.next.errors;

namespace com.next.threading
{
	public class NMMessage
	{
		private Action<System.Object> _delegateMethod;
		private System.Object _delegateMethodInput;
		private Action<System.Object> _dispatchingDone;
		private System.Object _dispatchingDoneInput;
		public string Meta;
		public NMMessage (Action<System.Object> delegateMethod, System.Object methodInput,
		                  Action<System.Object> dispatchingDone, System.Object dispatchingDoneInput,
		                string meta)
		{
			init (delegateMethod, methodInput, dispatchingDone, dispatchingDoneInput, meta);
		}

		public NMMessage (Action<System.Object> delegateMethod, System.Object methodInput, string meta)
		{
			init (delegateMethod, methodInput, null, null, meta);
		}

		void init (Action<System.Object> delegateMethod, System.Object methodInput,
		           Action<System.Object> dispatchingDone, System.Object dispatchingDoneInput,
		           string meta)
		{
			this._delegateMethod = delegateMethod;
			this._delegateMethodInput = methodInput;
			this._dispatchingDone = dispatchingDone;
			this._dispatchingDoneInput = dispatchingDoneInput;
			this.Meta = meta;
		}

		public Action<System.Object> DispatchingDoneMethod {
			get {
				return _dispatchingDone;
			}
		}

		public System.Object DispatchingDoneInput {
			get {
				return _dispatchingDoneInput;
			}
		}

		public Action<System.Object> DelegateMethod {
			get {
				return _delegateMethod;
			}
		}
		
		
		public System.Object DelegateMethodInput {
			get {
				return _delegateMethodInput;
			}
		}

		/// <summary>
		/// Adapts a typed callback to the Action&lt;object&gt; shape that the message stores. The
		/// wrapper casts its argument back to T, so invoking it with an object that cannot be cast
		/// to T throws. A null callback gives null, which the dispatcher skips.
		/// </summary>
		public static Action<object> ConvertAction<T>(Action<T> myActionT)
		{
			return myActionT == null ? null :  new Action<object>(o => myActionT((T)o));
		}
	
	}
}
