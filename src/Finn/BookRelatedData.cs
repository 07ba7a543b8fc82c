/*
 * Picks one of three localization keys according to the current book, stores it on the attached
 * UILocalize and returns its localized text. Other components use it to get per-book strings such
 * as API keys and sharing settings.
 */
using UnityEngine;
using Finn;

namespace Finn
{
	[RequireComponent(typeof(UILocalize))]
	public class BookRelatedData : MonoBehaviour
	{
		public UILocalize Localize;

		public string DragonBookKey;
		public string PiratesBookKey;
		public string JungleBookKey;

		public string GetBookRelatedLocalizedString()
		{
			FinnBook currentBook = BookRelatedContentManager.GetCurrentBook();
			string key = string.Empty;
			
			switch(currentBook)
			{
			case FinnBook.Pirates:
                	key = PiratesBookKey;
                	break;
                case FinnBook.Jungle:
                    key = JungleBookKey;
                    break;
                // Dragon, along with any other value, uses DragonBookKey.
                default:
                    key = DragonBookKey;
                    break;
			}

            		Debug.Log("key will be " + key);

			Localize.key = key;
			return Localization.Get(Localize.key);
		}
		
	}
}
