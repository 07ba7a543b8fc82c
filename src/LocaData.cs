/// <summary>
/// A key with the values for its {name} placeholders.
/// </summary>
public class LocaData {
	public LocaKey LocaKey { get; private set; }
	public LocaParams LocaParams { get; private set; }

	public LocaData(LocaKey locaKey) {
		LocaKey = locaKey;
	}
}
