/// <summary>
/// Parameter-name strings; unlike the other two, POPUP_ERROR_CODE's value differs from its field
/// name.
/// </summary>
public class ReaderLocaParams {
	public static readonly string POPUP_ERROR_CODE = "ErrorCode";
	public static readonly string CURRENT_SITE = "CURRENT_SITE";
	public static readonly string ALL_SITES = "ALL_SITES";
}
