// Stand-in for NGUI's UIAnchor: keeps the camera the anchored UI is seen through (found by layer when not set).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
	void Awake() { if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer); }
}
