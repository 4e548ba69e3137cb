/*
 * Groups the house definitions of one lineage, and editor validation passes to each house in list
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildingDefinitionLineageHouse : DefintionLineageSpecific
{
	[SerializeField]
	private List<BuildingDefinitionHouse> m_definitions;

	public List<BuildingDefinitionHouse> Definitions => m_definitions;

	public override void editor_validate()
	{
		m_definitions.ForEach(delegate(BuildingDefinitionHouse x)
		{
			x.editor_validate();
		});
	}
}
