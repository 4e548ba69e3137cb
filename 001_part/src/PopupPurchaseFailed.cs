/*
 * Purchase failure popup with no members beyond PopupBase.
 */
using UnityEngine;

public class PopupPurchaseFailed : PopupBase
{
}
