using UnityEngine;

namespace Finn
{
	/// <summary>
	/// Base for share buttons; subclasses decide what a tap does. The text is read at share time,
	/// so it follows the current language.
	/// </summary>
	public abstract class Sharing : MonoBehaviour
	{
		public UIButton Button;
		public BookRelatedData Message;
		
		protected string Text
		{
			get {
				return Message.GetBookRelatedLocalizedString();
			}
		}

				
		
		/// <summary>
		/// Not called from this class; each subclass calls it once: Twitter and Google+ in Start,
		/// Facebook on the first tap (its credentials need the book's id).
		/// </summary>
		protected abstract void RegisterForSharingCallbacks();
		

		
		protected abstract void HandleSharingButtonTap();

		#region mono

		private void OnEnable()
		{
			EventDelegate.Add(Button.onClick, HandleSharingButtonTap);	
		}
		
		private void OnDisable()
		{
			EventDelegate.Remove(Button.onClick, HandleSharingButtonTap);
		}
		#endregion
	}
}
