using UnityEngine;

/// <summary>
/// Flyoff for Lucky Event.
/// </summary>
public class FlyoffBuildingTextLuckyEvent : FlyoffBuildingText
{
}
