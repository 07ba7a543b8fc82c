/*
 * Shares the inherited text on Facebook through the Facebook singleton, authorizing first when the
 * account is not yet linked. Credentials come from per-book localized strings and are loaded on
 * the first tap, when the callbacks are also subscribed. A successful authorization leads straight
 * to the share. The share result then shows a success message, an error message, or nothing when
 * the user cancelled.
 */
using UnityEngine;
using com.next.backendcommunication;

namespace Finn
{
	public class FacebookSharing : Sharing
	{
		public Facebook FacebookObject;
		public BookRelatedData AppKey;
		public BookRelatedData AppSecret;
		public BookRelatedData CallbackURL;
		public ErrorSharingMessage ErrorMessage;
		public SuccessSharingMessage SucessMessage;
		
		private void Start()
		{
		}


		protected override void RegisterForSharingCallbacks()
		{
			FacebookObject.appKey = AppKey.GetBookRelatedLocalizedString();
			FacebookObject.appSecret = AppSecret.GetBookRelatedLocalizedString();
			FacebookObject.callbackUrl = CallbackURL.GetBookRelatedLocalizedString();

            		Debug.Log("set app key: " + FacebookObject.appKey);

			Facebook.instance.OnCallBack += HandleFacebookCallBack;
			Facebook.instance.OnOauthCallBack += HandleFacebookOAuthCallBack;
		}
	
		protected override void HandleSharingButtonTap()
		{
			// An empty appKey means the credentials have not been loaded yet, so this loads them
			// and subscribes the handlers before sharing.
			if (string.IsNullOrEmpty(FacebookObject.appKey))
			{
				RegisterForSharingCallbacks();
			}

			if (Reachability.Instance.Status != Reachability.ReachabilityStatus.NotReachable)
			{
				// With Chinese as the language, the tap only logs and nothing is shared.
				if (Localization.language.Equals("cn"))
				{
					Debug.Log("HandleSharingButtonTap: share via SinaWeibo");
				}
				else if (Facebook.instance.IsBinded)
				{
					Facebook.instance.Share(Text);
				}	
				else 
				{
					Facebook.instance.Authorize();	
				}
			}
			else
			{
				Debug.Log("no internet connection");
			}
		}
//----------------------------------------- Facebook Callback ----------------------------------------	
		private void HandleFacebookOAuthCallBack(UniShare.PlatformType pType, bool success)
		{
			Debug.Log("HandleFacebookOAuthCallBack: " + pType.ToString());
			Debug.Log("HandleFacebookOAuthCallBack: " + (success ? "YES" : "NO"));
			if (pType == UniShare.PlatformType.PLATFORM_FACEBOOK)
			{
				if (success)
					Facebook.instance.Share(Text);
				else 
					Debug.Log("error in HandleFacebookOAuthCallBack");
					
			}
		}
		
		private void HandleFacebookCallBack(UniShare.ResponseResult res)
		{
			Debug.Log("HandleFacebookCallBack" + res.returnType);
			Debug.Log("HandleFacebookCallBack" + res.description);
			
			if (res.returnType == UniShare.ReturnType.RETURNTYPE_SUCCESS)
			{
				SucessMessage.Show();
			}
			else if (res.returnType != UniShare.ReturnType.RETURNTYPE_USERCANCEL)
			{
				ErrorMessage.Show();
			}
		}
	}
}
