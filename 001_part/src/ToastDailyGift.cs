/*
 * Toast that opens the daily gift popup. It counts as relevant only when a gift is available and
 * PopupDailyGift.HasBeenShown is already true, and its priority comes from an A/B variable.
 */
using UnityEngine;

public class ToastDailyGift : ToastBase
{
    public override void on_click()
    {
        base.on_click();

        PopupManager.show<PopupDailyGift>(UIShowSource.ToastDailyGift);
    }

    public override bool is_relevant()
    {
        if (!base.is_relevant())
        {
            return false;
        }

        if (!DailyGiftManager.IsAvailable)
        {
            return false;
        }

        if (!PopupDailyGift.HasBeenShown)
        {
            return false;
        }

        return true;
    }

    protected override int fetch_priority()
    {
        return ABVariables.TOAST_PRIORITY_DAILY_GIFT.Value;
    }
}
