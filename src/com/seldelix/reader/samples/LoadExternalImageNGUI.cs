using System.Collections;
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
			
			// The request is awaited in a coroutine before the texture and its size are read.
			WWW www = new WWW("file:///Users/sampleuser/Desktop/screenshot.png");
			
			StartCoroutine(ApplyTexture(www));
			
			uiTexture.name = "UITexture from code";
			uiTexture.shader = Shader.Find("Unlit/Transparent Colored");
			uiTexture.alpha = 0.5f;
			
			uiTexture.transform.Translate(new Vector3(0, 0, 0));
		}
	
		private IEnumerator ApplyTexture(WWW www)
		{
			yield return www;
			uiTexture.mainTexture = www.textureNonReadable;
			uiTexture.transform.localScale = new Vector3(www.textureNonReadable.width, www.textureNonReadable.height, 0);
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
