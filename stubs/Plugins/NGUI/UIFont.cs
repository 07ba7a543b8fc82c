// Stand-in for NGUI's UIFont: a bitmap font prefab component (a marker; labels only keep it).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
