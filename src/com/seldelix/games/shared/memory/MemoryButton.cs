/*
 * Passes a press-down to buttonListener only when buttonClickable is set and no more than one
 * touch is active; releases are ignored.
 */
using UnityEngine;

namespace com.seldelix.games.shared.memory
{
	public class MemoryButton : UITexture
	{
		public IBtnListener buttonListener;
		public string buttonName = string.Empty;
		public bool buttonClickable = true;
		#region action methods
		
		void OnPress (bool isPressed)
		{
			if (isPressed && buttonClickable && Input.touchCount <= 1) {
				buttonListener.onButtonClicked (this);	
			} 
		} 
		#endregion
	}
}
