using UnityEngine;

/// <summary> Rare Bronze quest prefab specific logic. </summary> 
public class WidgetScrollableQuestRareBronze : WidgetScrollableQuest {}
