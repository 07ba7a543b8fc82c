/*
 * Shares the localized book text on Twitter. Start registers the OAuth and result callbacks once.
 * A tap shares at once when the account is already bound, and otherwise starts authorization. A
 * successful Twitter authorization callback then posts the same text, so the first tap still ends
 * in a share after login.
 */
using UnityEngine;
using UniShare;

namespace Finn
{
	public class TwitterSharing : Sharing
	{
		public TwitterSharing()
		{
		}

		private void Start()
		{
			RegisterForSharingCallbacks();
		}

		protected override void RegisterForSharingCallbacks()
		{
			Twitter.instance.OnOauthCallBack += HandleTwitterOauthCallBack;
			Twitter.instance.OnCallBack += HandleTwitterCallBack;
		}
		protected override void HandleSharingButtonTap()
		{
			// Reads the last status Reachability measured, without a fresh check; wifi and carrier
			// both count as online. Taps while offline only log.
			if (com.next.utils.MonoSingleton<com.next.backendcommunication.Reachability>.Instance.Status != com.next.backendcommunication.Reachability.ReachabilityStatus.NotReachable) {

				// With the Chinese language selected, a tap only logs and shares nothing.
				if (Localization.language.Equals("cn")) {
					Debug.Log("HandleSharingButtonTap: share via Renren");
				} else if (Twitter.instance.IsBinded) {
					Twitter.instance.Share(Text);

				} else {
					Twitter.instance.Authorize();
				}

			} else {
				Debug.Log("no internet connection");
			}
		}
		
		private void HandleTwitterCallBack(ResponseResult res)
		{
			Debug.Log("HandleTwitterCallBack" + res.returnType.ToString());
			Debug.Log("HandleTwitterCallBack" + res.description.ToString());
		}
		
		private void HandleTwitterOauthCallBack(PlatformType pType, bool success)
		{
			Debug.Log("HandleTwitterOauthCallBack: " + pType.ToString());
			Debug.Log("HandleTwitterOauthCallBack: " + (success ? "YES" : "NO"));
			
			
			// Authorization results for other platforms are ignored.
			if (pType == PlatformType.PLATFORM_TWITTER) {
				if (success) {
					Twitter.instance.Share(Text);
					
				} else {
					Debug.Log("error in HandleTwitterOauthCallBack");
				}
			}
		}
	}
}
