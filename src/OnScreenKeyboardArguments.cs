/// <summary>
/// Carries the pressed key from an on-screen keyboard to KeyPressed handlers.
/// </summary>
public class OnScreenKeyboardArguments
{
	public OnScreenKeyboardKey KeyPressed;
	
	public OnScreenKeyboardArguments(OnScreenKeyboardKey KeyPressed)
	{
		this.KeyPressed = KeyPressed;
	}
}
