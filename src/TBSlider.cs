/*
 * Wraps an NGUI UISlider and two step buttons, and exposes value changes, thumb press and thumb
 * release as C# events. Awake sets the drawing depth, hooks the thumb's press listener and copies
 * the step count into the slider.
 */
using UnityEngine;
using System;

public class TBSlider : MonoBehaviour
{   
	public int NumberOfSteps = 6;
	public UIButton up, down;
	public UIButton fg;
	public UIButton bg;
	public UIButton thumb;
	public UISlider slider;
	public float ManuelStepSize = (1f/6f);
	
	private int depth;

	public event Action<float> OnProgressChanged;
	public event Action OnSliderStartDrag;
	public event Action<float> OnSliderRelease;

	public int Depth
	{
   		get { return depth; }
   		set
   		{
   			depth = value;
			slider.foregroundWidget.depth = depth;
			slider.backgroundWidget.depth = depth;
			// The thumb draws one level above the track so it stays on top.
			slider.thumb.GetComponent<UIWidget>().depth = depth + 1;

			up.GetComponentInChildren<UISprite>().depth = depth;
			down.GetComponentInChildren<UISprite>().depth = depth;
		} 
	}

	void Awake()
	{
		Depth = 3;
		
		UIEventListener.Get(slider.thumb.gameObject).onPress += OnSliderPress;
		
		slider.numberOfSteps = NumberOfSteps;
		
		// ManuelStepSize is recomputed as 1/NumberOfSteps, e.g. 6 steps gives about 0.1667 per
		// button press. It keeps its inspector value if NumberOfSteps is zero or less.
		if (NumberOfSteps > 0)
			ManuelStepSize = 1.0f/NumberOfSteps;
	}

	public void ProgressChanged()
	{
		// Reads UIProgressBar.current, so it only reports a value while NGUI is dispatching a
		// change callback.
		if (UIProgressBar.current != null && OnProgressChanged != null)
		{		
			OnProgressChanged(UIProgressBar.current.value);
		}
	}
	
	private void OnSliderPress(GameObject go, bool isPressed)
	{
		if (isPressed)
		{
			if (OnSliderStartDrag != null)
			{
				OnSliderStartDrag();
			}
		}
		else if (OnSliderRelease != null)
		{
			OnSliderRelease(slider.value);
		}
	}

	public void SlideUp()
	{
		slider.value += ManuelStepSize;

		// A button step is reported through OnSliderRelease, the same way as releasing the thumb.
		if (OnSliderRelease != null)
			OnSliderRelease(slider.value);
	}
	
	public void SlideDown()
	{
		slider.value -= ManuelStepSize;
		
		if (OnSliderRelease != null)
			OnSliderRelease(slider.value);
	}

	public void EnableInteraction()
	{
		this.slider.enabled = true;
		this.slider.thumb.collider.enabled = true;
		this.thumb.isEnabled = true;
		this.fg.isEnabled = true;
		this.bg.isEnabled = true;
		this.up.isEnabled = true;
		this.down.isEnabled = true;
	}
	
	public void DisableInteraction()
	{
		this.slider.enabled = false;
		// Disabling the thumb collider stops it from receiving presses as well as drags.
		this.slider.thumb.collider.enabled = false;
		this.thumb.isEnabled = false;
		this.fg.isEnabled = false;
		this.bg.isEnabled = false;
		this.up.isEnabled = false;
		this.down.isEnabled = false;
	}
	
	private void debug(float progress)
	{
		TBLog.LogWarning("ProgressChangedTo : " + progress);
	}

	public void SetProgress(float newProgress)
	{
		this.slider.value = newProgress;
	}
}
