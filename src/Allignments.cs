/// <summary>
/// The side of the match board a PlayerZone sits on; ScaleToViewPort moves it to that half of the view port,
/// any other value (the practice zone) to the middle at full width.
/// </summary>
public enum Allignments {
	Left,
	Right,
	Center
}
