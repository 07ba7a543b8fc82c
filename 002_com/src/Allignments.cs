/// <summary>
/// The side of the match board a PlayerZone sits on; ScaleToViewPort moves it to that half of the view port.
/// </summary>
public enum Allignments {
	Left,
	Right
}
