/*
 * Shows Unity log messages in an on-screen scrolling text area. While the component is enabled,
 * HandleLog is the log callback and appends one typed line per message to a buffer, which OnGUI
 * draws every frame.
 */
using UnityEngine;

public class OnGUILogger : MonoBehaviour
{
    private string output = string.Empty;
    private string stack = string.Empty;
    /// <summary>
    /// Static, so every instance shows and appends to the same text.
    /// </summary>
    private static string myLog = string.Empty;
    private Vector2 scrollPosition = Vector2.zero;

    public Vector2 Size = new Vector2(1024, 768);

    public void OnEnable()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    public void OnDisable()
    {
        Application.RegisterLogCallback(null);
    }

    public void HandleLog(string logString, string stackTrace, LogType type)
    {
        output = logString;
        stack = stackTrace;
        myLog = myLog + "[" + type + "]: " + output + "\n";
    }

    public void OnGUI()
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition,
            GUILayout.MaxWidth(Size.x - 10),
            GUILayout.MaxHeight(Size.y - 10),
            GUILayout.ExpandHeight(false));
        

        // Writing the TextArea result back keeps any text typed into the area.
        myLog = GUILayout.TextArea(myLog, GUILayout.ExpandHeight(true));
        GUILayout.EndScrollView();
    }
}
