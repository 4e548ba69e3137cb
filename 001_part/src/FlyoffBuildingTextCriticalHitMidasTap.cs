using UnityEngine;

/// <summary>
/// Flyoff for Midas Tap-tapping building bonus.
/// </summary>
public class FlyoffBuildingTextCriticalHitMidasTap : FlyoffBuildingTextCriticalHit
{
}
