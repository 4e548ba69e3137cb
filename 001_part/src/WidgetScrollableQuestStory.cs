using UnityEngine;

/// <summary> Story quest prefab specific logic. </summary> 
public class WidgetScrollableQuestStory : WidgetScrollableQuest {}
