/*
 * Placeholder row for a quest slot that a house purchase unlocks. Any data other than a
 * BuildingHouse hides the row. Otherwise it shows the new-slot title and a description naming the
 * house's kingdom, looked up in DISPLAY_NAMES_KINGDOM.
 */
using UnityEngine;

/// <summary> Locked quest scrollable prefab specific logic. </summary> 
public class WidgetScrollableQuestLocked : WidgetScrollableQuest
{
    public override void populate(object data)
    {
        var building_house = data as BuildingHouse;

        if (building_house == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        NGUITools.SetActive(gameObject, true);

        UIHelper.set_loc(m_label_display_name, "PHRASE_NEW_QUEST_SLOT");
        UIHelper.set_loc(m_label_description, "PHRASE_PURCHASE_HOUSE_TO_UNLOCK",
            StringDefinitions.DISPLAY_NAMES_KINGDOM[building_house.KingdomType]);
    }
}
