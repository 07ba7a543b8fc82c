using com.next.nguiextensions;
using com.next.utils;
using System.Collections;
using UnityEngine;

/// <summary>
/// Opens the on-screen keyboard when selected and, when CenterOnScreen is set, tweens the nearest
/// parent UIPanel so the field sits in the upper half of the screen. The panel is moved back on
/// deselection. The selection and position state is static, so all instances share it.
/// </summary>
public class TBUIInput : UIInput
{

	#region Member Variables

	#region private constants

	/// <summary>
	/// The animation speed in pixel per second
	/// </summary>
	private const float ANIMATION_SPEED_IN_PIXEL_PER_SECOND = 1000.0f;

	/// <summary>
	/// The keyboard delay in seconds
	/// </summary>
	private const float KEYBOARD_DELAY_IN_SECONDS = 0.5f;

	/// <summary>
	/// The waiting for frames.
	/// </summary>
	private const int waitForFrames = 10;

	#endregion

	#region Prefabs



	#endregion

	#region public fields / properties

	/// <summary>
	/// Gets or sets a value indicating whether true the inputfield should setup center on screen.
	/// </summary>
	/// <value><c>true</c> if center on screen; otherwise, <c>false</c>.</value>
	public bool CenterOnScreen = true;

	#endregion

	#region private fields / properties

	/// <summary>
	/// The last selected input.
	/// </summary>
	private static UIInput lastSelectedInput = null;

	/// <summary>
	/// the saved last version of the keyboard visibility state
	/// </summary>
	public static bool LastKeyboardVisibleState;

	#endregion

	#region statics

	#endregion

	#endregion
	/// <summary>
	/// The current parentTarget of the selected input
	/// </summary>
	private static GameObject currentCenterParentTarget;

	/// <summary>
	/// The position of the centerParent while selection
	/// </summary>
	private TweenPosition centerParentTargetPositionTween;

	/// <summary>
	/// The detect is true when the position is saved else false.
	/// </summary>
	private static bool isCenterParentTargetPositionSaved = false;

	/// <summary>
	/// The detect is true when the change of the list of input fields is allowed else false.
	/// </summary>
	private static bool shouldDetectInputfieldChange = true;

	/// <summary>
	/// The start center parent target position.
	/// </summary>
	private static Vector3 startCenterParentTargetPosition = Vector3.zero;

	/// <summary>
	/// Raises the select event.
	/// </summary>
	/// <param name="isSelected">If set to <c>true</c> is selected.</param>
	protected override void OnSelect(bool isSelected)
	{
		if (isSelected)
			OnSelectEvent();
		else OnDeselectEvent();
	}

	/// <summary>
	/// Raises the select event.
	/// </summary>
	protected void OnSelectEvent()
	{
		selection = this;

		if (mDoInit)
			Init();

		if (label != null && NGUITools.GetActive(this))
		{
			// Records the selection frame. Update acts on it only on a later frame, after NGUI has
			// finished its own selection handling.
			mSelectMe = Time.frameCount;
		}
	}

	/// <summary>
	/// Raises the deselect event.
	/// </summary>
	protected void OnDeselectEvent()
	{
		if (mDoInit)
			Init();

		if (label != null && NGUITools.GetActive(this))
		{
			mValue = value;
			// Deselection is resolved with a delay. If another input is selected within the
			// waiting frames, selection is no longer null and the change is handled as a switch
			// rather than a deselection.
			StartCoroutine(co_handleKeyboard());
			// If we have no text set, show the label that's used for the default value instead
			if (string.IsNullOrEmpty(mValue))
			{
				label.text = mDefaultText;
				label.color = mDefaultColor;
			}
			else label.text = mValue;
			Input.imeCompositionMode = IMECompositionMode.Off;
			RestoreLabelPivot();
		}

		selection = null;
		UpdateLabel();
	}

	/// <summary>
	/// Handles the keyboard opening and the detection of the start of action
	/// </summary>
	/// <returns>The enumerator</returns>
	private IEnumerator co_handleKeyboard()
	{
		for (int i = 0; i < waitForFrames; i++) // wait because ngui deselects the input later
											  yield return new WaitForEndOfFrame();

		// Only a real deselection reaches this point. A switch to another field is detected by
		// that field's Update instead.
		if (selection == null)
		{
			DetectInputfieldChange();
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{

		if (isSelected)
		{
			if (mDoInit)
				Init();

			// Runs once, on the first frame after the one stored in mSelectMe.
			if (mSelectMe != -1 && mSelectMe != Time.frameCount)
			{
				mSelectMe = -1;
				label.color = activeTextColor;
				DetectInputfieldChange();
				UpdateLabel();
			}

			if (mKeyboard != null)
			{
				string val = mKeyboard.text;

				// Hidden input keeps the keyboard text at "|" as a sentinel. Example: "|a" inserts
				// "a", and an empty text means the sentinel was deleted, so one backspace is
				// applied. A lone character that replaced the sentinel gets "|" put back in front
				// first.
				if (inputShouldBeHidden)
				{
					if (val != "|" && val.Length == 1) val = "|" + val;

					if (val != "|")
					{
						if (!string.IsNullOrEmpty(val)) Insert(val.Substring(1));
						else DoBackspace();

						mKeyboard.text = "|";
					}
				}
				else if (mCached != val)
				{
					mCached = val;
					value = val;
				}
                // backbuttonkeypress
				if (mKeyboard.done || !mKeyboard.active)
				{
					// A cancelled keyboard, such as one closed with the back button, drops the
					// field without Submit.
					if (!mKeyboard.wasCanceled)
						Submit();
					mKeyboard = null;
					isSelected = false;
                    mCached = string.Empty;
				}
			}
			else if (mCaret != null && mNextBlink < RealTime.time)
			{
				// The caret blink reuses the keyboard delay, so the caret toggles every 0.5 s.
				mNextBlink = RealTime.time + KEYBOARD_DELAY_IN_SECONDS;
				mCaret.enabled = !mCaret.enabled;
			}

			if (isSelected && mLastAlpha != label.finalAlpha)
				UpdateLabel();
		}
	}

	/// <summary>
	/// Detects the inputfield change and handles the action
	/// </summary>
	private void DetectInputfieldChange()
	{
		// Compares the shared lastSelectedInput with the current selection. None to some saves the
		// panel position, opens the keyboard and centers after a delay. Some to other reopens and
		// recenters at once. Some to none closes the keyboard and restores the position after a
		// delay.
		if (lastSelectedInput != selection)
		{
			if (isFirstSelection())
			{
				shouldDetectInputfieldChange = false;
				StartCoroutine(SelectInputfield());
				lastSelectedInput = selection;
			}
			else if (isSelectionChange())
			{
				shouldDetectInputfieldChange = false;
				ChangeSelectedInputfield(lastSelectedInput);
				lastSelectedInput = selection;
			}
			else if (isDeselection())
			{
				shouldDetectInputfieldChange = false;
				StartCoroutine(DeselectInputfield());
				lastSelectedInput = selection;
			}
		}
	}

    /// <summary>
    /// return true if last selected input == null and selection != null, else false
    /// </summary>
    /// <returns></returns>
    private bool isFirstSelection()
    {
        return lastSelectedInput == null && selection != null;
    }

    /// <summary>
    /// return true if last selected input != null and selection != null, else false
    /// </summary>
    /// <returns></returns>
    private bool isSelectionChange()
    {
        return lastSelectedInput != null && selection != null;
    }

    /// <summary>
    /// return true if last selected input != null and selection == null, else false
    /// </summary>
    /// <returns></returns>
    private bool isDeselection()
    {
        return lastSelectedInput != null && selection == null;
    }

	/// <summary>
	/// Selects the inputfield.
	/// </summary>
	/// <returns>The inputfield.</returns>
	private IEnumerator SelectInputfield()
	{
		setInputParentCenterTarget();
		mValue = string.Empty;
		openKeyboard();

		if (CenterOnScreen)
		{
			// Waits for the keyboard to come up before the panel is moved.
			yield return new WaitForSeconds(KEYBOARD_DELAY_IN_SECONDS);
			centerTargetOnInputfield();
		}
	}

	/// <summary>
	/// Change the selected inputfield.
	/// </summary>
	private void ChangeSelectedInputfield(UIInput oldInput)
	{
		mValue = string.Empty;
		openKeyboard();

		if (CenterOnScreen)
		{
			centerTargetOnInputfield();
		}
	}

	/// <summary>
	/// Deselects the inputfield.
	/// </summary>
	/// <returns>The inputfield.</returns>
	private IEnumerator DeselectInputfield()
	{
		closeKeyboard();

		if (CenterOnScreen)
		{
			yield return new WaitForSeconds(KEYBOARD_DELAY_IN_SECONDS);
			resetTargetPostion();
		}
	}

	/// <summary>
	/// Opens the keyboard.
	/// </summary>
	private void openKeyboard()
	{
		KeyboardController.Instance.ShowKeyboard(true);
	}

	/// <summary>
	/// Closes the keyboard.
	/// </summary>
	private void closeKeyboard()
	{
		KeyboardController.Instance.HideKeyboard(true);
	}

	/// <summary>
	/// Resets the target postion by animation
	/// </summary>
	private void resetTargetPostion()
	{
		if (currentCenterParentTarget != null)
		{
			// Tweens back to the position saved at the first selection, not to any intermediate
			// centered position.
			startCenterParentTargetTween(currentCenterParentTarget.transform.localPosition, startCenterParentTargetPosition);
			isCenterParentTargetPositionSaved = false;
			TBLog.LogInfo("debuglog -> DeselectedInputfield " + currentCenterParentTarget.name + " - " + currentCenterParentTarget.transform.localPosition + "   " + startCenterParentTargetPosition);
			currentCenterParentTarget = null;
		}
	}

	/// <summary>
	/// Centers the target on inputfield by animation
	/// </summary>
	private void centerTargetOnInputfield()
	{
		if (currentCenterParentTarget != null && selection != null)
		{
			Vector3 startPosition = currentCenterParentTarget.transform.localPosition;

			// Only y changes, and z is forced to 0. Example: with a screen 768 points high the
			// target is 768/4 = 192. A field at y = -100 inside the panel moves the panel to y =
			// 292.
			Vector3 endPosition = new Vector3(currentCenterParentTarget.transform.localPosition.x,
				getCenterOfUpperScreenHalf().y - TBUtils.getChildPositionInParent(currentCenterParentTarget, selection.gameObject, false).y, 0);

			startCenterParentTargetTween(startPosition, endPosition);
		}
	}

	/// <summary>
	/// Starts the centerParent target tween.
	/// </summary>
	/// <param name="startPosition">Start position.</param>
	/// <param name="endPosition">End position.</param>
	private void startCenterParentTargetTween(Vector3 startPosition, Vector3 endPosition)
	{
		centerParentTargetPositionTween = currentCenterParentTarget.AddMissingComponent<TweenPosition>();
		centerParentTargetPositionTween.from = startPosition;
		centerParentTargetPositionTween.to = endPosition;
		// Duration grows with distance. Example: 500 points takes 0.5 s, and an equal start and
		// end gives 0 s.
		centerParentTargetPositionTween.duration = Vector3.Distance(startPosition, endPosition) / (ANIMATION_SPEED_IN_PIXEL_PER_SECOND);
		centerParentTargetPositionTween.ResetToBeginning();
		centerParentTargetPositionTween.PlayForward();
		// The handler is one-shot, so repeated tweens on the reused TweenPosition do not stack
		// callbacks.
		EventDelegate.Add(centerParentTargetPositionTween.onFinished, animationFinished, true);
	}

	/// <summary>
	/// Animation the finished.
	/// </summary>
	private void animationFinished()
	{
		shouldDetectInputfieldChange = true;
	}

	/// <summary>
	/// Gets the center of upper screen half.
	/// </summary>
	/// <returns>The center of upper screen half.</returns>
	private Vector2 getCenterOfUpperScreenHalf()
	{
		Vector2 screenSize = NGUIToolsX.GetScreenSizeInNGUIPoints(this.gameObject);
		return new Vector2(screenSize.x / 2, screenSize.y / 4);
	}

	/// <summary>
	/// Sets the input parent anchor.
	/// </summary>
	private void setInputParentCenterTarget()
	{
		// Requires a UIPanel among the selected input's parents.
		currentCenterParentTarget = NGUITools.FindInParents<UIPanel>(selection.gameObject).gameObject;

		// The start position is saved only once, until resetTargetPostion clears the flag. Moving
		// between fields therefore keeps the original position for the final restore.
		if (!isCenterParentTargetPositionSaved)
		{
			isCenterParentTargetPositionSaved = true;
			startCenterParentTargetPosition = currentCenterParentTarget.transform.localPosition;
		}
	}
}
