// Stands in for NGUI's UIWidgetContainer: the base of scripts that hold widgets.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
