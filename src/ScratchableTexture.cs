/*
 * Implements a scratch layer over a UITexture, using a mask texture at reduced resolution that is
 * bound to the widget's material as _MaskTex and starts filled with opaque white. Awake prepares a
 * shrunken brush copy and the mask, and Start adds a cursor object beside this one. While NGUI
 * reports a press, Update stamps the brush into the mask along the path between the last two
 * cursor positions. On release, the share of mask pixels with zero alpha is measured, and above
 * MinScratchedPixelsInPercent the event fires, which fills the whole mask with clear and switches
 * off the collider.
 */
using com.next.utils;
using System;
using UnityEngine;
using com.seldelix.reader.utils.file;

public class ScratchableTexture : MonoBehaviour {

	private Collider scratchCollider;

	public event Action OnMinScratchedPixelsReached;
	private Transform CursorObj;
	public Texture2D MaskBrush;
	private Texture2D scaledCopyOfMaskBrush;
	[HideInInspector]
	public Texture MainTexture {
		get {
			return mainTexture;
		}
		set {
			mainTexture = value;
			updateMainTexture();
		}
	}
	private bool pressed;

	private Texture2D MaskTexture;
	private Vector3 currentPos;
	private Vector3 lastPos;
	private Vector3 lastToCurrent;

	private string DEFAULT_BRUSH_TEX = "Images/scratch_circle_brush";
	private string CURSOR_NAME = "Cursor";

	private Color resetScratchColor = Color.white;
	private Color scratchColor = Color.clear;

	[SerializeField]
	private Texture mainTexture;

	public UITexture uiTexture;
	/// <summary>
	/// Mask and brush are kept at 1/MaskScaleFactor of full resolution, so cursor positions are
	/// divided by it before stamping; with 2, a 512x512 main texture gets a 256x256 mask.
	/// </summary>
	private float MaskScaleFactor = 2;
	public int MinScratchedPixelsInPercent = 60;

	private void Awake() {
		if (MaskBrush == null) {
			MaskBrush = loadDefaultMaskBrush();
		}
		scaledCopyOfMaskBrush = getScaledCopyOfMaskBrush();
		if (mainTexture != null) {
			updateMainTexture();
		}
		scratchCollider = GetComponent<Collider>();

		// Subscribed here, the event is never null after Awake, and passing the threshold reveals
		// everything and stops further presses reaching this collider.
		OnMinScratchedPixelsReached += ScratchAll;
		OnMinScratchedPixelsReached += disabelCollider;
	}

	private void Start() {
		createDrwaingCursor();
	}

	private Texture2D getScaledCopyOfMaskBrush()
	{
		var textureCopy = TBUtils.CopyTexture2D(MaskBrush);
		TextureScale.Point(textureCopy, (int)(textureCopy.height/MaskScaleFactor), (int)(textureCopy.width/MaskScaleFactor));
		return textureCopy;
	}

	private Texture2D loadDefaultMaskBrush()
	{
		var tex =  Resources.Load (DEFAULT_BRUSH_TEX) as Texture2D;
		return tex;
	}	

	private void updateMainTexture() {
		Material tmp = uiTexture.material;
		// The material is copied before the texture is assigned, so other widgets sharing the
		// original material keep their own main texture.
		uiTexture.material = new Material(tmp);
		uiTexture.material.mainTexture = mainTexture;
		ResetScratchedPixels();
	}

	private void disabelCollider()
	{
		scratchCollider.enabled = false;
	}

	private void enableCollider() 
	{
		scratchCollider.enabled = true;	
	}

	public void ScratchAll()
	{
		createAndFillMaskTextureWithColor(scratchColor);
	} 

	public void ResetScratchedPixels()
	{
		createAndFillMaskTextureWithColor(resetScratchColor);
		if (scratchCollider != null) {
			enableCollider();
		}
	}

	private void createDrwaingCursor() {
		CursorObj = NGUITools.AddChild(gameObject.transform.parent.gameObject).transform;
		CursorObj.gameObject.name = CURSOR_NAME;
	} 

	private void createAndFillMaskTextureWithColor(Color fillColor) {
		Color[] colors = new Color[ mainTexture.width * mainTexture.height];
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = fillColor;
		}
		// The mask is created and bound to the material only once; later calls just refill its
		// pixels.
		if (MaskTexture == null) {
			MaskTexture = new Texture2D(	(int) (mainTexture.width/MaskScaleFactor), 
				(int) (mainTexture.height/MaskScaleFactor), 
				TextureFormat.ARGB32, 
				// Texture-2-D-no-MipMaps
				false);
			uiTexture.material.SetTexture ("_MaskTex", MaskTexture);
		}
		MaskTexture.SetPixels (colors);
		MaskTexture.Apply();
	}

	private void OnPress (bool isDown) {
		pressed = isDown;
		if (pressed) {
			// Recording the press point here makes the first drawn segment start at the press
			// rather than where the previous stroke ended.
			UpdateCursorPosition ();
		} else {
			checkIfMinScratchedPixelsReached();
		}
	}

	private void Update () {
		if (pressed) {
			UpdateCursorPosition();

			var distance = lastToCurrent.magnitude;
			var scale = transform.localScale;
			var offset = transform.localPosition;
			// One splat per 25 local units of movement (50 / MaskScaleFactor): a 60-unit move
			// gives CeilToInt(2.4) = 3 splats at 0, 1/3 and 2/3 of the way; no movement gives 0
			// and draws nothing.
			var mult =  Mathf.CeilToInt(distance / (50/MaskScaleFactor));

			var toAdd = lastToCurrent / mult;
			TBLog.LogWarning("draw on tex "+ uiTexture.name);

			for (int i = 0; i < mult; i++) {
				var position = (lastPos +  toAdd * i)/MaskScaleFactor;

				AddSplatToMask(scale, offset, position);
			}
		}
	}

	private void AddSplatToMask (Vector3 scale, Vector3 offset, Vector3 pos) {
		// Shifts the halved position so the widget centre maps to the mask centre, e.g. pos (0,0)
		// with zero offset on a 256x256 mask lands at pixel (128,128).
		var tempX = (int)(pos.x + (MaskTexture.width / 2f) - (offset.x / 2));
		var tempY = (int)(pos.y + (MaskTexture.height / 2f) - (offset.y / 2));
		DrawToTexture.MinSubtractiveSplatAlphaToTexture(MaskTexture, tempX, tempY, scaledCopyOfMaskBrush);
	}

	private void UpdateCursorPosition() {

		var drawCursor = UICamera.lastHit.point;
		drawCursor.z = CursorObj.position.z;
		CursorObj.position = drawCursor;
		drawCursor = CursorObj.localPosition;

		lastPos = currentPos;
		currentPos = drawCursor;
		lastToCurrent = -lastPos + currentPos;
	}

	private void checkIfMinScratchedPixelsReached()
	{
		var result = getScratchedPixelsInPercentage();
		// The comparison is strict and the percentage truncated, so 60.9% scratched does not pass
		// the default of 60.
		if ((result > MinScratchedPixelsInPercent)
			&& (OnMinScratchedPixelsReached != null))
		{
			OnMinScratchedPixelsReached();
		}
	}

	private int getScratchedPixelsInPercentage()
	{
		var pixels = MaskTexture.GetPixels();
		float totalPixels = pixels.Length;
		float scratchedPixelsCount = 0;
		for (int i = 0; i < totalPixels; i++) {
			// A pixel counts as scratched only once its alpha reaches zero; partly erased pixels
			// do not count.
			if (pixels[i].a <= 0) {
				scratchedPixelsCount++;
			} 
		}

		return (int)((scratchedPixelsCount/totalPixels) * 100);
	}

	private void OnDestroy()
	{
		if (CursorObj != null) {
			NGUITools.Destroy (CursorObj.gameObject); 
			NGUITools.Destroy (scaledCopyOfMaskBrush);
		}
	}
}
