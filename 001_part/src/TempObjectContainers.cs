/*
 * On Awake, destroys every child of this object except the listed manager containers, then empties
 * the children of each listed container other than this object itself.
 */
using UnityEngine;

using System.Collections.Generic;

public class TempObjectContainers : MonoBehaviour
{
	[SerializeField]
	private List<Transform> m_manager_containers;

	private void Awake()
	{
		this.destroy_objects();
	}

	public void destroy_objects()
	{
		foreach (Transform child in this.transform)
		{
			if (this.m_manager_containers.Contains(child))
				continue;
			GameHelper.destroy_object(child);
		}

		foreach (Transform container in this.m_manager_containers)
		{
			if (container == this.transform)
				continue;
			GameHelper.destroy_children(container);
		}
	}
}
