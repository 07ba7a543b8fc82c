/*
 * Makes the helper copy TargetToFollow's local pose on each physics step while it is not pressed,
 * and leaves movement to the added UIDragObject while it is pressed. The tilt controller is paused
 * for the whole drag. The first press frees the object and raises OnFreed a single time. Every
 * press or release also releases the core object's physics.
 */
using System;
using UnityEngine;

public class PhysicsDragObject : IgnoreTimeScale {

	public Transform TargetToFollow;
	public Joint TargetToFollowSpring;
	public CoreObjectHelper CoreObjectHelper;

	private UIDragObject uiDragObject;
	private bool isAlreadyFreed = false;
	private bool allowUpdates = true;

	public event Action OnFreed;

    public void Start()
    {
		uiDragObject = gameObject.AddComponent<UIDragObject>();
		uiDragObject.target = gameObject.transform;
    }

	public Transform TargetToDrag{
		get{
			return uiDragObject.target;
		}
		set{
			uiDragObject.target = value;
		}
	}
	
	/// <summary>
	/// On release the spring's body is woken so the joint responds at once, and following resumes.
	/// On press the object is freed.
	/// </summary>
	private void OnPress(bool pressed)
	{ 
		this.CoreObjectHelper.PressEventOccured(pressed);
		
		if(!pressed)
		{
			TargetToFollowSpring.rigidbody.WakeUp();
			setDeviceControllerActive(true);
		}
		else 
		{
			setDeviceControllerActive(false);	
			BecomeFree();
		}

		allowUpdates = !pressed; // inverted.
	}

	public void BecomeFree(){
		if(!isAlreadyFreed) 
		{
			isAlreadyFreed = true;
			if(OnFreed != null) OnFreed();	
		}
	}

	private void FixedUpdate()
	{
		if(allowUpdates)
		{
			transform.localPosition = TargetToFollow.localPosition;
			transform.localRotation = TargetToFollow.localRotation;
		}
	}

	private void OnDestroy()
	{
		Destroy(uiDragObject);
	}

	private void setDeviceControllerActive(bool active)
	{
		XTiltController xTiltController = gameObject.GetComponent<XTiltController>();
        if(xTiltController!=null) {
			xTiltController.enabled = active;
        }
 	}

}
