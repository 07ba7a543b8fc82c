/*
 * Connects a draggable helper object to its core physics object. On Start it removes the touch
 * drag script or the tilt controller from the helper unless the matching flag is set. It then
 * passes the drag script's one-time freed event on as its own OnFreed. Physics settings go
 * straight to the core object's CoreObjectHelper.
 */
using System;
using UnityEngine;

public class FreeObject : MonoBehaviour 
{
	public GameObject DragHelper;
	public GameObject CoreObject;
	public bool ControlledByTouch = false;
	public bool ControlledByDevice = false;

	public event Action OnFreed;

	void Start () 
	{
		SetupControll();
	}

	public PhysicsProperties PhysicsProperties
	{
		set{
			CoreObjectHelper.PhysicsProperties = value;
		}
	}

	/// <summary>
	/// Returns -1 when the helper has no UIWidget; in that case the setter does nothing.
	/// </summary>
	public int DragHelperDepth
	{
		get
		{
			int depth = -1;
			UIWidget widget = DragHelper.GetComponent<UIWidget>();
			if(widget != null) {
				depth = widget.depth;
			}
			return depth;
		}
		set
		{
			UIWidget widget = DragHelper.GetComponent<UIWidget>();
			if(widget != null) {
				widget.depth = value;
			}
		}
	}


	private void SetupControll()
	{  
		if(!ControlledByTouch) {
			DestroyDragScript();
		}

		if(!ControlledByDevice) {
			DestroyTiltController();
		}

		// Destroy takes effect after the current frame, so DragScript still resolves here even
		// after DestroyDragScript has run.
		DragScript.OnFreed += new System.Action(DragScript_OnFreed);
	}

	void DragScript_OnFreed ()
	{
		if(OnFreed != null) OnFreed();
	}

	private void DestroyDragScript()
	{
		Destroy(DragScript);
	}
	
	private void DestroyTiltController()
	{
		Destroy(TiltController);
	}

	public PhysicsDragObject DragScript
	{
		get
		{
			return DragHelper.GetComponent<PhysicsDragObject>();
		}
	}

	public XTiltController TiltController
	{
		get
		{
			return DragHelper.GetComponent<XTiltController>();
		}
	}

	public CoreObjectHelper CoreObjectHelper
	{
		get
		{
			return CoreObject.GetComponent<CoreObjectHelper>();
		}
	}

}
