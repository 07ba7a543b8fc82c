/*
 * Collects the DebugBehaviour components on this GameObject and disables them all in Awake. OnGUI
 * then draws a magenta column of toggles, one per component and labelled with its type name, which
 * switch each one on or off.
 */
using System.Collections.Generic;
using UnityEngine;
using com.next.utils;

public class DebugSelector : MonoBehaviour {

	private List<DebugBehaviour> debugs;
	
	void Awake()
	{
		debugs = new List<DebugBehaviour>( GetComponents<DebugBehaviour>() );
		
		foreach( DebugBehaviour debug in debugs )
			debug.enabled = false;
	}
	
	void OnGUI() 
	{
		Vector3 scale = TBUtils.GetOnGUIScale();
		
		GUI.matrix = Matrix4x4.Scale( scale );
		
		GUI.color = Color.magenta;
		// Dividing the screen size by the scale keeps the area inside the screen once the scaled
		// GUI matrix is applied.
		GUILayout.BeginArea( new Rect( (Screen.width / scale.x) - 300, 0, 200, (Screen.height / scale.y) ) );
		
		foreach( DebugBehaviour debug in debugs )
			debug.enabled = GUILayout.Toggle( debug.enabled, debug.GetType().Name );

		GUILayout.EndArea();
	}
}
