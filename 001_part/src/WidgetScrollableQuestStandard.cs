using UnityEngine;

/// <summary> Standard quest prefab specific logic. </summary> 
public class WidgetScrollableQuestStandard : WidgetScrollableQuest {}
