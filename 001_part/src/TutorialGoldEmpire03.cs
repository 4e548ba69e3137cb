/*
 * Highlights a franchise widget on the gold empire screen after TutorialGoldEmpire02 is complete,
 * and dismisses once a franchise reaches gilded level 9. It starts when that screen shows or when
 * TutorialGoldEmpire02 is dismissed. The widget it finds goes into the static Widget property so
 * TutorialGoldEmpire04 can highlight the same one.
 */
using UnityEngine;

public class TutorialGoldEmpire03 : TutorialInteractionHighlight
{
    const int GILD_SKIP_LEVEL = 9;

    /// <summary>
    /// Set by fetch_widget_transform and left at the last lookup's result, which can be null.
    /// </summary>
    public static WidgetGoldEmpireFranchise Widget { get; private set; }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialGoldEmpire03>())
        {
            return;
        }

        ScreenBase.on_screen_show_event += on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        BuildingFranchise.on_franchise_gilded_level_event -= on_franchise_gilded_level_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        BuildingFranchise.on_franchise_gilded_level_event += on_franchise_gilded_level_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        ScreenGoldEmpire screen = ScreenManager.get<ScreenGoldEmpire>();
        if (screen == null)
        {
            return null;
        }

        // Takes the first active WidgetGoldEmpireFranchise found under the screen.
        Widget = screen.GetComponentInChildren<WidgetGoldEmpireFranchise>();
        if (Widget == null)
        {
            return null;
        }

        return Widget.transform;
    }

    void on_franchise_gilded_level_listener(BuildingFranchise franchise, double cost, int gilded_level)
    {
        // Any franchise counts; gilded levels below 9 keep the highlight.
        if (gilded_level >= GILD_SKIP_LEVEL)
        {
            dismiss();
        }
    }

    static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenGoldEmpire)
        {
            unsubscribe_and_show();
        }
    }

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialGoldEmpire02)
        {
            unsubscribe_and_show();
        }
    }

    static void unsubscribe_and_show()
    {
        // Both triggers lead here; the step waits until step 02 is complete and no other tutorial
        // is active.
        if (!TutorialManager.is_complete<TutorialGoldEmpire02>() || TutorialManager.is_any_active())
        {
            return;
        }

        ScreenGoldEmpire screen = ScreenManager.get<ScreenGoldEmpire>();
        if (screen == null)
        {
            return;
        }

        // Listeners come off before the spent check, so this path runs at most once.
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // When gold empire currency has been spent, every step in the chain is marked skipped
        // before this one is shown.
        if (Statistics.get_num_spent(PlayerResourceType.CurrencyGoldEmpire) > 0)
        {
            TutorialManager.skip<TutorialGoldEmpire00>();
            TutorialManager.skip<TutorialGoldEmpire01>();
            TutorialManager.skip<TutorialGoldEmpire02>();
            TutorialManager.skip<TutorialGoldEmpire03>();
            TutorialManager.skip<TutorialGoldEmpire04>();
        }

        TutorialManager.show<TutorialGoldEmpire03>();
    }
}
