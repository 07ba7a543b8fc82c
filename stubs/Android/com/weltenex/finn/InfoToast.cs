// Device stand-in for the Java class com.weltenex.finn.InfoToast: prints the toast it would show.
using System;

namespace com.weltenex.finn
{
	public class InfoToast
	{
		public void showInfoMessage(string message)
		{
			Console.WriteLine("[toast] " + message);
		}
	}
}
