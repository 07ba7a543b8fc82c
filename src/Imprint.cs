using UnityEngine;

/// <summary>
/// This has no behaviour; both Unity callbacks are empty.
/// </summary>
public class Imprint : MonoBehaviour
{		
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
