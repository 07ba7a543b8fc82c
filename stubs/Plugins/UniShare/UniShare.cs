// Stand-in for the UniShare asset's shared types: platforms, results and the base of its share services.
// A plain sign-in stand-in: Authorize binds the account at once, Share prints the text it would post and answers success.
using System;
using UnityEngine;

namespace UniShare
{
	public enum PlatformType { PLATFORM_FACEBOOK, PLATFORM_TWITTER, PLATFORM_GOOGLEPLUS }

	public enum ReturnType { RETURNTYPE_SUCCESS, RETURNTYPE_USERCANCEL, RETURNTYPE_FAIL }

	public class ResponseResult
	{
		public ReturnType returnType;
		public string description;

		public ResponseResult(ReturnType returnType, string description)
		{
			this.returnType = returnType;
			this.description = description;
		}
	}

	/// <summary>
	/// One share service per platform, reached through the static instance (the one in the scene, else a
	/// new GameObject). Authorize binds the account (IsBinded from then on) and answers OnOauthCallBack with
	/// true; Share prints the text it would post and answers OnCallBack with RETURNTYPE_SUCCESS, both at once.
	/// </summary>
	public abstract class ShareService<T> : MonoBehaviour where T : ShareService<T>
	{
		static T current;

		public event Action<ResponseResult> OnCallBack;
		public event Action<PlatformType, bool> OnOauthCallBack;

		protected abstract PlatformType Platform { get; }

		public static T instance
		{
			get
			{
				if (current == null)
					current = FindObjectOfType(typeof(T)) as T;
				if (current == null)
					current = new GameObject(typeof(T).Name).AddComponent<T>();
				return current;
			}
		}

		public bool IsBinded { get; private set; }

		public void Authorize()
		{
			IsBinded = true;
			Debug.Log("UniShare: " + Platform + " signed in");
			if (OnOauthCallBack != null)
				OnOauthCallBack(Platform, true);
		}

		public void Share(string text)
		{
			Debug.Log("UniShare: " + Platform + " posts: " + text);
			if (OnCallBack != null)
				OnCallBack(new ResponseResult(ReturnType.RETURNTYPE_SUCCESS, "posted"));
		}
	}
}
