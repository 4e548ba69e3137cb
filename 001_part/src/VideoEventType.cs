/*
 * Serializable video event kinds; Invalid is -1, so CurrencyPrestigeA implicitly becomes 0.
 */
using UnityEngine;

[System.Serializable]
public enum VideoEventType
{
    Invalid = -1,

    CurrencyPrestigeA,
    CurrencyPrestigeB,
    CurrencyPrestigeC,
    FortuneWheel,
    GoldEmpire,
}
