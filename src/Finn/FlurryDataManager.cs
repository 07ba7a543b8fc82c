/*
 * Copies per-book localized strings into the analytics agent's iOS and Android API key fields when
 * Initalize is called.
 */
using UnityEngine;

namespace Finn
{
	public class FlurryDataManager : MonoBehaviour
	{
		public FlurryAnalyticsAgent FlurryAgent;
		public BookRelatedData iOSKey;
		public BookRelatedData AndroidKey;


		public void Initalize()
		{
			FlurryAgent.apiKeyIOS = iOSKey.GetBookRelatedLocalizedString();
			FlurryAgent.apiKeyAndroid = AndroidKey.GetBookRelatedLocalizedString();
		}
	}
}
