/*
 * Hides the shared on-screen keyboard, with animation, whenever the chosen object is clicked; the
 * click handler is attached in Start and removed in OnDestroy.
 */
using UnityEngine;

public class HideKeyboardOnClick : MonoBehaviour 
{
	
	public GameObject GameObjectToClickOn;
	
	// Use this for initialization
	void Start () 
	{
		UIEventListener.Get(GameObjectToClickOn.gameObject).onClick += onClick;
	}
	
	void OnDestroy()
	{
		UIEventListener.Get(GameObjectToClickOn.gameObject).onClick -= onClick;
	}
	
	void onClick (GameObject go)
	{
		KeyboardController.Instance.HideKeyboard(true);
	}
	
}
