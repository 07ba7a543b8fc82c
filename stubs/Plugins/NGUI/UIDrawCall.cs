// Stand-in for NGUI's UIDrawCall: only its Clipping kinds, which UIPanel keeps.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, SoftClip = 3, ConstrainButDontClip = 4 }
}
