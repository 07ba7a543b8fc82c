/*
 * Shares the inherited text on Google Plus, subscribing its handlers once in Start. A tap with
 * network access shares directly when the account is linked; otherwise it starts authorization,
 * and a successful authorization then shares. With Chinese as the language, or without network,
 * the tap only logs. Share results are only logged, and no message is shown.
 */
using UnityEngine;
using Finn;
using com.next.backendcommunication;

namespace Finn
{	
	public class GooglePlusSharing : Sharing
	{
		public GooglePlusSharing()
		{
		}

		private void Start()
		{
			RegisterForSharingCallbacks();
		}
		
		protected override void RegisterForSharingCallbacks()
		{
			GooglePlus.instance.OnCallBack += HandleGooglePlusCallBack;
			GooglePlus.instance.OnOauthCallBack += HandleGooglePlusAuthCallBack;
		}
		
				
		protected override void HandleSharingButtonTap()
		{
			if (Reachability.Instance.Status != Reachability.ReachabilityStatus.NotReachable)
			{
				if (Localization.language.Equals("cn"))
				{
					Debug.Log("HandleSharingButtonTap: no google plus sharing in china");
				}
				else if (GooglePlus.instance.IsBinded)
				{
					GooglePlus.instance.Share(Text);
				}	
				else 
				{
					GooglePlus.instance.Authorize();	
				}
			}
			else
			{
				Debug.Log("no internet connection");
			}
		}
		
//----------------------------------------- Google Plus Callback ----------------------------------------
		
		private void HandleGooglePlusCallBack(UniShare.ResponseResult res)
		{
			Debug.Log("HandleGooglePlusCallBack" + res.returnType);
			Debug.Log("HandleGooglePlusCallBack" + res.description);
		}
	
		private void HandleGooglePlusAuthCallBack(UniShare.PlatformType pType, bool success)
		{
			Debug.Log("HandleGooglePlusAuthCallBack: " + pType.ToString());
			Debug.Log("HandleGooglePlusAuthCallBack: " + (success ? "YES" : "NO"));
			
			
			// Only authorization results for Google Plus trigger the share; other platforms are
			// only logged.
			if (pType == UniShare.PlatformType.PLATFORM_GOOGLEPLUS)
			{
				if (success)
					GooglePlus.instance.Share(Text);
				else 
					Debug.Log("error in HandleGooglePlusAuthCallBack");		
			}
		}
	}
}
