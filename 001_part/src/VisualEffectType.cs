/*
 * Serializable visual effect kinds with explicit values 1 to 4 and 10, which skip 0 and 5 to 9.
 */
using UnityEngine;

[System.Serializable]
public enum VisualEffectType
{
    Invalid = -1,

    TapInterface = 1,
    MidasTap = 2,
    BuildingUpgradeMulti = 3,
    BuildingUpgradeSingle = 4,
    WorldObjectSwap = 10,

}
