/*
 * Runs the paint screen's tool bar, slide-in colour picker and save, clear and close buttons, and
 * passes the user's choices to PaintDrawer through its Mode, BrushSize and LineColor. Start wires
 * the click handlers, builds the palette and reads the two tool heights from the scene layout,
 * then selects the small brush one frame later. The current colour lives in color and each brush
 * or fill handler copies it to the drawer, while the eraser uses white. Opening the colour picker
 * disables the drawer and slides the canvas aside, and LateUpdate then watches for a click left of
 * the palette until a pick or that click closes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.seldelix.games.shared.doodle;
using com.seldelix.reader.utils;
using com.next.utils;
using com.seldelix.reader.presentation.popup;

namespace com.norvibex.games.paint
{
	public class PaintGUIController : MonoBehaviour {
		
		public PaintDrawer PaintDrawer;
		public GameObject Canvas;
		
		public UITexture PaintBorders;
		public GameObject Button_SmallBrush;		
		public GameObject Button_BigBrush;
		public GameObject BUtton_FillTool;
		public GameObject Button_Eraser;		
		public UIButton Button_Close;
		public UIButton Button_WhitePage;
		public UIButton Button_Trashbin;
		public UIButton Button_SaveImage;
		public GameObject Button_ColorPicker;
		
		
		public GameObject ColorPicker;
		public List<GameObject> ColorButtons;
		
		/// <summary>
		/// Brush widths handed to PaintDrawer.BrushSize; the eraser reuses BigBrushSize.
		/// </summary>
		public float BigBrushSize = 40f;
		public float SmallBrushSize = 15f;
		public float ToolAnimSpeed = 0.3f;
			
		/// <summary>
		/// World-space target for hiding the fill tool; ShowFillTool converts it into this object's
		/// local space and uses only its y.
		/// </summary>
		public Transform FillToolHidePos;
		public float ColorPickerAnimSpeed = 0.5f;
		public float CanvasColorPickMoveDistance = 50f;
		
		/// <summary>
		/// Half of this value is added back to the open position, so the picker stops that much
		/// short of sliding its full palette width.
		/// </summary>
		public float ColorPaletShadowSize = 15f;
		public UISpriteName Button_ColorPicker_ActiveTex,Button_ColorPicker_InactiveTex;
		
		public PaintConfig Config {
			get;
			set;
		}
		
		/// <summary>
		/// colorPickerStartPos is the closed position set once in Start; canvasStartPos is captured
		/// each time the picker opens and restored when it closes.
		/// </summary>
		private Vector3 colorPickerStartPos;
		private Vector3 canvasStartPos;
		private Color32 color;
		private List<Color32> colors = new List<Color32>();
		/// <summary>
		/// The open and hide tweens are kept so isColorPickerTweening can refuse clicks while
		/// either of them still runs.
		/// </summary>
		private TweenPosition openColorPickerTween,moveCanvasTween,hideColorPickerTween;
		private bool isColorPickerActive;
		
		
		/// <summary>
		/// Heights of a resting and a raised tool button, read from the scene layout in Start
		/// before any tween moves them, so the big brush must start lowered and the small brush
		/// raised.
		/// </summary>
		private float inactiveToolYPos;
		private float activeToolYPos;		
		/// <summary>
		/// Read by On_Color_Picked to keep the eraser white when a new colour is chosen.
		/// </summary>
		private GameObject activeTool;
		/// <summary>
		/// Only buttons in this list are raised and lowered by AnimateToolSelection.
		/// </summary>
		private List<GameObject> tools = new List<GameObject>();
		
		private void Start() {
			UIEventListener.Get(Button_ColorPicker).onClick += On_Button_ColorPicker_Clicked;
			UIEventListener.Get(Button_WhitePage.gameObject).onClick += On_Button_Overlay_Clicked;
			UIEventListener.Get(Button_Trashbin.gameObject).onClick += On_Button_Trashbin_Clicked;
			UIEventListener.Get(Button_Close.gameObject).onClick += On_Button_Close_Clicked;
			UIEventListener.Get(Button_SaveImage.gameObject).onClick += On_Button_SaveImage_Clicked;
			
			
			UIEventListener.Get(Button_SmallBrush).onClick += On_Button_SmallBrush_Clicked;
			UIEventListener.Get(Button_BigBrush).onClick += On_Button_BigBrush_Clicked;
			
			UIEventListener.Get(Button_Eraser).onClick += On_Button_Eraser_Clicked;
			UIEventListener.Get(BUtton_FillTool).onClick += On_Button_FillTool_Clicked;
			
			// The palette has to be filled before colors[0] is read; its first entry becomes the
			// starting colour.
			SetUpColors();
			
			color = colors[0];
			PaintDrawer.LineColor = color;
			
			
			// Places the picker at the right edge of the viewport, since these local positions
			// have their origin at the viewport centre.
			ColorPicker.transform.localPosition = new Vector3(Config.GameViewPort.width/2.0f,ColorPicker.transform.localPosition.y  ,ColorPicker.transform.localPosition.z);
			
			

			inactiveToolYPos = Button_BigBrush.transform.localPosition.y;
			activeToolYPos = Button_SmallBrush.transform.localPosition.y;
			
			tools.Add(Button_BigBrush);
			tools.Add(Button_Eraser);
			tools.Add(Button_SmallBrush);
			tools.Add(BUtton_FillTool);
			
			// Captured after the x move above, so closing the picker returns it to the viewport
			// edge.
			colorPickerStartPos = ColorPicker.transform.localPosition;
			
			// Waits to the end of the frame, then raises and applies the small brush as the first
			// tool.
			StartCoroutine(SelectStartingTool());
			
		}
		
		
		
		private void SetUpColors() {
			colors.Add(HexToColor("FEEF00"));
			colors.Add(HexToColor("E0DE00"));
			colors.Add(HexToColor("FABD00"));
			colors.Add(HexToColor("F07E47"));
			colors.Add(HexToColor("DE1620"));
			colors.Add(HexToColor("EB1F7B"));
			colors.Add(HexToColor("9C4B98"));
			colors.Add(HexToColor("5F70B3"));
			colors.Add(HexToColor("8DC6EC"));
			colors.Add(HexToColor("00A7CA"));
			colors.Add(HexToColor("00A4A2"));
			colors.Add(HexToColor("9CC52E"));
			colors.Add(HexToColor("E8C4D1"));
			colors.Add(HexToColor("C76A2A"));
			colors.Add(HexToColor("985D44"));
			colors.Add(HexToColor("E6E3E3"));
			colors.Add(HexToColor("9B928F"));
			colors.Add(HexToColor("2A2A28"));
			


		
			// Each button is paired with the colour at the same index, so ColorButtons must not
			// have more entries than colors; On_Color_Picked relies on this order when it looks a
			// button up with IndexOf.
			for(int i = 0; i < ColorButtons.Count; i++) {
				if(ColorButtons[i] == null) {
					TBLog.LogInfo("ERROR BUTTON NULL!");
				}
				UIEventListener.Get(ColorButtons[i]).onClick += On_Color_Picked;
				ColorButtons[i].name = "Color: " + colors[i];	
			}			
			
		}
		
		/// <summary>
		/// Lays out the top row for a viewport of the given size: save in left slot 0, and close,
		/// trash and white page in right slots 0, 1 and 2, counted inward from the right edge.
		/// </summary>
		public void repositionButtons (Vector2 objectSize) {
			
			Button_SaveImage.transform.localPosition = getLeftButtonPositionForPosition (0, objectSize);
			Button_WhitePage.transform.localPosition = getRightButtonPositionForPosition (2, objectSize);
			Button_Trashbin.transform.localPosition = getRightButtonPositionForPosition (1, objectSize);
			Button_Close.transform.localPosition = getRightButtonPositionForPosition (0, objectSize);
		}
		
		
		
		/// <summary>
		/// Returns the centre of a left slot relative to the viewport centre: from the left edge,
		/// add the outer margin, half a button and one button plus spacing per slot. With width
		/// 1024, margin 20, button size 80 and spacing 10, slot 0 gets x = 20 + 40 - 512 = -452 and
		/// slot 1 gets -362; y is the top edge minus margin and half a button.
		/// </summary>
		private Vector3 getLeftButtonPositionForPosition (int position, Vector2 viewPortSize) {
			float x =	TBConst.buttonMarginToViewPort.x + TBConst.buttonSize.x/2f + position*(TBConst.buttonMargin.x+TBConst.buttonSize.x) - viewPortSize.x/2f;
			float y = viewPortSize.y/2f - (TBConst.buttonMarginToViewPort.y + TBConst.buttonSize.y/2f);
			
			return new Vector3(x,y,0);
		}
		/// <summary>
		/// Mirror of the left version measured from the right edge; with the same numbers slot 0
		/// gets x = 512 - 60 = 452 and slot 2 gets 512 - 240 = 272.
		/// </summary>
		private Vector3 getRightButtonPositionForPosition (int position, Vector2 viewPortSize) {
			float x = viewPortSize.x/2f - ( TBConst.buttonMarginToViewPort.x + TBConst.buttonSize.x/2f + position*(TBConst.buttonMargin.x+TBConst.buttonSize.x));
			float y = viewPortSize.y/2f - (TBConst.buttonMarginToViewPort.y + TBConst.buttonSize.y/2f);
			
			return new Vector3(x,y,0);
		}
		
		
		private IEnumerator SelectStartingTool() {
			yield return new WaitForEndOfFrame();
			On_Button_SmallBrush_Clicked(Button_SmallBrush);
		}

		
		public void SetUserInteractionActiveDelayed(bool active) {
			//close after 0.3 sec delay so isHoveredOut event for 
			//open button will be called corretly for touch input
			//because isHoveredOut is calle dafter isTouchPressed
			this.DoDelayed(0.3f, () => {
				SetUserInteractionActive(active);
			});
		}


		/// <summary>
		/// Turning this component off also stops LateUpdate, so the picker's close-click check
		/// pauses together with the drawer. On re-enable, the trash and save buttons, the ones that
		/// turn interaction off before a popup, are reset from their pressed state.
		/// </summary>
		public void SetUserInteractionActive (bool active) {
			PaintDrawer.enabled = active;
			this.enabled = active;
			

			if(active) {
				Button_Trashbin.ReleasePressedState();
				Button_SaveImage.ReleasePressedState();
			}
			
		}
		
		private void On_Button_Close_Clicked (GameObject go) {
			Config.GameListener.OnGameClosed(Config.GameInfo);
		}
		
		/// <summary>
		/// Interaction stays off while the confirm popup is queued; both answers turn it back on
		/// after the delay, and only OK clears the canvas.
		/// </summary>
		private void On_Button_Trashbin_Clicked (GameObject go) {
			SetUserInteractionActive(false);
			var popup = PopupViewModelFactory.CreatePopupViewModelOKAndCancel(new LocaData(ReaderLoca.POPUP_PAINT_DELETE_TITLE), new LocaData(ReaderLoca.POPUP_PAINT_DELETE_TEXT), TrashbinPopupOKClicked, TrashbinPopupCancelClicked);
			TBPopupManager.Instance.QueuePopup(popup, gameObject);
		}
		
		private void TrashbinPopupCancelClicked() {
			SetUserInteractionActiveDelayed(true);
		}
		
		private void TrashbinPopupOKClicked() {
			StartCoroutine (PaintDrawer.Co_ClearCanvas());
			SetUserInteractionActiveDelayed(true);
		}

		
		private void On_Button_Overlay_Clicked (GameObject go) {
			// The toggle follows the overlay object's current active state.
			ShowOverlay(!PaintDrawer.Overlay.activeSelf);
			
		}
		
		/// <summary>
		/// Hiding the overlay also hides the fill tool and switches to the big brush, so fill mode
		/// is not left selected while its button is out of reach.
		/// </summary>
		private void ShowOverlay(bool show) {
			PaintDrawer.SetOverlayActive(show);
			ShowFillTool(show);
			if(!show) {
				On_Button_BigBrush_Clicked(null);
			}
			
			Button_WhitePage.ReleasePressedState();
		}

		
		
		/// <summary>
		/// The collider is switched off while the button is hidden so it can't be clicked, and
		/// AnimateToolSelection skips tools whose collider is off, so it won't pull the hidden fill
		/// tool back up. Both moves take ToolAnimSpeed + 0.2 seconds, 0.5 s with the defaults.
		/// </summary>
		private void ShowFillTool(bool show) {
			if(!show) {
				//move down
				float moveToLocalY = transform.InverseTransformPoint(FillToolHidePos.position).y;
				BUtton_FillTool.collider.enabled = false;
				TweenPosition.Begin(BUtton_FillTool,ToolAnimSpeed+0.2f, new Vector3(BUtton_FillTool.transform.localPosition.x,moveToLocalY, BUtton_FillTool.transform.localPosition.z));
			}
			else {
				//move up
				BUtton_FillTool.collider.enabled = true;
				TweenPosition.Begin(BUtton_FillTool, ToolAnimSpeed+0.2f, new Vector3(BUtton_FillTool.transform.localPosition.x, inactiveToolYPos, BUtton_FillTool.transform.localPosition.z));
			}
		}


		
		private void On_Button_SaveImage_Clicked (GameObject go) {
			StartCoroutine(SaveTexture());
		}
		
		private void SaveImage_Popup_OKClicked() {
			SetUserInteractionActiveDelayed(true);
		}
		
		/// <summary>
		/// Input is turned off and the colour picker button hidden, then one frame is awaited so
		/// the button is gone from the rendered image before the area inside PaintBorders is copied
		/// into a texture and saved.
		/// </summary>
		private IEnumerator SaveTexture () {
			TBLog.LogInfo("SaveTexture...");
			SetUserInteractionActive(false);
			Button_ColorPicker.SetActive(false);
			yield return null;
			
			// worldCorners[0] and [2] are taken as bottom-left and top-right; converted to screen
			// pixels they give the capture rectangle, and Abs keeps the size positive in either
			// order.
			Vector3 bottomLeft = UICamera.mainCamera.WorldToScreenPoint(PaintBorders.worldCorners[0]);
			Vector3 topRight = UICamera.mainCamera.WorldToScreenPoint(PaintBorders.worldCorners[2]);
			
			float width	= Mathf.Abs(bottomLeft.x - topRight.x);
			float height	= Mathf.Abs(bottomLeft.y - topRight.y);
			TBLog.LogInfo("width: "+width + " height: "+height);
			// The float size is truncated to whole pixels, so a width of 640.7 becomes 640.
			Texture2D tex = new Texture2D((int)width, (int)height, TextureFormat.RGB24, false);
			
			TBLog.LogInfo("TakeScreenShot...");
			yield return StartCoroutine(PaintDrawer.GetTexRectFromActiveRenderTarget(tex, bottomLeft));
			TBLog.LogInfo("TakeScreenShot done!");
			TBLog.LogInfo("SaveExistingImage...");
			yield return StartCoroutine(ScreenshotManager.SaveExistingImage(tex, "PaintedImage",Config.GaleryName));
			TBLog.LogInfo("SaveExistingImage done!");
			
			// The texture is destroyed once saving has finished, as textures created at runtime
			// are not freed by the garbage collector.
			Destroy(tex);
			
			Button_ColorPicker.SetActive(true);

			// Either popup turns interaction back on only when dismissed, so the screen stays
			// locked until the user answers.
			if (ScreenshotManager.HasPhotoLibraryPermission) {
				TBLog.LogInfo("SaveTexture done!");
				var model = PopupViewModelFactory.CreatePopupViewModelOK(new LocaData(ReaderLoca.POPUP_PAINT_SAVE_TITLE), new LocaData(ReaderLoca.POPUP_PAINT_SAVE_TEXT), SaveImage_Popup_OKClicked);
				TBPopupManager.Instance.QueuePopup(model, gameObject);
			} else {
				TBLog.LogWarning("Photo library permission denied.");
				var viewModel = PopupViewModelFactory.CreatePopupViewModelOK(new LocaData(ReaderLoca.POPUP_PHOTO_LIBRARY_PERMISSION_DENIED_TITLE), new LocaData(ReaderLoca.POPUP_PHOTO_LIBRARY_PERMISSION_DENIED_TEXT), SaveImage_Popup_OKClicked);
				TBPopupManager.Instance.QueuePopup(viewModel, gameObject);
			}
		}
		
		
		private void On_Button_FillTool_Clicked (GameObject go) {
			PaintDrawer.Mode = DrawMode.Fill;
			PaintDrawer.LineColor = color;
			AnimateToolSelection(BUtton_FillTool);
		}
		
		
		/// <summary>
		/// The eraser is the paint mode in white at the big brush size; the chosen colour stays in
		/// color for the next brush.
		/// </summary>
		private void On_Button_Eraser_Clicked (GameObject go) {
			PaintDrawer.Mode = DrawMode.Paint;
			PaintDrawer.BrushSize = BigBrushSize;
			PaintDrawer.LineColor = Color.white;
			AnimateToolSelection(Button_Eraser);
		}
		
		private void On_Button_BigBrush_Clicked (GameObject go) {
			PaintDrawer.Mode = DrawMode.Paint;
			PaintDrawer.BrushSize = BigBrushSize;
			PaintDrawer.LineColor = color;
			AnimateToolSelection(Button_BigBrush);
		}
		
		private void On_Button_SmallBrush_Clicked (GameObject go) {
			PaintDrawer.Mode = DrawMode.Paint;
			PaintDrawer.BrushSize = SmallBrushSize;
			PaintDrawer.LineColor = color;
			AnimateToolSelection(Button_SmallBrush);
		}
		
		
		
		/// <summary>
		/// Raises the selected button to activeToolYPos and lowers every other listed tool whose
		/// collider is still enabled; activeTool is set first so later colour picks know whether
		/// the eraser is in use.
		/// </summary>
		private void AnimateToolSelection (GameObject selectedTool) {
			activeTool = selectedTool;
			foreach(GameObject tool in tools) {
				if(tool == selectedTool) {
					//move up
					TweenPosition.Begin(tool, ToolAnimSpeed, new Vector3(tool.transform.localPosition.x, activeToolYPos, tool.transform.localPosition.z));
				}else{
					//move down
					if(tool.collider.enabled) {
						TweenPosition.Begin(tool, ToolAnimSpeed, new Vector3(tool.transform.localPosition.x, inactiveToolYPos, tool.transform.localPosition.z));
					}
				}
			}
		}
		
		/// <summary>
		/// A TweenPosition stays enabled while it runs, so this is true while the picker is sliding
		/// in either direction.
		/// </summary>
		private bool isColorPickerTweening {
			get {
				return (hideColorPickerTween!=null && hideColorPickerTween.enabled) ||  (openColorPickerTween != null && openColorPickerTween.enabled);
			}
		}
		
		private void On_Button_ColorPicker_Clicked (GameObject go) {
			
			// Ignored while open or still moving, so repeated clicks can't stack tweens.
			if(!isColorPickerActive && !isColorPickerTweening) {
				Open_ColorPicker();
			}
		}
		
		/// <summary>
		/// The drawer is disabled so taps on the canvas don't paint while a colour is being chosen.
		/// </summary>
		private void Open_ColorPicker() {
			isColorPickerActive = true;
			PaintDrawer.enabled = false;
			
			canvasStartPos = Canvas.transform.localPosition;
			UISprite currentColorPalet = ColorPicker.transform.FindChild("ColorPalet").GetComponent<UISprite>();
			
			// The picker slides left by its palette width minus half the shadow size; with x =
			// 512, width 300 and shadow 15 it ends at 512 - 300 + 7.5 = 219.5. The canvas shifts
			// left by CanvasColorPickMoveDistance at the same speed.
			Vector3 openPos = new Vector3(ColorPicker.transform.localPosition.x-currentColorPalet.width+ColorPaletShadowSize/2f,ColorPicker.transform.localPosition.y,ColorPicker.transform.localPosition.z);
			Vector3 movedCanvasPos = new Vector3(Canvas.transform.localPosition.x - CanvasColorPickMoveDistance,Canvas.transform.localPosition.y,Canvas.transform.localPosition.z);
			openColorPickerTween = TweenPosition.Begin(ColorPicker,ColorPickerAnimSpeed, openPos);
			// The true argument registers the callback for one call, so it doesn't pile up on
			// later tweens.
			EventDelegate.Add(openColorPickerTween.onFinished, On_ColorPicker_Opened,true);
			
			moveCanvasTween = TweenPosition.Begin(Canvas,ColorPickerAnimSpeed, movedCanvasPos);
			
		}
		
		// Color Popup opened
		private void On_ColorPicker_Opened () {
			
			Button_ColorPicker.GetComponentInChildren<UISprite>().spriteName = Button_ColorPicker_ActiveTex.name;
		}
		
		/// <summary>
		/// A left click or touch whose world x lies left of the first colour button's collider
		/// closes the picker without changing the colour; clicks on the colour buttons arrive
		/// through On_Color_Picked instead.
		/// </summary>
		private void CheckFor_ColorPicker_CloseClick () {
			if(Input.GetMouseButtonDown(0)){
				
				Vector3 mousePos = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
				float closestColorX = ColorButtons[0].collider.bounds.min.x;
				TBLog.LogInfo("Mouse: "+mousePos+" ColorBounds: "+closestColorX);
				if(mousePos.x < closestColorX) {
					On_Color_Picked(null);
				}
			}
				
				
		}
		
		private void On_Color_Picked(GameObject go) {
			
			if(isColorPickerTweening) {
				//we are still animating just discard this
				return;
			}
			
			// The picker and canvas return to their stored positions; the state flags are reset
			// only in On_ColorPicker_Closed when the hide tween ends, so clicks in between are
			// discarded by the tweening check above.
			if(isColorPickerActive) {
				// Close Color Picker
				hideColorPickerTween = TweenPosition.Begin(ColorPicker,ColorPickerAnimSpeed, colorPickerStartPos);
				TweenPosition.Begin(Canvas,ColorPickerAnimSpeed, canvasStartPos);
				EventDelegate.Add(hideColorPickerTween.onFinished, On_ColorPicker_Closed,true);
			}
			
			// go is null when the close click came from outside the palette, which keeps the
			// current colour.
			if(go != null) {
				
				TBLog.LogInfo("Color: "+go.name);
				// Takes the colour at the button's index in ColorButtons, matching the order built
				// in SetUpColors.
				color = colors[ColorButtons.IndexOf(go)];
			}
			
			// While the eraser is active the drawer keeps white; the new colour is applied when a
			// brush or the fill tool is next chosen.
			if(activeTool != Button_Eraser) {
				PaintDrawer.LineColor = color;
			}
			
	
		}
		
		/// <summary>
		/// Runs once when the hide tween ends; only from here can the picker be reopened and the
		/// drawer take input again.
		/// </summary>
		private void On_ColorPicker_Closed () {
			
			Button_ColorPicker.GetComponentInChildren<UISprite>().spriteName = Button_ColorPicker_InactiveTex.name;
			hideColorPickerTween = null;
			isColorPickerActive = false;
			PaintDrawer.enabled = true;
		}
		
		
		/// <summary>
		/// Reads three two-digit hex pairs as red, green and blue with full alpha, e.g. "1A2B3C"
		/// gives 26, 43, 60, 255; a string shorter than six characters makes Substring throw, and
		/// non-hex digits make byte.Parse throw.
		/// </summary>
		private Color32 HexToColor (string hex) {
			byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
			
			return new Color32(r,g,b,255);
		}
		
		/// <summary>
		/// LateUpdate runs only while this component is enabled, so the close-click check also
		/// stops while interaction is off.
		/// </summary>
		private void LateUpdate () {
			if(isColorPickerActive) {
				CheckFor_ColorPicker_CloseClick();
			}
		}
	}
}
