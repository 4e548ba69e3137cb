/*
 * A popup type that adds no behaviour of its own to PopupBase.
 */
using UnityEngine;

public class PopupNoInternet : PopupBase
{
}
