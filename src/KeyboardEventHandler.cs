/// <summary>
/// A key of an on-screen keyboard was pressed (OnScreenKeyboard.KeyPressed,
/// KeyboardController.KeyPressedEvent).
/// </summary>
public delegate void KeyboardEventHandler(OnScreenKeyboard sender, OnScreenKeyboardArguments e);

/// <summary>
/// KeyboardController showed (true) or hid (false) the on-screen keyboard.
/// </summary>
public delegate void KeyboardVisibilityChangedEventHandler(bool visible);
