// Stand-in for UniShare's Facebook, Twitter and GooglePlus components (global namespace, as the callers name them).
using UniShare;

public class Facebook : ShareService<Facebook>
{
	public string appKey;
	public string appSecret;
	public string callbackUrl;

	protected override PlatformType Platform { get { return PlatformType.PLATFORM_FACEBOOK; } }
}

public class Twitter : ShareService<Twitter>
{
	protected override PlatformType Platform { get { return PlatformType.PLATFORM_TWITTER; } }
}

public class GooglePlus : ShareService<GooglePlus>
{
	protected override PlatformType Platform { get { return PlatformType.PLATFORM_GOOGLEPLUS; } }
}
