/*
 * Follows TutorialGoldEmpire03 when it is dismissed, highlighting the same franchise widget that
 * step stored. It dismisses when a franchise is gilded into the Gold or Platinum tier.
 */
using UnityEngine;

public class TutorialGoldEmpire04 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialGoldEmpire04>())
        {
            return;
        }

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        BuildingFranchise.on_franchise_gilded_tier_event -= on_franchise_gilded_tier_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        BuildingFranchise.on_franchise_gilded_tier_event += on_franchise_gilded_tier_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        // Depends on TutorialGoldEmpire03 having found a widget; without one, null is returned.
        if (TutorialGoldEmpire03.Widget == null)
        {
            return null;
        }

        return TutorialGoldEmpire03.Widget.transform;
    }

    void on_franchise_gilded_tier_listener(BuildingFranchise franchise, TierType tier_type)
    {
        // Gilding into any other tier leaves the step showing.
        if (tier_type == TierType.Gold || tier_type == TierType.Platinum)
        {
            dismiss();
        }
    }

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialGoldEmpire03)
        {
            unsubscribe_and_show();
        }
    }

    static void unsubscribe_and_show()
    {
        // No conditions: the first dismissal of TutorialGoldEmpire03 unhooks the listener and
        // shows this step.
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        TutorialManager.show<TutorialGoldEmpire04>();
    }
}
