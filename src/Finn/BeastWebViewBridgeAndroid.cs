/*
 * Forwards web-view bridge calls on Android to a Java object created through Unity's JNI wrapper.
 * The constructor creates the Java instance once. Every override checks that the object is
 * non-null and then calls a Java method by name with the same arguments, so calls do nothing if
 * the field is null. Most overrides log the call first, shortening long HTML or script to 128
 * characters for the log while passing the full text to Java.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Finn
{
	public class BeastWebViewBridgeAndroid : BeastWebViewBridge
	{
	    /// <summary>
	    /// Handle to the Java-side object; every override routes its call through it.
	    /// </summary>
	    private AndroidJavaObject nativeWebViewAndroid;

		public BeastWebViewBridgeAndroid()
		{
	        // AndroidJavaObject creates the Java instance from its fully qualified class name, so
	        // the name must match a class present in the Android build.
	        nativeWebViewAndroid = new AndroidJavaObject("com.weltenex.finn.BeastWebViewLauncher");
		}

	    [DllImport("finnunityplugin")] private static extern void setGameObjectNameForBridgeCallbacks(string name);

	    [DllImport("finnunityplugin")] private static extern void loadURL(string url);

	    [DllImport("finnunityplugin")] private static extern void setWebViewVisibility(bool visibility);

	    [DllImport("finnunityplugin")]
	    private static extern void setNativeWebViewSize(int width, int height);


		public override void SetGameObjectNameForBridgeCallbacks(string gameObjectName)
		{
	        Debug.Log("NativeWebViewComponentAndroid: Going to set receiving gameObject-name to '" + gameObjectName + "'");
	        if (nativeWebViewAndroid != null)
	        {
	            nativeWebViewAndroid.Call("setGameObjectNameForBridgeCallbacks", gameObjectName);
	        }
		}

	    public override void SetNativeWebViewSize(float width, float height)
	    {
	        Debug.Log("NativeWebViewComponentAndroid: Going to set native web view size to (" + width + "," + height+")");
	        
	        if (nativeWebViewAndroid != null)
	        {
	            // The Java method is called with integers, so the float size is truncated toward
	            // zero; for example, 1023.7 becomes 1023.
	            nativeWebViewAndroid.Call("setNativeWebViewSize",(int) width, (int) height);
	        }
	    }
		
		public override void LoadHTMLStringWithBaseURL(string htmlString, string baseURL)
		{
			var shortenHtmlString = trimmedStringWithMaxLength(htmlString, 128);
	        Debug.Log("NativeWebViewComponentAndroid: Going to load by calling LoadHTMLStringWithBaseURL(" + shortenHtmlString + ", " + baseURL + ")");

	        if (nativeWebViewAndroid != null)
	        {
	            // The Java method name is spelled 'Html', not 'HTML' as in the C# method. JNI
	            // lookup is case-sensitive, so this string must match the Java side exactly.
	            nativeWebViewAndroid.Call("LoadHtmlStringWithBaseURL", htmlString, baseURL);
	        }
		}

		public override void LoadURL(string url)
		{
			Debug.Log("NativeWebViewComponentAndroid: Going to load by calling LoadURL(" + url + ")");

			if (nativeWebViewAndroid != null)
			{
				nativeWebViewAndroid.Call("loadURL", url);
			}
		}

		public override void EvaluateJavaScript(string jsString)
		{
			var shortenUrl = trimmedStringWithMaxLength(jsString, 128);
	        Debug.Log("NativeWebViewComponentAndroid: Going to inject by calling InjectJavaScript(" + shortenUrl + ")");

	        if (nativeWebViewAndroid != null)
	        {
				// The log shortens the script, but the full string is passed to Java.
				nativeWebViewAndroid.Call("EvaluateJavaScript", jsString);
	        }

		}

		public override void SetWebViewVisibility(bool visibility)
		{
	        if (nativeWebViewAndroid != null)
	        {
	            nativeWebViewAndroid.Call("setWebViewVisibility", visibility);
	        }
	    }

		public override void RenderNativeWebViewToTextureWithId(int textureId, int width, int height)
		{
	        Debug.Log("NativeWebViewComponentAndroid: Going to render by calling RenderWebViewToContext(" + textureId + ")");
	        if (nativeWebViewAndroid != null)
	        {
	            nativeWebViewAndroid.Call("RenderWebViewToTextureWithId", textureId, width, height);
	        }
	    }

	    /// <summary>
	    /// Unlike the base class, this override writes no log line; it passes the path, file name
	    /// and pixel size straight to Java.
	    /// </summary>
	    public override void RenderNativeWebViewToImage(string filePath, string filename,  int width, int height)
		{
			if (nativeWebViewAndroid != null)
			{
				nativeWebViewAndroid.Call("RenderNativeWebViewToImage", filePath, filename, width, height);
			}
		}
	}
}
