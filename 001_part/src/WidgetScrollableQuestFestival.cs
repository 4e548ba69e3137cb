using UnityEngine;

/// <summary> Festival quest prefab specific logic. </summary> 
public class WidgetScrollableQuestFestival : WidgetScrollableQuest {}
