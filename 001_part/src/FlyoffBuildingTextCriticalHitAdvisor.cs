using UnityEngine;

/// <summary>
/// Flyoff for advisor-tapping building bonus.
/// </summary>
public class FlyoffBuildingTextCriticalHitAdvisor : FlyoffBuildingTextCriticalHit
{
}
