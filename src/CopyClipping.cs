/*
 * After each frame's updates, copies SourcePanel's local position onto this object's UIPanel
 * transform.
 */
using UnityEngine;

public class CopyClipping : MonoBehaviour
{
	public UIPanel SourcePanel;
	private UIPanel mPanel;
	
	void Awake()
	{
		this.mPanel = this.GetComponent<UIPanel>();
	}
	
	private void LateUpdate ()
	{
		this.mPanel.transform.localPosition = this.SourcePanel.transform.localPosition;
	}
}
