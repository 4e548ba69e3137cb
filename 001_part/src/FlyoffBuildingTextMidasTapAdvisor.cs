using UnityEngine;

/// <summary>
/// Flyoff for advisor-tapping building.
/// </summary>
public class FlyoffBuildingTextMidasTapAdvisor : FlyoffBuildingTextMidasTap
{
}
