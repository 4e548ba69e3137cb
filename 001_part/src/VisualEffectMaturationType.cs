/*
 * Serializable maturation kinds numbered 0 to 3, with LuckyEvent set apart at 10.
 */
using UnityEngine;

[System.Serializable]
public enum VisualEffectMaturationType
{
    Invalid = -1,

    Long = 0,
    Medium = 1,
    Short = 2,
    Constant = 3,

    LuckyEvent = 10,
}
