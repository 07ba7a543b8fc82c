/*
 * Resizes Target to fit the bounds of content under this transform, plus Padding. Refresh, also
 * run from the Execute context menu, measures the listed Widgets when there are any and otherwise
 * every direct child.
 */
using System.Collections.Generic;
using UnityEngine;
using com.next.nguiextensions;

[ExecuteInEditMode]
public class AdjustSizeToContent:MonoBehaviour{
	
	public UIWidget Target;
	
	public bool AdjustWidth = true;
	public bool AdjustHeight = true;
	
	public Vector2 Padding;
	
	public List<UIWidget> Widgets = new List<UIWidget>();
	
	[ContextMenu("Execute")]
	public void Refresh(){
		Transform t = transform;
		
		Bounds b;
		
		if(Widgets.Count>0){
			// Starts as a zero-size box at the local origin, so the measured area always includes
			// the origin.
			b = new Bounds();
			b.Encapsulate(NGUIToolsX.CalculateRelativeWidgetBounds(t,Widgets.ToArray(),true));
		}
		else if(t.childCount>0){
			b = NGUIMath.CalculateRelativeWidgetBounds(t,t.GetChild(0));
			for(int i = 1; i<t.childCount;i++){
				b.Encapsulate(NGUIMath.CalculateRelativeWidgetBounds(t,t.GetChild(i)));
			}
		}
		else{
			b = new Bounds(Vector3.zero,Vector3.zero);
		}
		
		if(AdjustWidth || AdjustHeight){
			if(AdjustWidth){
				// The sum is truncated before doubling, so Padding counts on each side: extents
				// 10.6 plus padding 2 gives 12, so the width is 24.
				Target.width = (int)(b.extents.x+Padding.x)*2;
			}
			if(AdjustHeight){
				Target.height = (int)(b.extents.y+Padding.y)*2;
			}
		}
	}
}
