using UnityEngine;

//--------------------------------------------------------------------------
public class PopupNotificationsDeclined : PopupBase
{
}
