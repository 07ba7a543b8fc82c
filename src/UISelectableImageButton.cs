/*
 * Swaps the sprite of an NGUI UISprite to reflect a button's selected, pressed, dragged and
 * enabled state. Enabling or disabling the component also toggles its collider, and UpdateImage
 * chooses the disabled, selected or normal sprite from those states. Update times how long a press
 * is held; after 0.2 s without a drag, DelayedPress shows the pressed sprite. A drag reverts to
 * the normal sprite, and a release after a drag re-evaluates the state.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UISelectableImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
    public string selectedSprite;

    /// <summary>
    /// Seconds a press must be held before the pressed sprite appears; the field is static, so
    /// every instance shares it.
    /// </summary>
    private static float isPressedDelay = 0.2f;

    private bool Selected;
    private bool Pressed;
    private bool Dragged;
    private float TimerCounter;

    public bool IsSelected
    {
        get { return Selected; }
        set 
        { 
            Selected = value;
            UpdateImage();
        }
    }

    public bool IsPressed
    {
        get { return Pressed; }
        set 
        { 
            Pressed = value;
            UpdateImage();
        }
    }
    
    /// <summary>
    /// True only when a collider exists and the component is enabled; the setter keeps the
    /// collider's enabled flag in step.
    /// </summary>
    public bool isEnabled
	{
		get
		{
			Collider c = collider;
			return c && enabled;
		}
		set
		{
			if (enabled != value)
			{
				enabled = value;
				Collider c = collider;
				if (c && c.enabled != value)
				{
					c.enabled = value;
				}
				UpdateImage();
			}
		}
	}
    
    void Awake()
    {
        if (target == null){
            target = GetComponentInChildren<UISprite>();
        }
    }
    
    void OnEnable()
    { 
        if (collider != null){
            collider.enabled = true;
        }
        UpdateImage();

    }
    
    void OnDisable()
    {
        if (collider != null){
            collider.enabled = false;
        }
        UpdateImage();
    }
    
    public void UpdateImage()
    { 
        if (target != null)
        {
			// With no collider, isEnabled is false, so such a button always shows disabledSprite.
			if (isEnabled)
            {
                if (IsSelected)
                {
                    target.spriteName = selectedSprite;
                }
                else
                {
                    target.spriteName = normalSprite;
                }
            }
            else
            {
                target.spriteName = disabledSprite;
            }
            target.MakePixelPerfect(); 
        }
    }
    
    void OnHover (bool isOver)
	{
	}
    
    void OnDrag ()
    {
        Dragged = true;
        if (target.spriteName != normalSprite &&  target.spriteName != selectedSprite)
        {
            target.spriteName = normalSprite;
            target.MakePixelPerfect();
        }
    }
    
    void OnPress (bool pressed)
	{
        // Assigned to the field rather than through IsPressed, so a press alone triggers no
        // UpdateImage.
        Pressed = pressed;
        if (!pressed)
        {
            if (Dragged)
            {
                Dragged = false;
                UpdateImage();
            }
            else
            {
                // A plain release leaves pressedSprite showing until something else calls
                // UpdateImage.
                target.spriteName = pressedSprite;
                target.MakePixelPerfect();
            }
        }
	}
    
    private void DelayedPress()
    {
        if (target.spriteName == pressedSprite){
            return;
        }
        // A selected button keeps its selected sprite while held.
        if (Pressed && target.spriteName != selectedSprite)
        {
            target.spriteName = pressedSprite;
            target.MakePixelPerfect();
        }
        else
        {
            UpdateImage();
        }
    }
    
    void Update()
    {
        if (Pressed){
            TimerCounter += Time.deltaTime;
        }
        else{
            TimerCounter = 0;
        }
        // At 60 fps, about 0.0167 s per frame, the counter passes 0.2 s on roughly the 13th held
        // frame. DelayedPress then runs every frame until release or drag.
        if (TimerCounter > isPressedDelay && !Dragged){ 
               DelayedPress();
        }
    }
}
