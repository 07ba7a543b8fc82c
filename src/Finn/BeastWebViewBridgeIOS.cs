/*
 * Forwards web-view bridge calls on iOS to native functions linked into the app binary, which
 * DllImport("__Internal") selects. Each override logs the call and then invokes the matching
 * underscore-prefixed native function, with no null checks since no object is held. Long HTML and
 * script are shortened to 128 characters only for the log; the native side receives the full text.
 * RenderNativeWebViewToImage is not overridden, so on iOS it falls back to the base warning.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Finn
{
	public class BeastWebViewBridgeIOS : BeastWebViewBridge
	{
		/// <summary>
		/// Each of these names must match a C function exported by the iOS build, or the call fails
		/// at runtime with an entry-point error.
		/// </summary>
		[DllImport("__Internal")] private static extern void _SetGameObjectNameForBridgeCallbacks(string SetGameObjectName);

		[DllImport("__Internal")] private static extern void _SetNativeWebViewSize(float width, float height);
		
		[DllImport("__Internal")] private static extern void _LoadHtmlStringWithBaseURL(string htmlString, string baseURL);
		
		[DllImport("__Internal")] private static extern void _LoadURL(string url);
		
	    [DllImport("__Internal")] private static extern void _EvaluateJavaScript(string jsString);

		[DllImport("__Internal")] private static extern void _SetWebViewVisibility(bool visibility);

	    [DllImport("__Internal")] private static extern void _RenderWebViewToTextureWithId(int textureId, int width, int height);

		public BeastWebViewBridgeIOS()
	    {
	    }
		
		public override void SetGameObjectNameForBridgeCallbacks(string gameObjectName)
		{
	        Debug.Log("NativeWebViewComponentIOS: Going to set receiving gameObject-name to '" + gameObjectName + "'");
	        _SetGameObjectNameForBridgeCallbacks(gameObjectName);
	    }
		
		public override void SetNativeWebViewSize(float width, float height)
		{
	        Debug.Log("NativeWebViewComponentIOS: Going to set size for native webview to width=" + width + " and height=" + height);
			// Unlike the Android bridge, the size is passed on as floats without truncation.
			_SetNativeWebViewSize(width, height);
		}
		
		public override void LoadHTMLStringWithBaseURL(string htmlString, string baseURL)
		{
			var shortenHtmlString = trimmedStringWithMaxLength(htmlString, 128);
	        Debug.Log("NativeWebViewComponentIOS: Going to load by calling LoadHTMLStringWithBaseURL(" + shortenHtmlString + ", " + baseURL + ")");
	        _LoadHtmlStringWithBaseURL(htmlString, baseURL);
		}
		
		public override void LoadURL(string url)
		{
	        Debug.Log("NativeWebViewComponentIOS: Going to load by calling LoadURL(" + url + ")");
	        _LoadURL(url);
		}

		public override void EvaluateJavaScript(string jsString)
		{
			var shortenJsString = trimmedStringWithMaxLength(jsString, 128);
	        Debug.Log("NativeWebViewComponentIOS: Going to evaluate JavaScript by calling EvaluateJavaScript(" + shortenJsString + ")");
	        _EvaluateJavaScript(jsString);
		}

		public override void SetWebViewVisibility(bool visibility)
		{
	        Debug.Log("NativeWebViewComponentIOS: " + (visibility ? "Show " : "Hide ") + "web view");
	        _SetWebViewVisibility(visibility);
		}

		public override void RenderNativeWebViewToTextureWithId(int textureId, int width, int height)
		{
	        Debug.Log("NativeWebViewComponentIOS: Going to render by calling RenderNativeWebViewToTextureWithId(" + textureId + ")");
	        // The native function receives the texture id plus a pixel size, while the log shows
	        // only the id.
	        _RenderWebViewToTextureWithId(textureId, width, height);
		}
	}
}
