/*
 * A clickable card texture that flips in two rotation stages. StartCardFlip turns it to −90° on x.
 * FlipCardFacing then toggles Cardfacing, swaps the texture and turns the card from 90° back to
 * 0°, and finishCardFlip re-enables clicks. The listener hears about presses on face-down cards
 * and about each card turning face down.
 */
using UnityEngine;

namespace com.seldelix.games.shared.memory
{
	[AddComponentMenu ("NGUI/Interaction/Button Rotation")]
	public class MemoryCard : UITexture
	{
		public Texture2D FrontFace;
		
		public Texture2D BackFace;
		
		public IMemoryCardListener CardListener;
		
		public bool Cardfacing = true;
		
		public int CardNumber = -1;
		
		public bool CardClickable;
		
		float _cardFlipDuration = 0.5f;
		
		#region action methods
		void OnPress (bool isPressed)
		{
			// Presses only count while the card is face down (Cardfacing false) and no flip is
			// running.
			if (CardClickable && !Cardfacing) {
				CardListener.onCardClicked (this);
			} 
		}
		
		public void SetCardTexture (bool startGameFlip)
		{
			if (Cardfacing) {
				// During the start flip the back is shown even though Cardfacing is still true.
				if (startGameFlip) {
					mainTexture = BackFace;
				} else {
					mainTexture = FrontFace;
				}
			} else {
				mainTexture = BackFace;
			}	
		}

		public void StartCardFlip (bool startGameFlip)
		{
			if (startGameFlip) {
				SetCardTexture (startGameFlip);
			}
			// An existing rotation is removed first so that only one tween drives the card.
			if (this.gameObject.GetComponent<TweenRotation> () != null) {
				destroyTweenRotationScript ();
			}
			CardClickable = false;
			TweenRotation rot = this.gameObject.AddComponent <TweenRotation>();
		     
			rot.to = new Vector3 (-90, 0, 0); 
			rot.eventReceiver = this.gameObject;
			// These methods are called by name, so the strings must match the method names.
			rot.callWhenFinished = "FlipCardFacing";
			rot.duration = _cardFlipDuration;
		}
		
		void FlipCardFacing ()
		{
			Cardfacing = !Cardfacing;
			SetCardTexture (false);
			destroyTweenRotationScript ();
			TweenRotation rot = this.gameObject.AddComponent <TweenRotation>();
			rot.eventReceiver = this.gameObject;
			rot.callWhenFinished = "finishCardFlip";
			rot.duration = _cardFlipDuration;
			rot.from = new Vector3 (90, 0, 0);
			rot.to = new Vector3 (0, 0, 0);
			if (!Cardfacing) {
				CardListener.onCardFliped (this);
			}
			       
		}
		
		void finishCardFlip ()
		{
			CardClickable = true;
			destroyTweenRotationScript ();
		}
		
		void destroyTweenRotationScript ()
		{
			DestroyObject (this.gameObject.GetComponent<TweenRotation> ()); 
		}
		
		public void DestroyCard ()
		{
			// Also destroys the front texture, not just the object.
			Destroy (FrontFace);
			CardListener = null;
			Destroy (gameObject);
		}
		#endregion
	}
}
