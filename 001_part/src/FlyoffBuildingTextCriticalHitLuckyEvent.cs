using UnityEngine;

/// <summary>
/// Flyoff for Lucky Event-tapping building bonus.
/// </summary>
public class FlyoffBuildingTextCriticalHitLuckyEvent : FlyoffBuildingTextCriticalHit
{
}
