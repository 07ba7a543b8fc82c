namespace com.seldelix.epub.model.xml
{
	/// <summary>
	/// A server entry of the settings file; settings is read nowhere, so it carries no fields.
	/// </summary>
	public class settingsServer {
	}
	
	/// <summary>
	/// An updating/interval entry of the settings file; no fields, as for settingsServer.
	/// </summary>
	public class settingsInterval {
	}
}
