/*
 * Holds one keyboard row's settings (key count, upper and lower strings, key types, size
 * overrides, spacing), from which key width and height are derived.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnScreenKeyboardRowBuilder
{
	public bool FoldOut ;
	public int keyCount = 12;
	
	public List<string> upperValues = new List<string>();
	public List<string> lowerValues = new List<string>();
	public List<KeyClass> keyTypes  = new List<KeyClass>();
		
	public Dictionary<int, Vector2> SpecialKeySizes = new Dictionary<int, Vector2>();
	public float KeyWidth {
		get {
			// Width is the horizontal shift minus the gap, so the defaults give 81 - 14 = 67.
			return (KeyShiftHorizontal - KeyHorizontalSpacing) ;
		}
	}
	public float KeyHeight {
		get {
			// With the defaults this gives 85 - 10 = 75, and it follows any later change to either
			// field.
			return (KeyShiftVertical - KeyVerticalSpacing) ;
		}
	}
    public float KeyHorizontalSpacing = 14;
    public float KeyVerticalSpacing = 10;
    public float KeyShiftHorizontal = 81;
    public float KeyShiftVertical = 85;
    public float RowShiftHorizontal;
}
