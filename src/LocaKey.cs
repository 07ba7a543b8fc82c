/// <summary>
/// A localization key; every key made registers itself in Loca.Keys under its Value.
/// </summary>
public class LocaKey {
	public readonly string Value;

	public LocaKey(string value) {
		Value = value;
		Loca.Keys[value] = this;
	}
}
