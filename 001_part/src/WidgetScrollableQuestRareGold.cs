using UnityEngine;

/// <summary> Rare Gold quest prefab specific logic. </summary>
public class WidgetScrollableQuestRareGold : WidgetScrollableQuest {}
