/*
 * Tutorial step that points at the HUD menu button once an achievement can be claimed, and ends
 * when the menu screen is shown. register subscribes three static listeners unless TutorialManager
 * reports this pair of steps complete; claim events skip both steps, while tier-complete and
 * heartbeat events try to show this one. unsubscribe_and_show removes the three listeners only
 * after every gate passes, so a blocked attempt leaves them in place for the next heartbeat.
 */
using UnityEngine;

public class TutorialAchievement00 : TutorialInteractionHighlight
{
    //--------------------------------------------------------------//
    // System methods
    //--------------------------------------------------------------//
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialAchievement00, TutorialAchievement01>())
            return;

        Achievement.on_achievement_claimed_event += on_achievement_claimed_listener;
        Achievement.on_achievement_tier_complete_event += on_achievement_tier_complete_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    protected override void on_dismiss_start()
    {
        // The base runs first, then the screen listener added in add_listeners is removed, so a
        // later menu show cannot dismiss again.
        base.on_dismiss_start();

        // unsubscribe
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    protected override void add_listeners()
    {
        base.add_listeners();

        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        // The same menu button transform is restored and returned for every index.
        UIHelper.restore_buttons(UIManager.HUDTop.ButtonMenuTransform);
        return UIManager.HUDTop.ButtonMenuTransform;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    private void on_screen_show_listener(ScreenBase screen)
    {
        // Only ScreenMenu completes the step; other screens are ignored.
        if (screen is ScreenMenu)
        {
            dismiss();
        }
    }

    //--------------------------------------------------------------//
    // Static Event methods
    //--------------------------------------------------------------//
    private static void on_achievement_claimed_listener(Achievement achievement, int tier)
    {
        // Claiming an achievement skips both this step and its follow-up TutorialAchievement01.
        TutorialManager.skip<TutorialAchievement00>();
        TutorialManager.skip<TutorialAchievement01>();
    }

    private static void on_achievement_tier_complete_listener(Achievement achievement, int tier)
    {
        unsubscribe_and_show();
    }

    private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    private static void unsubscribe_and_show()
    {
        // Each guard returns without unsubscribing, so the next tier-complete or heartbeat event
        // retries; for example, on the map with zero unclaimed achievements nothing happens until
        // one becomes unclaimed.
        if (TutorialManager.is_ui_busy(true))
            return;

        if (!ScreenManager.is_active<ScreenMap>())
            return;

        if (TutorialManager.is_on_cooldown())
            return;

        if (AchievementManager.NumUnclaimedAchievements == 0)
            return;

        // unsubscribe
        Achievement.on_achievement_claimed_event -= on_achievement_claimed_listener;
        // All three static listeners go before the show, so later events cannot show this step a
        // second time.
        Achievement.on_achievement_tier_complete_event -= on_achievement_tier_complete_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        // show
        TutorialManager.show<TutorialAchievement00>();
    }
}
