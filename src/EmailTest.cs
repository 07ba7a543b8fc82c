/*
 * Shows a Go button that opens a prefilled mail draft through the system URL handler.
 */
using UnityEngine;

public class EmailTest : MonoBehaviour
{
    
    private void OnGUI()
    {
        if (GUILayout.Button("Go")) {
            Application.OpenURL("mailto:someone@mail.example?subject=EmailSubject&body=Email%0A%0DBody");
        }
    }
}
