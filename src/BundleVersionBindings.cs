/// <summary>
/// The app bundle's version (CFBundleShortVersionString on iOS, versionName on Android), which the
/// build writes in for the native side.
/// </summary>
public static class BundleVersionBindings
{
	public static string BundleVersion = "1.0.0";
}
