/*
 * Defines one lineage's advisors as serialized entries, each pairing an advisor id with a kingdom.
 * get_advisor returns the first entry whose kingdom matches, resolved through AdvisorManager, or
 * null if none matches. In the editor, each entry refreshes its display name and id from the
 * advisor it names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GoldEmpireLineageDefinition : DefintionLineageSpecific
{
	[SerializeField] List<AdvisorDefinition> m_advisor_definitions = null;

	///////////////////////////////////////////////////////////////////////////
	/// Properties
	///////////////////////////////////////////////////////////////////////////
	public List<AdvisorDefinition> AdvisorsUniqueIDs => m_advisor_definitions;

	public override void editor_validate()
	{
		m_advisor_definitions.ForEach(x => x.editor_validate());
	}

	public AdvisorBase get_advisor(KingdomType kingdom_type)
	{
		for (int i = 0; i < m_advisor_definitions.Count; i++)
		{
			AdvisorDefinition advisor_definition = m_advisor_definitions[i];

			if (advisor_definition.KingdomType == kingdom_type)
			{
				return AdvisorManager.get_advisor(advisor_definition.UniqueID);
			}
		}

		return null;
	}

	///////////////////////////////////////////////////////////////////////////
	/// Advisor Class
	///////////////////////////////////////////////////////////////////////////
	[Serializable]
	public class AdvisorDefinition : DefinitionBase
	{
		[SerializeField] string m_unique_id;
		[SerializeField] KingdomType m_kingdom_type = global::KingdomType.Invalid;

		///////////////////////////////////////////////////////////////////////
		/// DefinitionBase Methods
		///////////////////////////////////////////////////////////////////////
		public override string UniqueID => m_unique_id;

		public override int SortWeight
		{
			// Constant 0; the setter ignores assigned values.
			get { return 0; }
			set { }
		}
		///////////////////////////////////////////////////////////////////////
		/// Properties
		///////////////////////////////////////////////////////////////////////
		public KingdomType KingdomType => m_kingdom_type;

		///////////////////////////////////////////////////////////////////////
		/// Methods
		///////////////////////////////////////////////////////////////////////
		public override void editor_validate()
		{
			AdvisorBase advisor = AdvisorManager.editor_get_advisor(m_unique_id);

			// Formats the name as "[kingdom] advisor name", with "ERROR" when the id matches no
			// advisor.
			m_editor_display_name = string.Format("[{0}] {1}", EnumCache.KINGDOM_TYPE[m_kingdom_type],
				advisor != null ? advisor.DisplayNameSimplified : "ERROR");

			// Takes the advisor's id when one is found; otherwise the stored id is left unchanged.
			m_unique_id = advisor != null ? advisor.UniqueID : m_unique_id;
		}
	}
}
