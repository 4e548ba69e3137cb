using UnityEngine;

/// <summary> Rare Platinum quest prefab specific logic. </summary> 
public class WidgetScrollableQuestRarePlatinum : WidgetScrollableQuest {}
