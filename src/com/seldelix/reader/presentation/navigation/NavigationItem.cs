/*
 * Lays out one navigation entry from the prefab. Init takes the target sizes. Then SetTexture
 * keeps the screenshot and removes the label and activity indicator, while SetLabelText keeps the
 * label and removes the screenshot and indicator. UpdatePositionAndSize moves every widget and the
 * collider to one shared x and sizes them to the screenshot plus a margin for each widget.
 */
using UnityEngine;

namespace com.seldelix.reader.presentation.navigation{

	// "glue" class for NGUI.Navigation prefab
	// this will help to set a little bit nicer scripting for programmers 
	public class NavigationItem : MonoBehaviour {
		private const int leftMargin = 12;

		public UISprite ActivityIndicator;
		public UIButton Button;
		public UISprite Shadow;
		public UITexture Screenshot;
		public UISprite Background;
		public UILocalizeX Label;

		int totalWidth;
		int screenshotWidth;
		int screenshotHeight;
		int horizontalMargin;

		public void Init(int totalWidth, float screenshotWidth, float screenshotHeight, int horizontalMargin) {
			this.totalWidth = totalWidth;
			this.screenshotWidth = Mathf.RoundToInt(screenshotWidth);
			this.screenshotHeight = Mathf.RoundToInt(screenshotHeight);
			this.horizontalMargin = horizontalMargin;
		}

		/// <summary>
		/// Call only one of SetTexture and SetLabelText: both destroy the activity indicator, and
		/// the second call would reach into an already destroyed object.
		/// </summary>
		public void SetTexture(Texture texture) {
			Screenshot.depth = Background.depth + 1;
			// A null texture leaves the prefab's texture in place.
			if(texture != null) {
				Screenshot.mainTexture = texture;
			}

			Destroy (Label.gameObject);
			Destroy (ActivityIndicator.gameObject);
		}

		public void SetLabelText(LocaKey locaKey) {
			Label.LocaKey = locaKey;
			
			Destroy (Screenshot.gameObject);
			Destroy (ActivityIndicator.gameObject);
		}

		public void SetClickMethod (System.Action<int> onClick, int position) {
			// Each call adds another handler; position is captured, so the callback receives the
			// value passed here.
			UIEventListener.Get(Button.gameObject).onClick += (go) => {
				onClick(position);
			};
		}

		/// <summary>
		/// Unity destroys objects at the end of the frame, so the null checks below only skip
		/// removed widgets when this runs in a later frame than SetTexture or SetLabelText.
		/// </summary>
		public void UpdatePositionAndSize() {
			// Screenshot is gone after SetLabelText, so it is only laid out when present.
			if(Screenshot != null) {
				Screenshot.gameObject.transform.localPosition = calculateNewPositionForPosition(Screenshot.gameObject.transform.localPosition);
				updateWidgetSize(Screenshot, 0);
			}

			if(Label != null) {
				Label.gameObject.transform.localPosition = calculateNewPositionForPosition(Label.gameObject.transform.localPosition);
			}
		
			Background.gameObject.transform.localPosition = calculateNewPositionForPosition(Background.gameObject.transform.localPosition);
			updateWidgetSize(Background, 2);

			Shadow.gameObject.transform.localPosition = calculateNewPositionForPosition(Shadow.gameObject.transform.localPosition);
			updateWidgetSize(Shadow, 15);

			BoxCollider bc = GetComponent<BoxCollider>();
			bc.center = calculateNewPositionForPosition(bc.center);
			bc.size = calculateNewScaleForScale(bc.size, 7);

			if(ActivityIndicator != null) {
				ActivityIndicator.transform.localPosition = calculateNewPositionForPosition(ActivityIndicator.transform.localPosition);
			}
		}

		private Vector3 calculateNewPositionForPosition(Vector3 oldPosition) {
			// Integer halves plus the fixed left margin of 12: totalWidth 300, screenshotWidth 200
			// and horizontalMargin 10 give -150 + 12 + 100 + 10 = -28, the same x for every
			// widget.
			float x = (-(this.totalWidth / 2) + leftMargin + this.screenshotWidth / 2 + horizontalMargin);

			// not calculate and update y position
			// Keep y position from prefab
			Vector3 result = new Vector3(x, oldPosition.y, oldPosition.z);
			return result;
		}

		private Vector3 calculateNewScaleForScale(Vector3 oldScale, int margin) {
			Vector3 result = new Vector3(screenshotWidth + (margin * 2), screenshotHeight + (margin * 2), oldScale.z);
			return result;
		}

		/// <summary>
		/// Resets the scale so the size comes only from width and height, set to the screenshot
		/// plus the margin on each side; 200 wide with margin 15 gives 230.
		/// </summary>
		private void updateWidgetSize(UIWidget widget, int margin) {
			widget.gameObject.transform.localScale = Vector3.one;
			widget.width = screenshotWidth + (margin * 2);
			widget.height = screenshotHeight + (margin * 2);
		}
	}
}
