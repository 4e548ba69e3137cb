using UnityEngine;

/// <summary> Rare Silver quest prefab specific logic. </summary>
public class WidgetScrollableQuestRareSilver : WidgetScrollableQuest {}
