/*
 * Pause overlay: Show stops game time and displays it, and Close restores time and hides it. The
 * Quit and New Game buttons first send their message upward to MatchBoard.
 */
using UnityEngine;
using System.Collections;

namespace com.seldelix.games.shared.match
{
public class PauseMenu : MonoBehaviour {
	
	public GameObject 			Button_Resume;
	public GameObject 			Button_Quit;
	public GameObject 			Button_NewGame;
	
	Vector3						quitButtonPos = Vector3.zero;
	Vector3						newButtonPos = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		
		UIEventListener.Get(Button_Resume).onClick += delegate(GameObject go)
		{
			Close ();
		};
		
		UIEventListener.Get(Button_Quit).onClick += delegate(GameObject go) {
			
			SendMessageUpwards("Quit");
			Close ();
		};
		
		UIEventListener.Get(Button_NewGame).onClick += delegate(GameObject go)
		{
			SendMessageUpwards("NewGame");
			
			Close ();
		};
		
		// Original positions are captured once, so AdjustButtons sets positions from them instead
		// of shifting the current ones again on every call.
		newButtonPos = Button_NewGame.transform.localPosition;
		quitButtonPos = Button_Quit.transform.localPosition;
		
		TBLog.LogInfo("newBUttonPos: " + newButtonPos);
	
		
	}
	public void Show(bool showResumeButton)
	{
		gameObject.SetActive(true);
		Button_Resume.SetActive(showResumeButton);	
		
		StartCoroutine(AdjustButtons(showResumeButton));
		
		
		// Time scale 0 stops time-scaled updates until Close or NewGame sets it back to 1.
		Time.timeScale = 0f;
	}
	
	IEnumerator AdjustButtons(bool showResumeButton)
	{
		yield return new WaitForEndOfFrame();
		
		if(showResumeButton)
		{
			Button_Quit.transform.localPosition = quitButtonPos;
			Button_NewGame.transform.localPosition = newButtonPos;
		}
		else
		{
			// Without Resume, both remaining buttons move up 60 units to close the gap.
			Button_Quit.transform.localPosition = new Vector3(quitButtonPos.x, quitButtonPos.y + 60, quitButtonPos.z);
			Button_NewGame.transform.localPosition = new Vector3(newButtonPos.x, newButtonPos.y + 60, newButtonPos.z);
		}

	}
	
	void Close()
	{
		Time.timeScale = 1f;
		gameObject.SetActive(false);
	}
	
}
}
