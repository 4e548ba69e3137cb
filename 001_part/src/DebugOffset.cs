/*
 * Adds a fixed offset to this object's local position once in Awake, and only in debug builds.
 */
using UnityEngine;

public class DebugOffset : MonoBehaviour
{
	[SerializeField] private Vector3 m_offset = Vector3.zero;

	private void Awake()
	{
		if (DebugManager.IsDebugBuild)
		{
			transform.localPosition += m_offset;
		}
	}
}
