using UnityEngine;

/// <summary>
/// Flyoff for tapping building.
/// </summary>
public class FlyoffBuildingTextAdvisor : FlyoffBuildingText
{
}
