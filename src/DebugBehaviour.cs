/*
 * Abstract base for the components that DebugSelector finds and switches on or off.
 */
using UnityEngine;

public abstract class DebugBehaviour : UnityEngine.MonoBehaviour {
	
}
