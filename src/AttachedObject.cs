/*
 * Lets the user drag an attached object along a fixed animation path. Setting AnimationTask
 * converts the task's frames into NGUI space and adds a box collider, grown to a minimum touch
 * size if needed, then enables dragging. While the object is pressed and input is detected, each
 * Update moves the shared cursor transform to NGUI's last raycast hit and reads its local
 * position. It then applies the nearest transformed frame within a window around the current
 * frame, so the object snaps to path points near the finger. Pressing stops hint animations and
 * releasing restarts them.
 */
using UnityEngine;
using System.Collections.Generic;
using com.seldelix.epub.model.wrapper;
using com.seldelix.epub.model.inner;
using com.seldelix.reader.presentation.animation;
using com.next.utils;
using com.next.nguiextensions;

public class AttachedObject : MonoBehaviour
{
	public Camera uiCamera;
	/// <summary>
	/// Helper transform that turns the world hit point into local coordinates. When not assigned,
	/// Start looks it up by name and shares it with every instance.
	/// </summary>
	public Transform Cursor;

	private const int INVALID_INDEX = -1;
	/// <summary>
	/// Only frames within this many indices of curFrame are searched. For example, curFrame 20
	/// searches indices 5 to 34.
	/// </summary>
	private const int FRAME_WINDOW = 15;
	/// <summary>
	/// When true, setupBoxCollider adds a half-transparent texture sized to the collider so the
	/// touch area is visible.
	/// </summary>
	public static bool ShowTouchArea = false;
	private static Vector2 minTouchSizeInInch = new Vector2(0.2f, 0.2f);

	private bool initialized;
	private bool pressed;
	private TBAbsoluteAnimationTask animationTask;
	private List<TransformedAnimationFrame> transformedFrames;
	/// <summary>
	/// Index of the last matched frame. It starts at 0 and only changes when closestPositionToTouch
	/// finds a frame within the threshold.
	/// </summary>
	private int curFrame;
	/// <summary>
	/// Sentinel that inputDetected uses to mean that no input position was read this frame.
	/// </summary>
	private static Vector2 INVALID_VECTOR = new Vector2(float.MaxValue, float.MaxValue);
	/// <summary>
	/// Replaced in setupBoxCollider by the collider's diagonal, so 100 applies only until
	/// AnimationTask is set.
	/// </summary>
	private float distanceThreshold = 100f;

	void Start()
	{
		// Falls back to the camera NGUI assigns to this object's layer when none was set in the
		// inspector.
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer (gameObject.layer);
		}

		if (Cursor == null) {
			// Requires a scene object with exactly this name.
			Cursor = GameObject.Find ("ATTACHED_OBJECTS_CURSOR").transform;
		}
	}

	void Update()
	{
		// All three must hold: there is input this frame, AnimationTask has been set, and NGUI has
		// reported a press on this collider.
		if (inputDetected && initialized && pressed) 
		{
			Vector2 inputPosition = GetInputPosition();
			moveObjectToPosition(inputPosition);
		}
	}

	void OnPress(bool isDown)
	{
		// NGUI sends OnPress to the object whose collider was pressed; the flag stays true until
		// release.
		pressed = isDown;

		if (pressed)
		{
			TBHintManager.Instance.StopAnimatingHints();
		}
		else
		{
			TBHintManager.Instance.StartAnimatingHints();
		}
	}

	private bool inputDetected
	{
		get
		{
			// Mouse button 0 wins over touches. A touch counts only in its Began phase.
			Vector2 inputPosition = INVALID_VECTOR;
			if (Input.GetMouseButton (0)) { 
				inputPosition = Input.mousePosition;
			} else if (Input.touchCount > 0) { 
				if (Input.GetTouch (0).phase == TouchPhase.Began) {
					inputPosition = Input.GetTouch (0).position;
				}
			}
			return inputPosition != INVALID_VECTOR;
		}
	}

	private Vector2 GetInputPosition ()
	{
		// The cursor keeps its own z, so only x and y follow the hit. Its local position is then
		// in the cursor parent's space, and the return drops z.
		Vector3 pos = UICamera.lastHit.point;
		pos.z = Cursor.position.z;
		Cursor.position = pos;

		return Cursor.localPosition;
	}

	public TBAbsoluteAnimationTask AnimationTask
	{
		// Setter only. The order matters: frames and collider must exist before initialized lets
		// Update call moveObjectToPosition.
		set
		{ 
			animationTask = value;
			initializeTransformedFrames (value);
			setupBoxCollider (value);
			initialized = true;
		}
	}

	private void initializeTransformedFrames(TBAnimationTask animationTask)
	{
		// Keeps one entry per animation frame in the same order, so transformedFrames[i] matches
		// AnimationFrames[i].
		transformedFrames = new List<TransformedAnimationFrame>();
		List<TBAnimationFrame> frames = animationTask.AnimationFrames;
		foreach (TBAnimationFrame frame in frames)
		{
			transformedFrames.Add(animationTask.transformFrameToNGUISpace(frame));
		}
	}

	private void setupBoxCollider(TBAnimationTask animationTask)
	{
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		animationTask.AnimatedSprite.AutoresizeBoxCollider ();
		Vector2 size = new Vector2 (
			NGUIToolsX.PixelToInch (gameObject, animationTask.AnimatedSprite.Size.x), 
			NGUIToolsX.PixelToInch (gameObject, animationTask.AnimatedSprite.Size.y));
		// A width under the minimum is raised to the minimum in pixels, and the height is scaled
		// to keep the collider's aspect ratio. For example, a 40x80 collider becomes px(0.2in) by
		// twice that.
		if (size.x < minTouchSizeInInch.x) 
		{
			Vector2 newSize = new Vector2 (
				NGUIToolsX.InchToPixel (gameObject, minTouchSizeInInch.x), 
				NGUIToolsX.InchToPixel (gameObject, minTouchSizeInInch.x) * (boxCollider.size.y / boxCollider.size.x));
				
			boxCollider.size = newSize;
		}
		// Same for height, with the width scaled by the collider's aspect ratio.
		if (size.y < minTouchSizeInInch.y) {
			Vector2 newSize = new Vector2 (
				NGUIToolsX.InchToPixel (gameObject, minTouchSizeInInch.x) * (boxCollider.size.x / boxCollider.size.y),
				NGUIToolsX.InchToPixel (gameObject, minTouchSizeInInch.y));

			boxCollider.size = newSize;
		}

		// A touch must be within the collider's diagonal of a frame position to match. For
		// example, a 30x40 collider gives a threshold of 50.
		distanceThreshold = Mathf.Sqrt (Mathf.Pow (boxCollider.size.x, 2f) + Mathf.Pow (boxCollider.size.y, 2f));

		if(ShowTouchArea)
		{
			GameObject gameObjectWithTexture = new GameObject("DEBUG_AttachedObject");
			gameObjectWithTexture.transform.parent = gameObject.transform;
			gameObjectWithTexture.transform.localScale = Vector3.one;
			gameObjectWithTexture.transform.localPosition = Vector3.zero;

			UITexture texture = TBUIUtils.AddTextureToGameObject("DEBUG_AttachedObject", gameObjectWithTexture);
			texture.mainTexture = Resources.Load("Images/Debug/attachedObject", typeof(Texture)) as Texture;
			texture.alpha = 0.5f;
			texture.width = (int)boxCollider.size.x;
			texture.height = (int)boxCollider.size.y;
			texture.depth = 100;
		}
	}

	private void moveObjectToPosition(Vector2 inputPosition)
	{
		// When no frame is close enough, the object stays where it is.
		int i = closestPositionToTouch (inputPosition);
		if (i != INVALID_INDEX) {
			animationTask.ApplyTransformedFrame (transformedFrames [i]);
		}
	}

	/// <summary>
	/// Linear search over the clamped window. Because the comparison is strict, the earlier index
	/// wins a tie. An empty frame list, or no frame within the threshold, returns INVALID_INDEX and
	/// leaves curFrame unchanged.
	/// </summary>
	private int closestPositionToTouch (Vector2 inputPosition)
	{
		int ret = INVALID_INDEX;
		int start = curFrame - FRAME_WINDOW;
		start = start < 0 ? 0 : start;
		int end = curFrame + FRAME_WINDOW;
		// The end bound is exclusive, so clamping it to Count keeps i inside the list.
		end = end >= transformedFrames.Count ? transformedFrames.Count : end;

		float minimumDistance = float.MaxValue;
		for (int i = start; i < end; i++) {
			TransformedAnimationFrame frame = transformedFrames[i];
			Vector2 distanceVector = inputPosition - frame.Position;
	        float distance = Mathf.Sqrt (Mathf.Pow (distanceVector.x, 2f) + Mathf.Pow (distanceVector.y, 2f));
	        if(distance < minimumDistance && distance <= distanceThreshold)
			{
				minimumDistance = distance;
				ret = i;
				// Updated on each improvement, so after the loop it equals the returned index and
				// the next search centres on it.
				curFrame = ret;
			}
		}
		return ret;
	}

}
