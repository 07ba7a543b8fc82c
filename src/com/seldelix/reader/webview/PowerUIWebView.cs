/*
 * Renders HTML fragments with PowerUI as world-space views under this object and stacks them top
 * to bottom inside an NGUI vertical scroll view. Awake sets up the scroll view and its clip
 * region. SetData replaces any earlier views, builds one view per fragment, sizes each view to its
 * rendered content and positions it. Each view gets a widget, drag handler and collider, so
 * dragging it scrolls the shared scroll view. OnDestroy removes the views and PowerUI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace com.seldelix.reader.webview
{
	public class PowerUIWebView : MonoBehaviour {
		
		[SerializeField] protected string[] HtmlContent;
		protected UIScrollView scrollView;
		
		public UIWidget TopBlocker;
		public UIWidget BottomBlocker;
		
		/// <summary>
		/// Width and Height are in NGUI units. ResolutionFactor and NativePixelsPerNGUIPixel scale
		/// them to the native pixel size PowerUI renders at.
		/// </summary>
		[SerializeField] protected int Width = 1024,
		Height = 768,
		ResolutionFactor = 1;
		[SerializeField] protected Vector2 NativePixelsPerNGUIPixel = Vector2.one;
		
		[SerializeField] protected int renderQueue = 3000;
		
		/// <summary>
		/// Derived native size, for example 1024 × 2 × 1.5 = 3072.
		/// </summary>
		protected int _nativeWidth =  1024,
		_nativeHeight = 768;
		
		protected List<PowerUI.WorldUI> nativeWebViews = new List<PowerUI.WorldUI>();
		private string scrollDivId = "scrollDiv";
		
		/// <summary>
		/// Awake runs before any SetData call, so the clip region uses the serialized Width and
		/// Height, not the values later passed to SetData.
		/// </summary>
		void Awake(){
			setupScrollView();
		}
		public void SetData(string htmltext, int width, int height, int resolutionFactor, Vector2 nativePixelsPerNGUIPixel){
			SetData(new string[]{htmltext}, width, height, resolutionFactor, nativePixelsPerNGUIPixel);
		}
		
		public void SetData(string[] htmltext, int width, int height, int resolutionFactor, Vector2 nativePixelsPerNGUIPixel){
			HtmlContent = htmltext;
			Width = width;
			Height = height;
			ResolutionFactor = resolutionFactor;
			NativePixelsPerNGUIPixel = nativePixelsPerNGUIPixel;
			
			// Earlier views are destroyed first, so a repeat call replaces the content instead of
			// stacking onto it.
			foreach(PowerUI.WorldUI oldWebView in nativeWebViews){
				Destroy(oldWebView.gameObject);
				oldWebView.gameObject = null;
			}
			nativeWebViews.Clear();
			
			// currentPos is the running bottom edge of the stack, moving down from 0. fullHeight
			// is the sum of all view heights.
			float currentPos = 0;
			float fullHeight = 0;
			try
			{
				for(int i = 0; i < HtmlContent.Length; i++){
					PowerUI.WorldUI nativeWebView = CreateNewNativeWebView();
					nativeWebViews.Add(nativeWebView);
					TransferDataToWebViews(nativeWebView, HtmlContent[i], i);
					
					// Local-unit height is the view's pixel height times the y scale that
					// TransferDataToWebViews applied.
					float height_tmp = nativeWebView.pixelHeight * nativeWebView.gameObject.transform.localScale.y;
					
					// Each view is centred half its height below the previous bottom. Heights 100
					// and 60 give centres at -50 and -130, and fullHeight 160.
					currentPos -= height_tmp / 2;
					nativeWebView.gameObject.transform.localPosition = new Vector3(nativeWebView.gameObject.transform.localPosition.x, currentPos, nativeWebView.gameObject.transform.localPosition.z);
					currentPos -= height_tmp / 2;
					fullHeight += height_tmp;
				}
				//now reset the scrollview position to align the top with the outside widget
				scrollView.ResetPosition();
				// Rounded up so that a fractional total height is still fully covered.
				resizeBlocker(Mathf.CeilToInt(fullHeight));
			}
			catch (Exception ex)
			{
				// A failure stops the loop. Views built so far stay in the list, and the scroll
				// reset and blocker resize are skipped.
				TBLog.LogWarning("Loading WebView error: " + ex.Message);
			}
		}
		
		public void ResetPosition(){
			scrollView.ResetPosition();
		}
		
		private void resizeBlocker(int fullHeight){
			if(TopBlocker != null){
				// Clearing the anchor target stops the anchor from recalculating the height that
				// is set next.
				TopBlocker.topAnchor.target = null;
				TopBlocker.height = fullHeight;
			}
			if(BottomBlocker != null){
				BottomBlocker.bottomAnchor.target = null;
				BottomBlocker.height = fullHeight;
			}
		}
		
		private void setupScrollView(){
			if(scrollView == null){
				scrollView = NGUITools.AddMissingComponent<UIScrollView>(gameObject);
			}
			scrollView.disableDragIfFits = true;
			scrollView.movement = UIScrollView.Movement.Vertical;
			_nativeWidth = (int)(Width * ResolutionFactor * NativePixelsPerNGUIPixel.x);
			_nativeHeight = (int)(Height * ResolutionFactor * NativePixelsPerNGUIPixel.y);
			scrollView.panel.baseClipRegion = new Vector4(0, 0, _nativeWidth, _nativeHeight);
			scrollView.momentumAmount = 70;
		}
		
		
		/// <summary>
		/// Transfers the new html to the corresponding native WebView
		/// and sizes the WebView to its content.
		/// </summary>
		private void TransferDataToWebViews(PowerUI.WorldUI nativeWebView, string htmlContent, int id)
		{
			TBLog.LogInfo("TransferDataToWebView: " + Width + " x " + Height + " * " + ResolutionFactor + " * " + NativePixelsPerNGUIPixel.y +" " + htmlContent);
			
			// Resolution is 1 while the native dimensions are applied. It is then switched to the
			// scaled value before the HTML is written.
			PowerUI.UI.Resolution = new PowerUI.ResolutionInfo( 1.0f );
			PowerUI.UI.TextFilterMode = FilterMode.Point;
			
			_nativeWidth = (int)(Width * ResolutionFactor * NativePixelsPerNGUIPixel.x);
			_nativeHeight = (int)(Height * ResolutionFactor * NativePixelsPerNGUIPixel.y);
			
			// The scale maps native pixels back to NGUI units: Width 1024 with a native width of
			// 2048 gives an x scale of 0.5.
			nativeWebView.transform.localScale = new Vector3((float)Width / (float)_nativeWidth,
			                                                 (float)Height / (float)_nativeHeight, 1.0f);
			nativeWebView.SetDimensions(_nativeWidth, _nativeHeight);
			
			PowerUI.UI.Resolution = new PowerUI.ResolutionInfo( ResolutionFactor * NativePixelsPerNGUIPixel.y );
			
			nativeWebView.BaseDepth = renderQueue;
			string meta = "<meta content='text/html; charset=utf-8' http-equiv='content-type' />";
			// Each fragment is wrapped in a div numbered by its index, such as scrollDiv0, so its
			// content size can be read back by id.
			string div = "<div style='overflow: hidden;' id='"+scrollDivId+id+"'>";
			nativeWebView.document.body.innerHTML = meta + div + htmlContent +"</div>";
			
			PowerUI.Element scrollDiv = nativeWebView.document.getElementById(scrollDivId+id);
			// Integer division: a content width of 1501 with ResolutionFactor 2 gives 750.
			int scaledWidth = scrollDiv.contentWidth / ResolutionFactor;
			int scaledHeight = scrollDiv.contentHeight / ResolutionFactor;
			
			//set UIWidget and UIDragScrollView and Collider on runtime
			UIWidget uiwidget = NGUITools.AddMissingComponent<UIWidget>(nativeWebView.gameObject);
			uiwidget.autoResizeBoxCollider = true;
			UIDragScrollView dragScrollView = NGUITools.AddMissingComponent<UIDragScrollView>(nativeWebView.gameObject);
			dragScrollView.scrollView = scrollView;
			NGUITools.AddWidgetCollider(nativeWebView.gameObject);
			
			
			// The widget and the view both take the measured content size, replacing the native
			// size set earlier.
			uiwidget.SetDimensions(scaledWidth, scaledHeight);
			nativeWebView.SetDimensions(scaledWidth, scaledHeight);
		}
		
		private PowerUI.WorldUI CreateNewNativeWebView()
		{
			TBLog.LogInfo("CreateAndInitializeNativeWebView");
			// PowerUI.UI.Start is called again for every view created.
			PowerUI.UI.Start();
			
			// Create in 3D space.
			PowerUI.WorldUI nativeWebView = new PowerUI.WorldUI("PowerUIWebView");
			
			//we need to set the filtermode first, otherwise we get graphical errors when putting text over marqueeweb
			nativeWebView.TextFilterMode = FilterMode.Point;
			
			// Make it render whilst the main camera renders (This does add an extra draw call).
			nativeWebView.RenderWithCamera(30);
			
			//now we can set the position and angle as usual
			Transform webViewTransform = nativeWebView.transform;
			// The view is parented here with an identity local transform. TransferDataToWebViews
			// overrides the scale afterwards.
			webViewTransform.parent = transform;
			webViewTransform.localPosition = Vector3.zero;
			webViewTransform.localRotation = Quaternion.identity;
			webViewTransform.localScale = Vector3.one;
			
			
			return nativeWebView;
		}
		
		void OnDestroy()
		{
			foreach(PowerUI.WorldUI nativeWebView in nativeWebViews){
				Destroy(nativeWebView.gameObject);
				nativeWebView.gameObject = null;
			}
			
			// The static PowerUI state is torn down only after every view object is destroyed.
			PowerUI.UI.Destroy();
		}	
		
		public int getHeight() {
			return Height;
		}
		
		public int getWidth() {
			return Width;
		}
	}
}
