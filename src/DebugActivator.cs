/*
 * Switches the global debug mode when four or more fingers stay on the screen for five seconds of
 * real time. It then shows or hides Target to match and queues an OK popup saying whether debug is
 * on or off. The hold is timed from startTime, which is cleared when fewer than four touches are
 * seen and after each switch, so a continued hold switches again only after another five seconds.
 */
using UnityEngine;
using com.next.utils;
using com.seldelix.reader.presentation.popup;
using com.seldelix.reader.utils;

public class DebugActivator : UnityEngine.MonoBehaviour 
{
	private const float INVALID_TIME = -1f;
	private const float TIME_TO_WAIT = 5f;
	
	public GameObject Target;
	
	private float startTime = INVALID_TIME;
	
	private float DeltaTime
	{
		get{
			return Time.realtimeSinceStartup - startTime;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		Target.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(enabled)
		{
			if(Input.touchCount >= 4)
			{
				// Only the first frame of a hold records its start; later frames measure from it.
				if(startTime == INVALID_TIME)
				{
					startTime = Time.realtimeSinceStartup;
				}
				
				if(DeltaTime >= TIME_TO_WAIT)
				{
					//will activate or deactivate depending on activation state
					TBConst.DebugModeActive = !TBConst.DebugModeActive;
					startTime = INVALID_TIME;
					
					showPopup(TBConst.DebugModeActive);
				}
			}
			else
		 	{
				startTime = INVALID_TIME;
			}
		}
	}
	
	private void showPopup(bool debugModeActive)
	{
		PopupViewModel debugPopupViewModel = null;
		if(debugModeActive)
		{
			debugPopupViewModel = PopupViewModelFactory.CreatePopupViewModelOK(null, new LocaData(new LocaKey("Debug is on!")));
		}
		else
		{
			debugPopupViewModel = PopupViewModelFactory.CreatePopupViewModelOK(null, new LocaData(new LocaKey("Debug is off!")));
		}
		
		Target.SetActive(debugModeActive);
		TBPopupManager.Instance.QueuePopup(debugPopupViewModel, this.gameObject, 0, PopupQueue.Direct, true);
	}
}
