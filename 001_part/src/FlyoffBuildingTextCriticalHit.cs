using UnityEngine;

/// <summary>
/// Flyoff for critical hit tapping building.
/// </summary>
public class FlyoffBuildingTextCriticalHit : FlyoffBuildingText
{
}
