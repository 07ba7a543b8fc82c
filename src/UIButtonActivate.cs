using UnityEngine;

/// <summary>
/// Very simple script: sends the 'SetActive' message to the specified target on click.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	/// <summary>
	/// Sets the target to state on every click rather than toggling.
	/// </summary>
	void OnClick ()
	{
		if (target != null)
			NGUITools.SetActive(target, state);
	}
}
