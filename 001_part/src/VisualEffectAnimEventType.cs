/*
 * Serializable animation event kinds for visual effects, numbered 0 to 3, with Invalid at -1.
 */
using UnityEngine;

[System.Serializable]
public enum VisualEffectAnimEventType
{
    Invalid = -1,

    BuildingUpgrade = 0,
    StarSplosion = 1,
    LightRays = 2,
    Fireworks = 3
}
