// Stand-in for NGUI's UIWidgetContainer: the empty base of buttons, toggles, sliders, grids and tables.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
