// Device stand-in for the Java class com.weltenex.finn.BeastWebViewLauncher: the native web view loads a URL through WWW on
// the stand-in and reports NativeWebViewDidFinishLoad / NativeWebViewDidFailLoad to the callback object in the next frame.
using System;
using com.weltenex.audio;
using UnityEngine;

namespace com.weltenex.finn
{
	public class BeastWebViewLauncher
	{
		DeviceClock clock;
		string callbackObject;
		string url;
		int width, height;

		public BeastWebViewLauncher() { clock = DeviceClock.Create("BeastWebViewLauncher", () => { }); }

		public void setGameObjectNameForBridgeCallbacks(string gameObjectName) { callbackObject = gameObjectName; }

		public void setNativeWebViewSize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public void loadURL(string url)
		{
			this.url = url;
			WWW page = new WWW(url);
			if (page.error != null) clock.Send(callbackObject, "NativeWebViewDidFailLoad", page.error);
			else clock.Send(callbackObject, "NativeWebViewDidFinishLoad", url);
		}

		public void setWebViewVisibility(bool visibility)
		{
			Console.WriteLine("[web view] " + (visibility ? "shows " + url + " (" + width + "x" + height + ")" : "hidden"));
		}
	}
}
