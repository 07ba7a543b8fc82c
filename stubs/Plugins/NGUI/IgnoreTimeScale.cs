// Stand-in for NGUI 2.x's IgnoreTimeScale: an old base class, a plain MonoBehaviour here (PhysicsDragObject derives from it, using no member).
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
}
