/*
 * Provides the default web-view bridge and the factory that picks a platform-specific bridge.
 * CreateBridgeForCurrentPlatform returns the iOS subclass on iPhone players, the Android subclass
 * on Android, and this base class everywhere else, including the macOS editor. Each base method
 * only logs a warning naming the call and its arguments. Code that drives the web view therefore
 * runs without native support, while the subclasses override the methods to forward to native
 * code.
 */
using UnityEngine;

namespace Finn
{
	public class BeastWebViewBridge : IBeastWebViewBridge
	{
		public BeastWebViewBridge()
		{
		}
		
		public static BeastWebViewBridge CreateBridgeForCurrentPlatform()
		{
			RuntimePlatform platform = Application.platform;
			Debug.Log("platform = " + platform);
			if (platform == RuntimePlatform.IPhonePlayer)
			{
				return new BeastWebViewBridgeIOS();
			}
			else if (platform == RuntimePlatform.Android)
			{
				return new BeastWebViewBridgeAndroid();
			}
			else if (platform == RuntimePlatform.OSXEditor)
			{
				// The macOS editor branch and the final else both yield the logging-only base
				// bridge.
				return new BeastWebViewBridge();
			}
			else
				return new BeastWebViewBridge();
		}

		public virtual void SetGameObjectNameForBridgeCallbacks(string gameObjectName)
		{
			Debug.LogWarning("NativeWebViewComponent: No supported native component found, gameObjectName ' " + gameObjectName + "' is not set");
		}

		public virtual void SetNativeWebViewSize(float width, float height)
		{
			Debug.LogWarning("NativeWebViewComponent: No supported native component found, native webview size of width=" + width + " and height=" + height + " is not set");
		}
		
		public virtual void LoadHTMLStringWithBaseURL(string htmlString, string baseURL)
		{
			// Only the first 128 characters of the HTML go into the warning, which keeps it short
			// for large documents.
			var shortenHtmlString = trimmedStringWithMaxLength(htmlString, 128);
			Debug.LogWarning("NativeWebViewComponent: No supported native component found, method doesn't do anything: LoadHTMLStringWithBaseURL(" + shortenHtmlString + ", " + baseURL + ")");
		}

		public virtual void LoadURL(string url)
		{
			Debug.LogWarning("NativeWebViewComponent: No supported native component found, method doesn't do anything: LoadURL(" + url + ")");
		}

		public virtual void EvaluateJavaScript(string jsString)
		{
			var shortenJsString = trimmedStringWithMaxLength(jsString, 128);
			Debug.LogWarning("NativeWebViewComponent: No supported native component found, method doesn't do anything: EvaluateJavaScript(" + shortenJsString + ")");
		}

		public virtual void SetWebViewVisibility(bool visibility)
		{
			Debug.LogWarning("NativeWebViewComponent: No supported native component found, method doesn't do anything: SetWebViewVisibility");
		}

		public virtual void RenderNativeWebViewToTextureWithId(int textureId, int width, int height)
		{
			Debug.LogWarning("NativeWebViewComponent: No supported native component found, method doesn't do anything: RenderNativeWebViewToTextureWithId(" + textureId + ")");
		}

		public virtual void RenderNativeWebViewToImage(string filePath, string filename,  int width, int height)
		{
			Debug.LogWarning("NativeWebViewComponent: No supported native component found, method doesn't do anything: RenderNativeWebViewToImage(filePath: " + filePath + " filename: " + filename +")");
		}
		
		/// <summary>
		/// Returns the first maxLength characters, or the whole string when it is shorter. For
		/// example, a 300-character string with maxLength 128 yields characters 0 to 127, and a
		/// 40-character string comes back unchanged. A null source throws on Length.
		/// </summary>
		protected string trimmedStringWithMaxLength(string sourceString, int maxLength)
		{
			return sourceString.Substring(0, Mathf.Min(sourceString.Length, maxLength));
		}
	}
}
