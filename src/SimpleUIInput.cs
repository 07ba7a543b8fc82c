/*
 * A text field typed into through an on-screen keyboard. Clicking the field calls SetFocus, which
 * deactivates the current static selection, makes this field the selection, subscribes it to
 * KeyboardController key and visibility events, and shows the keyboard. Each keystroke edits both
 * the displayed label, which ends in a cursor bar and masks password letters, and a plain-text
 * value. When the keyboard hides, the field unsubscribes and restores its placeholder if nothing
 * was typed. Optionally the enclosing UIPanel is tweened so the field sits at a quarter of the
 * screen height, and it is tweened back when the keyboard hides.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using com.next.nguiextensions;
using com.next.utils;

public class SimpleUIInput : MonoBehaviour
{
    private const string CURSOR = "|";
    private const float ANIMATION_SPEED_IN_PIXEL_PER_SECOND = 1000.0f;
    /// <summary>
    /// The field currently receiving keys; shared by all instances, so only one field is active at
    /// a time.
    /// </summary>
    private static SimpleUIInput selection;

    public UILabel Label;
    public Color LabelPlaceholderColor = Color.gray;
    public Color LabelTextColor = Color.black;
    public bool AdjustFieldPositionOnInput = true;
    public bool isPasswordField;
    public OnScreenKeyboard.ReturnKeyStyle ReturnKey;
    public string PlaceholderText = string.Empty;
    /// <summary>
    /// These fields are reset to their placeholders whenever this one is activated.
    /// </summary>
    public List<SimpleUIInput> InputsToBeClearedOnSelection;

    /// <summary>
    /// Typed text without cursor or masking; Label.text holds the displayed form.
    /// </summary>
    private string LabelPlainText = string.Empty;
    /// <summary>
    /// Static, so the first panel found is reused by every field afterwards.
    /// </summary>
    private static UIPanel parentPanel;

    public event Action onChange;
    public event Action onSubmit;

    public string Value
    {
        get { return LabelPlainText; }
        set { setText(value); }
    }

    public string ValueOrPlaceholder
    {
        get { return string.IsNullOrEmpty(LabelPlainText) ? PlaceholderText : LabelPlainText; }
    }

    public void Reset()
    {
        Label.text = PlaceholderText;
        Label.color = LabelPlaceholderColor;
        LabelPlainText = string.Empty;

        if (onChange != null)
        { onChange(); }
    }

    private void OnEnable()
    {
        // A localized label has its placeholder captured after localization finishes; otherwise
        // the current label text is captured right away.
        UILocalizeX locLabel = Label.GetComponent<UILocalizeX>();
        if (locLabel != null)
        {
            locLabel.PostLocalize += updatePlaceholderText;
        }
        else
        {
            updatePlaceholderText();
        }
        UIEventListener.Get(gameObject).onClick += (GameObject go) => SetFocus();
    }

    private void OnDisable()
    {
        UILocalizeX locLabel = Label.GetComponent<UILocalizeX>();
        if (locLabel != null)
        {
            locLabel.PostLocalize -= updatePlaceholderText;
        }
    }

    private void updatePlaceholderText()
    {
        // Only the first non-empty capture sticks, so later relabeling does not change the
        // placeholder.
        if (string.IsNullOrEmpty(PlaceholderText))
        {
            PlaceholderText = string.Copy(Label.text);
        }
    }

    public void SetFocus()
    {
        // Deactivating first unsubscribes the previous selection, so refocusing the same field
        // does not subscribe it twice.
        DeactivateSelectedInputField();
        activateInputField();

        if (AdjustFieldPositionOnInput)
        {
            setInputParentCenterTarget();
            centerTargetOnInputfield();
        }

        KeyboardController.Instance.ShowKeyboard(true, ReturnKey);
    }

    private void activateInputField()
    {
        selection = this;
        foreach (SimpleUIInput SUIinput in InputsToBeClearedOnSelection)
        {
            SUIinput.Reset();
        }

        KeyboardController.Instance.KeyPressedEvent += KeyPressed;
        KeyboardController.Instance.KeyboardVisibilityEvent += KeyboardVisibilityChanged;
        Label.color = LabelTextColor;
        // Activation clears the field: the label shows only the cursor and the value is emptied,
        // so earlier text is discarded.
        Label.text = CURSOR;
        LabelPlainText = string.Empty;

        if (onChange != null)
        { onChange(); }
    }

    public static void DeactivateSelectedInputField()
    {
        if (selection != null)
        {
            KeyboardController.Instance.KeyPressedEvent -= selection.KeyPressed;
            KeyboardController.Instance.KeyboardVisibilityEvent -= selection.KeyboardVisibilityChanged;

            // A label that is empty or only the cursor means nothing was typed, so the placeholder
            // returns; otherwise the trailing cursor is stripped, e.g. "ab|" becomes "ab".
            if (string.IsNullOrEmpty(selection.Label.text) ||
                selection.Label.text.Equals(CURSOR))
            {
                selection.Label.color = selection.LabelPlaceholderColor;
                selection.Label.text = selection.PlaceholderText;
            }
            else if (selection.Label.text.Length >= CURSOR.Length)
            {
                selection.Label.text = selection.Label.text.Substring(0, selection.Label.text.Length - CURSOR.Length);
            }

            selection = null;
        }
    }

    public void KeyboardVisibilityChanged(bool visible)
    {
        // Hiding the keyboard ends editing; a visible keyboard changes nothing here.
        if (!visible)
        {
            DeactivateSelectedInputField();
            if (AdjustFieldPositionOnInput)
            {
                resetTargetPostion();
            }
        }
    }

    void OnDestroy()
    {
        // Destroying any field hides the keyboard, whether or not that field was selected.
        KeyboardController.Instance.HideKeyboard(true);
    }

    public void KeyPressed(OnScreenKeyboard sender, OnScreenKeyboardArguments e)
    {
        if (e.KeyPressed.KeyClass == KeyClass.Letter)
        {
            addLetter(e.KeyPressed.Letter);
        }
        else if (e.KeyPressed.KeyClass == KeyClass.Backspace)
        {
            removeLastLetter();
        }
        else if (e.KeyPressed.KeyClass == KeyClass.Return)
        {
            // Return hides the keyboard and raises onSubmit; onChange follows for every key,
            // whatever its class.
            KeyboardController.Instance.HideKeyboard(true);
            if (onSubmit != null)
            { onSubmit(); }
        }

        if (onChange != null)
        { onChange(); }
    }

    private void addLetter(string letter)
    {
        // Strips the trailing cursor, appends, then re-adds it; e.g. in a password field "•|" plus
        // a letter becomes "••|", while the value gets the real letter.
        if (Label.text.Length >= CURSOR.Length)
        {
            Label.text = Label.text.Substring(0, Label.text.Length - CURSOR.Length);
        }
        else
        {
            Label.text = string.Empty;
        }
        Label.text += isPasswordField ? "•" : letter;
        Label.text += CURSOR;
        LabelPlainText += letter;
    }

    private void removeLastLetter()
    {
        // Removes the last shown character together with the cursor, e.g. "ab|" becomes "a|"; a
        // lone "|" is left alone. The value is cut to the new label length minus the one-character
        // cursor, so "ab" becomes "a".
        if (Label.text.Length >= CURSOR.Length + 1)
        {
            Label.text = Label.text.Substring(0, Label.text.Length - (CURSOR.Length + 1));
            Label.text += CURSOR;
            LabelPlainText = LabelPlainText.Substring(0, Label.text.Length - 1);
        }
    }

    private void setText(string text)
    {
        // Sets both forms directly and raises no onChange; the cursor is appended even when the
        // field is not selected.
        Label.text = text + CURSOR;
        LabelPlainText = text;
    }

    //////////////////////////Slider logic//////////////////////////
    private static bool isCenterParentTargetPositionSaved = false;
    /// <summary>
    /// Panel position before centering, saved once until the keyboard hides, so repeated focus
    /// changes return the panel to where it started.
    /// </summary>
    private static Vector3 startCenterParentTargetPosition = Vector3.zero;

    private void setInputParentCenterTarget()
    {
        if (parentPanel == null)
        {
            // Searches upward from the selection, which activateInputField sets just before this
            // call.
            parentPanel = NGUITools.FindInParents<UIPanel>(selection.gameObject);
        }

        if (!isCenterParentTargetPositionSaved)
        {
            isCenterParentTargetPositionSaved = true;
            startCenterParentTargetPosition = parentPanel.transform.localPosition;
        }
    }

    private void centerTargetOnInputfield()
    {
        if (parentPanel != null && selection != null)
        {
            var start = parentPanel.transform.localPosition;
            // Moves only y, using the field's position that TBUtils.getChildPositionInParent
            // reports; e.g. with that y at -100 and a 768-point-high screen, the panel goes to 192
            // - (-100) = 292.
            var end = new Vector3(parentPanel.transform.localPosition.x, getCenterOfUpperScreenHalf().y - TBUtils.getChildPositionInParent(parentPanel.gameObject, selection.gameObject, false).y);
            startCenterParentTargetTween(start, end);
        }
    }

    private Vector2 getCenterOfUpperScreenHalf()
    {
        Vector2 screenSize = NGUIToolsX.GetScreenSizeInNGUIPoints(this.gameObject);
        // Half the width and a quarter of the height, e.g. (512, 192) for a 1024 x 768 screen.
        return new Vector2(screenSize.x / 2, screenSize.y / 4);
    }

    private void startCenterParentTargetTween(Vector3 startPosition, Vector3 endPosition)
    {
        var tween = NGUITools.AddMissingComponent<TweenPosition>(parentPanel.gameObject);
        tween.from = startPosition;
        tween.to = endPosition;
        // Duration grows with distance at 1000 points per second, e.g. a 250-point move takes 0.25
        // s; equal positions give zero duration.
        tween.duration = Vector3.Distance(startPosition, endPosition) / ANIMATION_SPEED_IN_PIXEL_PER_SECOND;

        // Added as one-shot, so each run of the tween fires this callback once.
        EventDelegate.Add(tween.onFinished, animationFinished, true);
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    private void animationFinished()
    {
        if (parentPanel != null && this.active)
        {
            this.DoDelayed(0.0f, () =>
                {
                    // The animation changed the local position but NGUI is not informed about this,
                    // therefore the panel is marked dirty.
                    parentPanel.SetDirty();
                });
        }
    }

    private void resetTargetPostion()
    {
        if (parentPanel != null)
        {
            // Tweens back from the current position and clears the saved flag, so the next focus
            // records a fresh start position.
            startCenterParentTargetTween(parentPanel.transform.localPosition, startCenterParentTargetPosition);
            isCenterParentTargetPositionSaved = false;
        }
    }
}
