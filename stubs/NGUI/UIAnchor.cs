// Stands in for NGUI's UIAnchor: keeps the screen-relative offset its object is anchored at (no screen layout is done here).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset = Vector2.zero;
}
