/*
 * Defines three upgrade modes with the explicit values 0, 1 and 2.
 */
using UnityEngine;

public enum UpgradeMode
{
	One = 0,
	Max = 1,
	Auto = 2
}
