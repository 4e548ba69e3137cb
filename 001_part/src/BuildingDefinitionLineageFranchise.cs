/*
 * Groups the franchise definitions of one lineage, and editor validation cascades to each
 * franchise in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildingDefinitionLineageFranchise : DefintionLineageSpecific
{
	[SerializeField]
	private List<BuildingDefinitionFranchise> m_definitions;

	public List<BuildingDefinitionFranchise> Definitions => m_definitions;

	public override void editor_validate()
	{
		m_definitions.ForEach(delegate(BuildingDefinitionFranchise x)
		{
			x.editor_validate();
		});
	}
}
