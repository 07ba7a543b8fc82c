/*
 * Wraps a platform web view bridge. InitNativeWebView creates the bridge for the current platform,
 * gives it this GameObject's name for its callbacks and sizes it to the full screen in pixels.
 * LoadURL and EvaluateJavaScript forward to that bridge, so InitNativeWebView has to run first.
 * The private NativeWebView* methods only log the message they receive.
 */
using UnityEngine;

namespace Finn
{
	public class NativeWebView : MonoBehaviour
	{
		private BeastWebViewBridge nativeWebViewBridge;

		public NativeWebView()
		{}

		public void InitNativeWebView()
		{
			Debug.Log("NativeWebView: InitNativeWebView");
			
			setupNativeWebViewBridge();
		}

		public void LoadURL(string url)
		{
			// The web view is made visible right after the load request, not when loading
			// finishes.
			nativeWebViewBridge.LoadURL(url);
			
			nativeWebViewBridge.SetWebViewVisibility(true);
		}
		
		public void EvaluateJavaScript(string jsString)
		{
			nativeWebViewBridge.EvaluateJavaScript(jsString);
		}

		private void NativeWebViewDidFinishLoad(string message)
		{
			Debug.Log("NativeWebView: The native component finished loading: " + message);
			
		}

		private void NativeWebViewDidFailLoad(string message)
		{
			Debug.LogWarning("NativeWebView: The native component failed to load, texture is not updated: " + message);
			
		}

		private void NativeWebViewDidEvaluateJavaScript(string message)
		{
			Debug.Log("NativeWebView: The JavaScript evaluated to: " + message);
		}

		private void NativeWebViewDidFinishRendering(string message)
		{
			Debug.Log("NativeWebView: The native component has been rendered to texture with id '" + message + "'");
			
		}

		private void NativeWebViewTextureWasUpdated(string textureFile)
		{
			Debug.Log("NativeWebView: Recived message: " + textureFile);
			
		}
		
		
		
		private void setupNativeWebViewBridge()
		{
			nativeWebViewBridge = BeastWebViewBridge.CreateBridgeForCurrentPlatform();
			nativeWebViewBridge.SetGameObjectNameForBridgeCallbacks(gameObject.name);
			Debug.Log("screen width " + Screen.width + " height " + Screen.height);
			// Uses the screen size at init time; a later resolution change is not applied here.
			nativeWebViewBridge.SetNativeWebViewSize(Screen.width, Screen.height);
		}
	}
}
