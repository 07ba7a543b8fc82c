/*
 * Converts between screen pixels, NGUI virtual units and physical inches, and measures widget
 * bounds in a chosen transform's space. The unit conversions find a UIRoot through
 * FindUIRootInParents, and the inch conversions take density from GetScreenPPI, so both sets share
 * the same fallbacks.
 */
using UnityEngine;
using System.Linq;
using com.next.utils;


namespace com.next.nguiextensions
{
	public static class NGUIToolsX
	{
		const float INVALID_MEASUREMENT = -1f;

		public static UIRoot FindUIRootInParents (GameObject go) {
			// Falls back to the first registered UIRoot when go is null or has no UIRoot above it,
			// and returns null only when UIRoot.list is empty.
			UIRoot ret = go != null ? NGUITools.FindInParents<UIRoot>(go) : null;
			if( ret == null && UIRoot.list.Count > 0 ){
				ret = UIRoot.list[0];
			}
			return ret;
		}
				
		public static Vector2 GetScreenPixelsPerNGUIPoint(GameObject go){
			Vector2 sizeInPoints = GetScreenSizeInNGUIPoints (go);
			Vector2 pixelsPerPoint = new Vector2 (Screen.width/sizeInPoints.x, Screen.height/sizeInPoints.y);
			
			return pixelsPerPoint;
		}

		public static Vector2 GetScreenSizeInNGUIPoints(this GameObject go){
			Vector2 sizeInPoints = new Vector2(INVALID_MEASUREMENT, INVALID_MEASUREMENT);
			
			// start the search at the parent of go
			GameObject parentGo = go.transform.parent.gameObject;
			UIRoot uiRoot = FindUIRootInParents(parentGo);
			if( uiRoot != null ) {
				float h = uiRoot.activeHeight;
				// Width follows the screen's aspect ratio at the root's active height: 1920x1080
				// with activeHeight 720 gives 1280x720 units.
				float w  = ((float) Screen.width) / ((float) Screen.height) * h ; 
				sizeInPoints = new Vector2(w, h);
			}
			
			// if FixedWidth component is found, adjust the size
			FixedWidth safeArea = NGUITools.FindInParents<FixedWidth>(parentGo);
			if( safeArea != null ){
				sizeInPoints /= safeArea.ScaleFactor;
			}
			
			return sizeInPoints;
		}

		public static float GetScreenSizeInInch(){
			float ppi = GetScreenPPI();

			float _x = Screen.width / ppi;
			float _y = Screen.height / ppi;
			// The diagonal comes from Pythagoras: 1920x1080 at the default 132 PPI gives about
			// 14.55 by 8.18 inches, roughly 16.7 inches.
			float _sizeInch = Mathf.Sqrt ( Mathf.Pow (_x,2) + Mathf.Pow (_y,2));
			
			return _sizeInch;
		}

		public static float GetScreenPPI(){
			float defaultPPI = 132;
			// Screen.dpi is 0 when the platform cannot report it, and 132 is used then.
			return (Screen.dpi > 0) ? Screen.dpi : defaultPPI;
		}

		public static float PixelToInch(GameObject gameObject, float pixel){
            UIRoot uiRoot = FindUIRootInParents(gameObject);
			// Gives screen pixels per NGUI unit from manualHeight. With a height of 1536 and a
			// manualHeight of 768 the factor is 2, so 66 units become 132 pixels, one inch at 132
			// PPI. The line throws if no UIRoot is found.
			float scaleFactor = ((float) Screen.height) / ((float) uiRoot.manualHeight);
			float screenPPI = GetScreenPPI ();
			
			return (pixel * scaleFactor)  / screenPPI;
		}
		
		public static float InchToPixel(GameObject gameObject, float inch){
            UIRoot uiRoot = FindUIRootInParents(gameObject);
			float scaleFactor = ((float) Screen.height) / ((float) uiRoot.manualHeight);
			float screenPPI = GetScreenPPI ();

			return (inch * screenPPI) / scaleFactor;
		}

		public static Bounds CalculateRelativeWidgetBounds(Transform root, UIWidget[] widgets, bool considerInactive)
		{
			if (widgets.Length > 0)
			{
				Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				Matrix4x4 toLocal = root.worldToLocalMatrix;
				bool isSet = false;
				
				for (int i = 0, imax = widgets.Length; i < imax; ++i)
				{
					UIWidget w = widgets[i];
					if (!considerInactive && !w.enabled) continue;

					Vector3[] wc = w.worldCorners;
					for (int j = 0; j < 4; ++j)
					{
						// Moves each of the four world corners into root's local space before the
						// per-axis min and max are taken.
						Vector3 v = toLocal.MultiplyPoint3x4(wc[j]);
						vMax = Vector3.Max(v, vMax);
						vMin = Vector3.Min(v, vMin);
					}
					
					isSet = true;
				}
				
				// isSet stays false when every widget was skipped, which gives zero bounds at the
				// origin, the same as an empty array.
				if (isSet)
				{
					Bounds b = new Bounds(vMin, Vector3.zero);
					b.Encapsulate(vMax);
					return b;
				}
			}
			return new Bounds(Vector3.zero, Vector3.zero);
		}
	}
 
}
