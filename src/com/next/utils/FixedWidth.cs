/*
 * Scales this object uniformly so content laid out for TargetWidth points fills the screen width.
 * It then shifts the object vertically according to VerticalAlignment and resizes an optional
 * clipping panel to offset the scale. Init runs these steps in order: read the screen size,
 * compute ScaleFactor, scale, reposition, then clip. Init runs from Start, and again on the next
 * Update after Refresh is set.
 */
using UnityEngine;
using com.next.nguiextensions;

namespace com.next.utils 
{
	
public class FixedWidth : MonoBehaviour {
	
	public enum Alignment {
		Top, Center, Bottom, None
	};
	public enum Clipping {
		None, Width, Height, Both
	};
	
	public Alignment VerticalAlignment = Alignment.Center;
	public Clipping ClippingBehaviour = Clipping.Height;
	public UIPanel ClippingPanel;
	public bool Refresh;
	/// <summary>
	/// Shared by all instances; ScaleFactor is the screen width in NGUI points divided by this
	/// value.
	/// </summary>
	public static int TargetWidth = 1024;
	
	[HideInInspector]
	public float VerticalPositionOffset;
	[HideInInspector]
	public float ScaleFactor = 1f;
	
	private Vector2 screenSizeInNGUIPoints;
	
	void Update() {
		if (Refresh) {
			Refresh = false;
			Init();
		}
	}
	
	void Start() {
		Init();
	}
	
	public void Init() {
		screenSizeInNGUIPoints = gameObject.GetScreenSizeInNGUIPoints();
		ScaleFactor = getScaleFactor();
		scaleToFitWidth();
		updatePosition();
		updatePanelClipping();
		TBLog.LogInfo("Fixed the width of " + gameObject.name + " to " + TargetWidth);
	}
	
	float getScaleFactor() {
		return gameObject.GetScreenSizeInNGUIPoints().x / TargetWidth;
	}
	
	void scaleToFitWidth() {
		gameObject.transform.localScale = new Vector3(ScaleFactor, ScaleFactor, ScaleFactor);
	}
		
	void updatePosition() {
		float totalHeight = screenSizeInNGUIPoints.y * ScaleFactor;
		// This is half the height gained by scaling. A 2048x1536 screen gives scale 2, a total
		// height of 3072 and an offset of 768, so Top sets y to -768 and Bottom sets it to 768.
		// None leaves the position unchanged.
		VerticalPositionOffset = (totalHeight - screenSizeInNGUIPoints.y) / 2;
		switch(VerticalAlignment) {
		case Alignment.Top:
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, -VerticalPositionOffset, gameObject.transform.localPosition.z);
			break;
		case Alignment.Center:
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, 0, gameObject.transform.localPosition.z);
			break;
		case Alignment.Bottom:
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, VerticalPositionOffset, gameObject.transform.localPosition.z);
			break;
		}
	}
	
	void updatePanelClipping() {
		if (ClippingPanel != null) {
			float previousHeight = ClippingPanel.baseClipRegion.w;
			float previousWidth = ClippingPanel.baseClipRegion.z;
			float newHeight = previousHeight;
			float newWidth = previousWidth;
			if (ClippingBehaviour == Clipping.Height || ClippingBehaviour == Clipping.Both) {
				// The margins are twice the vertical offset of the clip centre. For example, y
				// -20, height 600 and scale 2 give margins of 40, a bare height of 640 / 2 = 320
				// and a new height of 280.
				float clippingMargins = Mathf.Abs(ClippingPanel.baseClipRegion.y * 2);
				float bareHeight = clippingMargins + previousHeight;
				float newBareHeight = bareHeight / ScaleFactor;
				newHeight = newBareHeight - clippingMargins;
			}
			if (ClippingBehaviour == Clipping.Width || ClippingBehaviour == Clipping.Both) {
				newWidth = previousWidth / ScaleFactor;
			}
			// Moving the centre by half the height change keeps the top edge fixed for Top and the
			// bottom edge fixed for Bottom. In the example, the centre moves from -20 to 140 and
			// the top edge stays at 280.
			switch (VerticalAlignment){
			case Alignment.Top:
				ClippingPanel.baseClipRegion = new Vector4(ClippingPanel.baseClipRegion.x, ClippingPanel.baseClipRegion.y + ((previousHeight - newHeight) / 2), newWidth, newHeight);
				break;
			case Alignment.None:
			case Alignment.Center:
				ClippingPanel.baseClipRegion = new Vector4(ClippingPanel.baseClipRegion.x, ClippingPanel.baseClipRegion.y, newWidth, newHeight);
				break;
			case Alignment.Bottom:
				ClippingPanel.baseClipRegion = new Vector4(ClippingPanel.baseClipRegion.x, ClippingPanel.baseClipRegion.y - ((previousHeight - newHeight) / 2), newWidth, newHeight);
				break;
			}
		}
	}
}
}
