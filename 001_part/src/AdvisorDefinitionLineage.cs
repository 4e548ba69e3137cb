/*
 * Holds the serialized list of advisors for one lineage and lets editor code find one of them by
 * unique ID through GameHelperTycoon.get_advisor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AdvisorDefinitionLineage : DefintionLineageSpecific
{
	[SerializeField]
	private List<AdvisorBase> m_advisors;

	public List<AdvisorBase> Advisors
	{
		get
		{
			return this.m_advisors;
		}
	}

	public override void editor_validate()
	{
		this.m_advisors.ForEach(delegate(AdvisorBase x)
		{
		});
	}

	public AdvisorBase editor_get_advisor(string unique_id)
	{
		return GameHelperTycoon.get_advisor(this.m_advisors, unique_id);
	}
}
