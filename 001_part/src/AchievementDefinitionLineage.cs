/*
 * Holds one serialized list of achievements belonging to a lineage and exposes that list through
 * Achievements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AchievementDefinitionLineage : DefintionLineageSpecific
{
  [SerializeField] List<Achievement> m_achievements;

  public List<Achievement> Achievements {
    get { return m_achievements; }
  }

  public override void editor_validate() {
    m_achievements.ForEach(x =>
    {
    });
  }
}
