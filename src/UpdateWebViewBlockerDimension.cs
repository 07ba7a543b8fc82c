/*
 * Keeps a child object's scale equal to a widget's scaled size. Start defaults the widget to this
 * object's own widget and the blocker to its first child, then hooks the resize callback.
 */
using UnityEngine;

public class UpdateWebViewBlockerDimension : MonoBehaviour {
	public UIWidget AnchoredWidget;
	public GameObject WebViewBlocker;
	
	// Use this for initialization
	void Start () {
		if(AnchoredWidget == null){
			AnchoredWidget = GetComponent<UIWidget>();
		}
		
		// Plain assignment replaces any handler already on onChange instead of adding to it.
		AnchoredWidget.onChange = new UIWidget.OnDimensionsChanged(updateWebViewBlockerDimension);
		
		if(WebViewBlocker == null){
			WebViewBlocker = transform.GetChild(0).gameObject;
		}
	}
	
	protected void updateWebViewBlockerDimension(){
		
		WebViewBlocker.transform.localScale = new Vector3(AnchoredWidget.width * AnchoredWidget.gameObject.transform.localScale.x, AnchoredWidget.height * AnchoredWidget.gameObject.transform.localScale.y, 0);
		
		
	}
}
