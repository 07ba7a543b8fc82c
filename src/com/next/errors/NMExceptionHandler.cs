/*
 * On Awake, subscribes to the app domain's unhandled-exception event. Each reported exception is
 * then logged through Debug.LogException, and other argument types are ignored.
 */
using System;
using com.next.utils;
using UnityEngine;

namespace com.next.errors
{
	public class NMExceptionHandler : MonoBehaviour
	{
		void Awake()
		{
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(HandleException);
		}
		
		private void HandleException(object appDomain, EventArgs args)
		{
			if (args is UnhandledExceptionEventArgs)
			{
				UnhandledExceptionEventArgs ueArgs = args as UnhandledExceptionEventArgs;
				System.Exception e = (System.Exception)ueArgs.ExceptionObject;
				Debug.LogException(e);
			}
		}
	}
}
