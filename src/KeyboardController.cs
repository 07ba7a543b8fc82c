/*
 * Lays out, switches and slides a standard keyboard and a specials keyboard, and exposes itself
 * through the static Instance. Start sizes both keyboards to the screen and subscribes to their
 * key presses. Each press either swaps the active keyboard, hides the keyboard, or is forwarded to
 * KeyPressedEvent. ShowKeyboard and HideKeyboard flip KeyboardVisible, move the keyboard to the
 * opened or closed marker, and raise KeyboardVisibilityEvent only when the state changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using com.next.nguiextensions;

public class KeyboardController : MonoBehaviour
{
	public event KeyboardEventHandler KeyPressedEvent;
	public event KeyboardVisibilityChangedEventHandler KeyboardVisibilityEvent;
	/// <summary>
	/// Horizontal sizes and spacings are in points of a 1024-wide layout and are scaled to the real
	/// screen width. RowShiftHorizontal is indexed by RowIndex, so it needs one entry per row.
	/// </summary>
	public float LeftPadding = 7;
	public float KeyHorizontalSpacing = 14;
	public float KeyVerticalSpacing = 10;
	public float KeyWidth = 67;
	public float KeyHeight = 75;
	public List<float> RowShiftHorizontal = new List<float>(){0, 22, 0, 22};
	public float OpenCloseDuration = 0.3f;
	public bool KeyboardVisible;
	public UISprite KeyboardBackground;
	public OnScreenKeyboard StandardKeyboard;
	public OnScreenKeyboard SpecialsKeyboard;
	public UIPanel KeyboardPanel;
	public GameObject OnOpenedPositionMarker;
	public GameObject OnClosedPositionMarker;
	/// <summary>
	/// Assigned in Start, so callers can reach it only after this component's Start has run.
	/// </summary>
	public static KeyboardController Instance;
	
	// Use this for initialization
	void Start ()
	{
		Instance = this;
		InitKeyboards();
		// Does nothing unless KeyboardVisible was already true, since HideKeyboard only acts on a
		// visible keyboard.
		HideKeyboard(false);
	}
	
	private void InitKeyboards()
	{
		adaptKeyboardToScreenSize(StandardKeyboard);
		adaptKeyboardToScreenSize(SpecialsKeyboard);
		StandardKeyboard.KeyPressed += keyPressed;
		SpecialsKeyboard.KeyPressed += keyPressed;
		StandardKeyboard.ResetsToLowerCase = true;
	}
	
	void OnDestroy()
	{
		StandardKeyboard.KeyPressed -= keyPressed;
		SpecialsKeyboard.KeyPressed -= keyPressed;
	}
	
	void adaptKeyboardToScreenSize(OnScreenKeyboard keyboard)
	{
		Vector2 windowSize = gameObject.GetScreenSizeInNGUIPoints();
		float x = 0;
		float horizSpace = windowSize.x * KeyHorizontalSpacing / 1024;
		float keyWidth = windowSize.x * KeyWidth / 1024;
		float leftPadding = windowSize.x * LeftPadding / 1024;
		foreach (var key in keyboard.Keys)
		{
			// x restarts at each column-0 key, so Keys must list a row's keys consecutively in
			// column order.
			if (key.ColumnIndex == 0)
			{
				x = 0;
			}
			// Sprite width is rescaled in place; for example, 67 becomes 134 on a 2048-point-wide
			// screen.
			key.Sprite.width = (int)(windowSize.x * key.Sprite.width / 1024);
			float horizontalOffset = windowSize.x * RowShiftHorizontal[key.RowIndex] / 1024;
			// At 1024 points, with a 67-wide key, x at 0 and a row shift of 22, this gives 0 + (67
			// + 14 - 0) + 22 = 103. Wider keys are pulled left by half their extra width. Rows
			// step down by the sprite height plus the unscaled KeyVerticalSpacing.
			key.transform.localPosition = new Vector3(x + (key.Sprite.width + horizSpace - (key.Sprite.width - keyWidth) / 2) + horizontalOffset, key.Sprite.height * - key.RowIndex - KeyVerticalSpacing * key.RowIndex,0);
			x += key.Sprite.width + horizSpace;
		}

		Transform keyboardContainerTransform = keyboard.Keys[0].gameObject.transform.parent;
		// The parent of Keys[0] is treated as the container of all keys, so each keyboard needs at
		// least one key.
		keyboardContainerTransform.localPosition = new Vector3(-windowSize.x / 2 - keyWidth / 2 - leftPadding / 2, keyboardContainerTransform.localPosition.y, 0);
		KeyboardBackground.width = (int) windowSize.x;
	}
	
	void keyPressed(OnScreenKeyboard sender, OnScreenKeyboardArguments e)
	{
		// Key classes not matched in this chain are ignored and never reach KeyPressedEvent.
		if (e.KeyPressed.KeyClass == KeyClass.ShowSpecialsKeyboard)
		{
			SpecialsKeyboard.gameObject.SetActive(true);
			StandardKeyboard.gameObject.SetActive(false);
		}
		else if (e.KeyPressed.KeyClass == KeyClass.ShowStandardKeyboard)
		{
			SpecialsKeyboard.gameObject.SetActive(false);
			StandardKeyboard.gameObject.SetActive(true);
		}
		else if (e.KeyPressed.KeyClass == KeyClass.HideKeyboard)
		{
			HideKeyboard(true);
		}
		else if (e.KeyPressed.KeyClass == KeyClass.Normal)
		{
			callKeyPressed(sender, e);
		}
		else if(e.KeyPressed.KeyClass == KeyClass.Backspace)
		{
			callKeyPressed(sender, e);
		}
		else if(e.KeyPressed.KeyClass == KeyClass.Return)
		{
			callKeyPressed(sender, e);
		}
	}
	
	private void callKeyPressed(OnScreenKeyboard sender, OnScreenKeyboardArguments e)
	{
		if (KeyPressedEvent != null)
		{
			KeyPressedEvent.Invoke(sender, e);
		}
	}
	
	public void ShowKeyboard(bool animated)
	{
		ShowKeyboard(animated, OnScreenKeyboard.ReturnKeyStyle.Default);
	}
	
	public void ShowKeyboard(bool animated, OnScreenKeyboard.ReturnKeyStyle returnKeyStyle)
	{		
		// Calls made while the keyboard is already visible change nothing and raise no event.
		if (!KeyboardVisible)
		{
			KeyboardVisible = true;
			
			StandardKeyboard.gameObject.SetActive(true);
			SpecialsKeyboard.gameObject.SetActive(false);
			
			StandardKeyboard.UpdateReturnKeyStyle(returnKeyStyle);
			SpecialsKeyboard.UpdateReturnKeyStyle(returnKeyStyle);
			
			if (animated)
			{
				// Animated moves tween KeyboardPanel, while unanimated moves set this object's own
				// position directly.
				TweenPosition tween = getOrCreatePositionTween(OnOpenedPositionMarker.transform.localPosition);
				tween.Play(true);
			}
			else
			{
				transform.localPosition = OnOpenedPositionMarker.transform.localPosition;
			}
			
			if (KeyboardVisibilityEvent != null)
			{
				KeyboardVisibilityEvent.Invoke(KeyboardVisible);
			}
		}
	}
	
	public void HideKeyboard(bool animated)
	{
		if (KeyboardVisible)
		{
			KeyboardVisible = false;
			StandardKeyboard.gameObject.SetActive(false);
			SpecialsKeyboard.gameObject.SetActive(false);
			if (animated)
			{
				TweenPosition tween = getOrCreatePositionTween(OnClosedPositionMarker.transform.localPosition);
				tween.Play(true);
			}
			else
			{
				transform.localPosition = OnClosedPositionMarker.transform.localPosition;
			}
			
			if (KeyboardVisibilityEvent != null)
			{
				KeyboardVisibilityEvent.Invoke(KeyboardVisible);
			}
		}
	}
	
	/// <summary>
	/// Gets the or create position tween.
	/// </summary>
	/// <returns>
	/// The or create position tween.
	/// </returns>
	/// <param name='endPosition'>
	/// MUST BE IN LOCAL COORDINATES
	/// </param>
	TweenPosition getOrCreatePositionTween(Vector3 endPosition)
	{
		TweenPosition result = KeyboardPanel.GetOrAddComponent<TweenPosition>();
		// The tween is disabled while it is reconfigured, and the caller's Play(true) starts it
		// again. Because from is the panel's current position, a reversal in mid-slide starts from
		// wherever the panel is.
		result.enabled = false;
		result.duration = OpenCloseDuration;
		result.from = KeyboardPanel.transform.localPosition;
		result.to = endPosition;
		result.ResetToBeginning();
		return result;
	}
}
