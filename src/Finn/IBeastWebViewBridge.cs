namespace Finn
{
	/// <summary>
	/// What a platform's native web view bridge offers (BeastWebViewBridge and its iOS and
	/// Android subclasses).
	/// </summary>
	public interface IBeastWebViewBridge
	{
		void SetGameObjectNameForBridgeCallbacks(string gameObjectName);
		void SetNativeWebViewSize(float width, float height);
		void LoadHTMLStringWithBaseURL(string htmlString, string baseURL);
		void LoadURL(string url);
		void EvaluateJavaScript(string jsString);
		void SetWebViewVisibility(bool visibility);
		void RenderNativeWebViewToTextureWithId(int textureId, int width, int height);
		void RenderNativeWebViewToImage(string filePath, string filename, int width, int height);
	}
}
