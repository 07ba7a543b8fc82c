// Stand-in for Unity's UnityEngine.HideFlags: stored on objects only.
namespace UnityEngine
{
	[System.Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
}
