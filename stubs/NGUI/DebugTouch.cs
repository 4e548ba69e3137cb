// Stands in for the maker's NGUI addition: a touch faked by test code, which UICamera takes as the player's.
using UnityEngine;

public class DebugTouch
{
	public TouchPhase phase;
	public Vector2 position;
}
