using UnityEngine;

namespace com.seldelix.reader.samples
{
	public class LoadExternalImageNGUI : MonoBehaviour
	{


		UITexture uiTexture;
		
		// Use this for initialization
		void Start ()
		{

			GameObject BackgroundScreen = GameObject.Find("Panel");
			
			uiTexture = NGUITools.AddWidget<UITexture>(BackgroundScreen);
			
			// The request starts without waiting for completion, so the texture may be read before
			// any data has arrived.
			WWW www = new WWW("file:///Users/sampleuser/Desktop/screenshot.png");
			
			uiTexture.mainTexture = www.textureNonReadable;
			
			uiTexture.name = "UITexture from code";
			uiTexture.shader = Shader.Find("Unlit/Transparent Colored");
			uiTexture.alpha = 0.5f;
			uiTexture.transform.localScale = new Vector3(www.textureNonReadable.width, www.textureNonReadable.height, 0);
			
			uiTexture.transform.Translate(new Vector3(0, 0, 0));
		}
	
		// Update is called once per frame
		void Update ()
		{
			// Every frame the image is rotated around a fixed point at 50 degrees per second, and
			// its scale is reset to 100.
			uiTexture.transform.RotateAround(new Vector3(0.75f, 0.83f, 0), new Vector3(0, 0, 1), Time.deltaTime * 50);
			uiTexture.transform.localScale = new Vector3(100, 100, 0);
		}
	}
}
