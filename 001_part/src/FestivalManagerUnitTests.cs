/*
 * Editor unit tests for FestivalManager. Each test starts from the blank state that
 * on_unit_test_start_listener restores, then sets private static fields such as s_definition,
 * ActiveFestival, s_feature_state and the phase dates by hand before checking one property or
 * method. Several tests take the first serialized definition and its
 * Objectives[1].SubObjectives[2] reward, so they expect that definition to have at least two
 * objectives, the second with at least three sub-objectives.
 */
using System;
using System.Collections.Generic;

public partial class FestivalManager
{
    [UNITY_EDITOR.UnitTest(true)]
    private static void unit_test_add_listener()
    {
        // Removing before adding keeps a single subscription even if this runs more than once.
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }

    [UNITY_EDITOR.UnitTest()]
    private static void unit_test_clear_ab_variables()
    {
    }

    [UNITY_EDITOR.UnitTest()]
    private static void unit_test_set_ab_variables()
    {
    }

    private static void on_unit_test_start_listener()
    {
        // Stops the pending coroutine, resets every static field and silently clears saved data
        // for each festival type, so each test begins with no festival, no definition and empty
        // festival save keys.
        stop_all_coroutines();

        s_definition = null;
        s_feature_state = FeatureState.Invalid;
        s_feature_state_previous = FeatureState.Invalid;
        s_kingdom_final_festival_type = FestivalType.Invalid;
        s_date_preview = new DateTime();
        s_date_active = new DateTime();
        s_date_concluding = new DateTime();
        s_date_end = new DateTime();
        s_save_key_date_cached = null;
        s_save_key_kingdom_final = null;
        ActiveFestival = FestivalType.Invalid;
        NumUnclaimedRewards = 0;
        for (int ft = 0; ft < EnumList.FESTIVAL_TYPE.Length; ft++)
        {
            clear_data(EnumList.FESTIVAL_TYPE[ft], true);
        }
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_ActiveCurrencyFestival()
    {
        Unit.test(ActiveCurrencyFestival == CURRENCY_FESTIVAL[ActiveFestival]);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_DateActive()
    {
        // Before the setter is used, the reset date reads as DEFAULT_DATE.
        Unit.test(DateActive == GameHelperTycoon.DEFAULT_DATE);
        s_date_active = Main.Date;
        Unit.test(DateActive == Main.Date);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_DateKingdomAvailable()
    {
        Unit.test(DateKingdomAvailable == GameHelperTycoon.DEFAULT_DATE);
        DateKingdomAvailable = Main.Date;
        Unit.test(DateKingdomAvailable == Main.Date);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_FeatureState()
    {
        // With nothing set the state is Invalid. After the default festival and its bundle it
        // stays Invalid because the raw phase is still Invalid, and setting the raw phase to
        // Active finally shows it.
        Unit.test(FeatureState == FeatureState.Invalid);
        ActiveFestival = DEFAULT_FESTIVAL_TYPE;
        check_asset_bundle();
        Unit.test(IsAssetBundleOnDisk);
        Unit.test(FeatureState == FeatureState.Invalid);
        s_feature_state = FeatureState.Active;
        Unit.test(FeatureState == FeatureState.Active);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_IsAvailable()
    {
        // The raw phase is set before the festival and bundle, and IsAvailable is checked only
        // once all three are in place.
        Unit.test(!IsAvailable);
        s_feature_state = FeatureState.Active;
        ActiveFestival = DEFAULT_FESTIVAL_TYPE;
        check_asset_bundle();
        Unit.test(IsAvailable);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_IsIncentAvailable()
    {
        // No festival hides Preview and Active alike. With a festival and bundle, the result
        // follows IncentivizeManager; one video below FESTIVAL_VIDEO_LIMIT still passes and
        // reaching the limit fails. A TimeVideoReset of 0 is already past, so the getter zeroes
        // the count and passes again.
        Unit.test(!IsIncentAvailable);

        s_feature_state = FeatureState.Preview;
        Unit.test(!IsIncentAvailable);

        s_feature_state = FeatureState.Active;
        Unit.test(!IsIncentAvailable);

        ActiveFestival = DEFAULT_FESTIVAL_TYPE;
        check_asset_bundle();
        Unit.test(IsIncentAvailable == IncentivizeManager.IsVideoAvailable);

        NumVideosWatched = ABVariables.FESTIVAL_VIDEO_LIMIT.Value - 1;
        Unit.test(IsIncentAvailable);

        NumVideosWatched = ABVariables.FESTIVAL_VIDEO_LIMIT.Value;
        Unit.test(!IsIncentAvailable);

        TimeVideoReset = 0d;
        Unit.test(IsIncentAvailable);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_IsKingdomFestivalAvailable()
    {
        // An Invalid final type blocks it; a valid final type allows it until that type's
        // completion flag is saved under SAVE_KEY_KINGDOM_COMPLETE.
        Unit.test(!IsKingdomFestivalAvailable);

        s_kingdom_final_festival_type = DEFAULT_FESTIVAL_TYPE_KINGDOM;
        Unit.test(!IsSeasonalFestivalAvailable);
        Unit.test(IsKingdomFestivalAvailable);

        s_save_key_kingdom_final = string.Format(SAVE_KEY_KINGDOM_COMPLETE, EnumCache.FESTIVAL_TYPE[s_kingdom_final_festival_type]);
        SaveSystem.set_bool(s_save_key_kingdom_final, true);
        Unit.test(!IsKingdomFestivalAvailable);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_IsSeasonalFestivalAvailable()
    {
        Unit.test(!IsSeasonalFestivalAvailable);
        IsSeasonalFestivalAvailable = true;
        Unit.test(IsSeasonalFestivalAvailable);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_IsWaitingForAssetBundle()
    {
        if (IsAssetBundleOnDisk)
        {
            Unit.test(!IsWaitingForAssetBundle);
        }
        else
        {
            Unit.test(IsWaitingForAssetBundle);
        }
        ActiveFestival = DEFAULT_FESTIVAL_TYPE;
        check_asset_bundle();
        Unit.test(!IsWaitingForAssetBundle);

        s_feature_state = FeatureState.Preview;
        // Once a raw phase is set, waiting must be the exact opposite of the bundle being on disk.
        Unit.test(!(IsWaitingForAssetBundle == IsAssetBundleOnDisk));
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_NumObjectivesComplete()
    {
        Unit.test(NumObjectivesComplete == 0);
        NumObjectivesComplete = 1;
        Unit.test(NumObjectivesComplete == 1);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_NumVideosWatched()
    {
        Unit.test(NumVideosWatched == 0);
        NumVideosWatched = 1;
        Unit.test(NumVideosWatched == 1);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_SecondsRemaining()
    {
        // An Invalid phase gives 0 even with the active date a day ahead; in Preview the countdown
        // to s_date_active is one day, 86400 seconds, within 0.15.
        Unit.test(SecondsRemaining == 0d);
        s_date_active = Main.Date.AddDays(1d);
        Unit.test(SecondsRemaining == 0d);
        ActiveFestival = DEFAULT_FESTIVAL_TYPE;
        check_asset_bundle();
        s_feature_state = FeatureState.Preview;
        Unit.test(MathHelper.approximately(SecondsRemaining, 86400d, 0.15d));
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_TimeVideoReset()
    {
        Unit.test(TimeVideoReset == 0d);
        TimeVideoReset = Main.Midnight;
        Unit.test(TimeVideoReset == Main.Midnight);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_DateCached()
    {
        // The first read uses a null key; after the key is built for the default festival, the
        // stored date reads back.
        Unit.test(DateCached == GameHelperTycoon.DEFAULT_DATE);
        s_save_key_date_cached = string.Format(SAVE_KEY_DATE_CACHED, EnumCache.FESTIVAL_TYPE[DEFAULT_FESTIVAL_TYPE]);
        DateCached = Main.Date;
        Unit.test(DateCached == Main.Date);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_setup()
    {
        // Identical setup calls are asserted to leave no festival three times and to load the
        // default seasonal festival in Preview on the fourth, with its start date cached and no
        // unclaimed rewards.
        setup();
        Unit.test(s_feature_state == FeatureState.Invalid &&
                  ActiveFestival == FestivalType.Invalid);

        setup();
        Unit.test(s_feature_state == FeatureState.Invalid &&
                  ActiveFestival == FestivalType.Invalid);

        setup();
        Unit.test(s_feature_state == FeatureState.Invalid &&
                  ActiveFestival == FestivalType.Invalid);

        setup();
        Unit.test(DateCached == s_date_active);

        // ENSURE DEFAULT EVENT PROPERLY LOADS UNDER THESE CONDITIONS.
        Unit.test(ActiveFestival == DEFAULT_FESTIVAL_TYPE);
        Unit.test(!(s_definition == null));
        Unit.test(FeatureState == FeatureState.Preview);
        Unit.test(NumUnclaimedRewards == 0);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_on_stop_all_coroutines()
    {
        // Passes only if the start listener's stop_all_coroutines reached on_stop_all_coroutines
        // and cleared the handle.
        Unit.test(s_coroutine_update_state == null);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_get_kingdom_definition()
    {
        // Expected null, then a definition, then null again once IsSeasonalFestivalAvailable is
        // set, since that flag makes IsKingdomFestivalAvailable false.
        Unit.test(get_kingdom_definition() == null);
        Unit.test(!(get_kingdom_definition() == null));
        IsSeasonalFestivalAvailable = true;
        Unit.test(get_kingdom_definition() == null);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_get_seasonal_definition()
    {
        Unit.test(get_seasonal_definition() == null);
        // A kingdom ActiveFestival makes get_seasonal_definition return null straight away.
        ActiveFestival = DEFAULT_FESTIVAL_TYPE_KINGDOM;
        check_asset_bundle();
        Unit.test(get_seasonal_definition() == null);
        ActiveFestival = DEFAULT_FESTIVAL_TYPE;
        check_asset_bundle();
        Unit.test(get_seasonal_definition() == null); // PreviewDate is default date.
        Unit.test(!(get_seasonal_definition() == null));
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_check_asset_bundle()
    {
        ActiveFestival = DEFAULT_FESTIVAL_TYPE_KINGDOM;
        check_asset_bundle();
        Unit.test(IsAssetBundleOnDisk == AssetBundleManager.is_available_on_disk(ASSET_BUNDLE_TYPE[ActiveFestival]));
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_get_festival_type()
    {
        // Round trip: each enum name from EnumCache must parse back to the same value.
        Unit.test(get_festival_type(null) == FestivalType.Invalid);
        for (int ft = 0; ft < EnumList.FESTIVAL_TYPE.Length; ft++)
        {
            FestivalType festival_type = EnumList.FESTIVAL_TYPE[ft];
            Unit.test(get_festival_type(EnumCache.FESTIVAL_TYPE[festival_type]) == festival_type);
        }
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_get_objectives()
    {
        FestivalObjective[] objectives = get_objectives();
        // With no definition the result is an empty array, not null.
        Unit.test(GameHelperTycoon.is_null_empty(objectives));

        s_definition = Data.m_festival_definitions[0];
        ActiveFestival = s_definition.FestivalType;
        objectives = get_objectives();
        // Compared by reference: the definition's own array is returned.
        Unit.test(objectives == s_definition.Objectives);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_incent_video_successful()
    {
        RewardPlayerResource reward = incent_video_successful();
        Unit.test(!(reward == null));
        Unit.test(reward.Source == RewardSource.VideoFestival);
        Unit.test(reward.TierType == TierType.Bronze);
        // The counter starts at 0 after the reset, so one successful video makes it 1.
        Unit.test(NumVideosWatched == 1);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_get_currency_festival_required()
    {
        RewardBase reward = null;
        float objective_index = -1f;
        // With no definition there are no objectives, so the result is 0.
        Unit.test(get_currency_festival_required(reward, out objective_index) == 0d);

        s_definition = Data.m_festival_definitions[0];
        ActiveFestival = s_definition.FestivalType;
        reward = s_definition.Objectives[1].SubObjectives[2].Reward;
        double output = get_currency_festival_required(reward, out objective_index);
        Unit.test(output > 0d);
        // Objective 1, sub-objective 2 gives 1 + 2/10 = 1.2.
        Unit.test(objective_index == 1.2f);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_get_resource_id()
    {
        // Null until IsAvailable holds; after that a real decoration resolves, while
        // DecorationType.Invalid stays null.
        ResourceID resource_id = get_resource_id(DecorationType.Currency);
        Unit.test(resource_id == null);

        s_feature_state = FeatureState.Preview;
        s_definition = Data.m_festival_definitions[0];
        ActiveFestival = s_definition.FestivalType;
        resource_id = get_resource_id(DecorationType.Currency);
        Unit.test(resource_id != null);

        resource_id = get_resource_id(DecorationType.Invalid);
        Unit.test(resource_id == null);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_get_reward_currency()
    {
        RewardBase reward = null;
        // Currency comes back only once the Active phase, a definition and a reward are all
        // present; each step adds one of them, and only the last succeeds.
        PlayerResourceDelta resource_delta = get_reward_currency(reward);
        Unit.test(resource_delta == null);

        s_feature_state = FeatureState.Preview;
        resource_delta = get_reward_currency(reward);
        Unit.test(resource_delta == null);

        s_definition = Data.m_festival_definitions[0];
        ActiveFestival = s_definition.FestivalType;
        reward = s_definition.Objectives[1].SubObjectives[2].Reward;
        resource_delta = get_reward_currency(reward);
        Unit.test(resource_delta == null);

        s_feature_state = FeatureState.Active;
        resource_delta = get_reward_currency(reward);
        Unit.test(!(resource_delta == null));
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_get_seconds_until_state()
    {
        for (int i = 0; i < EnumList.FEATURE_STATE.Length; i++)
        {
            Unit.test(!(get_seconds_until_state(EnumList.FEATURE_STATE[i]) == 31536000d));
        }

        // Boundaries one to four days ahead give 86400, 172800, 259200 and 345600 seconds, with
        // Invalid mapping to the end date.
        s_date_preview = Main.Date.AddDays(1d);
        s_date_active = Main.Date.AddDays(2d);
        s_date_concluding = Main.Date.AddDays(3d);
        s_date_end = Main.Date.AddDays(4d);

        Unit.test(MathHelper.approximately(get_seconds_until_state(FeatureState.Preview), 86400d, 0.15d));
        Unit.test(MathHelper.approximately(get_seconds_until_state(FeatureState.Active), 172800d, 0.15d));
        Unit.test(MathHelper.approximately(get_seconds_until_state(FeatureState.Concluding), 259200d, 0.15d));
        Unit.test(MathHelper.approximately(get_seconds_until_state(FeatureState.Invalid), 345600d, 0.15d));
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_is_kingdom_festival()
    {
        for (int i = 0; i < EnumList.FESTIVAL_TYPE.Length; i++)
        {
            FestivalType festival_type = EnumList.FESTIVAL_TYPE[i];
            if (festival_type >= DEFAULT_FESTIVAL_TYPE_KINGDOM)
            {
                Unit.test(is_kingdom_festival(festival_type));
            }
            else
            {
                Unit.test(!is_kingdom_festival(festival_type));
            }
        }
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_is_seasonal_festival()
    {
        // Starts at index 1, so the first EnumList entry is left out.
        for (int i = 1; i < EnumList.FESTIVAL_TYPE.Length; i++)
        {
            FestivalType festival_type = EnumList.FESTIVAL_TYPE[i];
            if (festival_type < DEFAULT_FESTIVAL_TYPE_KINGDOM)
            {
                Unit.test(is_seasonal_festival(festival_type));
            }
            else
            {
                Unit.test(!is_seasonal_festival(festival_type));
            }
        }
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_clear_data()
    {
        // Checks the state left by the start listener's silent clear_data over every festival
        // type.
        foreach (KeyValuePair<FestivalType, PlayerResourceType> pair in CURRENCY_FESTIVAL)
        {
            Unit.test(PlayerResourceManager.get_amount(pair.Value) == 0d);
        }
        Unit.test(s_definition == null);
        Unit.test(s_decorations.is_null_or_empty());
        Unit.test(s_feature_state == FeatureState.Invalid);
        Unit.test(s_feature_state_previous == FeatureState.Invalid);
        Unit.test(ActiveFestival == FestivalType.Invalid);
        Unit.test(NumObjectivesComplete == 0);
        Unit.test(!SaveSystem.has_key(SAVE_KEY_NUM_OBJECTIVES_COMPLETE));
        Unit.test(!SaveSystem.has_key(SAVE_KEY_NUM_VIDEOS));
        Unit.test(!SaveSystem.has_key(SAVE_KEY_TIME_VIDEO_RESET));
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_count_unclaimed_rewards()
    {
        // Zero without a definition and with a fresh one; adding 1000 of the festival currency
        // makes at least one reward claimable.
        Unit.test(NumUnclaimedRewards == 0);
        count_unclaimed_rewards();
        Unit.test(NumUnclaimedRewards == 0);
        s_definition = Data.m_festival_definitions[0];
        ActiveFestival = s_definition.FestivalType;
        count_unclaimed_rewards();
        Unit.test(NumUnclaimedRewards == 0);
        PlayerResourceManager.add_amount(ActiveCurrencyFestival, 1000d, PlayerResourceSource.UnitTest);
        count_unclaimed_rewards();
        Unit.test(NumUnclaimedRewards > 0);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_update_kingdom_festival()
    {
        // No effect without a kingdom festival, or while s_date_end still holds the reset value.
        // An end date of now marks completion and starts the cooldown, and making the same type
        // the final one switches seasonal festivals on.
        update_kingdom_festival();
        Unit.test(DateKingdomAvailable == GameHelperTycoon.DEFAULT_DATE);
        ActiveFestival = DEFAULT_FESTIVAL_TYPE_KINGDOM;
        check_asset_bundle();
        update_kingdom_festival();
        Unit.test(DateKingdomAvailable == GameHelperTycoon.DEFAULT_DATE);
        s_date_end = Main.Date;
        update_kingdom_festival();
        Unit.test(DateKingdomAvailable >= Main.Date);
        s_kingdom_final_festival_type = DEFAULT_FESTIVAL_TYPE_KINGDOM;
        update_kingdom_festival();
        Unit.test(IsSeasonalFestivalAvailable);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_update_state()
    {
        // Walks the phases by moving dates. Preview a day back and active a day ahead gives
        // Preview. Active a day back and concluding a day ahead gives Active. Concluding at now
        // and end two days ahead gives Invalid with no unclaimed rewards and Concluding with one.
        // An end date of now gives Invalid. Each live phase must leave a coroutine handle.
        update_state();
        Unit.test(FeatureState == FeatureState.Invalid);

        s_definition = Data.m_festival_definitions[0];
        ActiveFestival = s_definition.FestivalType;
        update_state();
        Unit.test(FeatureState == FeatureState.Invalid);

        s_date_preview = Main.Date.Subtract(new TimeSpan(24, 0, 0));
        s_date_active = s_date_preview.AddDays(2d);
        update_state();
        Unit.test(FeatureState == FeatureState.Preview);
        Unit.test(!(s_coroutine_update_state == null));

        s_date_preview = Main.Date.Subtract(new TimeSpan(48, 0, 0));
        s_date_active = s_date_preview.AddDays(1d);
        s_date_concluding = s_date_active.AddDays(2d);
        update_state();
        Unit.test(FeatureState == FeatureState.Active);
        Unit.test(!(s_coroutine_update_state == null));

        s_date_preview = Main.Date.Subtract(new TimeSpan(72, 0, 0));
        s_date_active = s_date_preview.AddDays(1d);
        s_date_concluding = s_date_active.AddDays(2d);
        s_date_end = s_date_concluding.AddDays(2d);
        update_state();
        Unit.test(FeatureState == FeatureState.Invalid);

        NumUnclaimedRewards = 1;
        update_state();
        Unit.test(FeatureState == FeatureState.Concluding);
        Unit.test(!(s_coroutine_update_state == null));

        s_date_preview = Main.Date.Subtract(new TimeSpan(96, 0, 0));
        s_date_active = s_date_preview.AddDays(1d);
        s_date_concluding = s_date_active.AddDays(2d);
        s_date_end = s_date_concluding.AddDays(1d);
        update_state();
        Unit.test(FeatureState == FeatureState.Invalid);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_on_bundle_load_succeeded_listener()
    {
        // With no festival chosen, a bundle-load recheck leaves the state Invalid.
        on_bundle_load_succeeded_listener(string.Empty, null);
        Unit.test(FeatureState == FeatureState.Invalid);

        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_on_currency_festival_changed_listener()
    {
        // A recount without a definition stays at 0.
        on_currency_festival_changed_listener(null, 0d, PlayerResourceSource.Invalid);
        Unit.test(NumUnclaimedRewards == 0);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_on_reward_claim_listener()
    {
        // A null reward is ignored, so the count is unchanged.
        on_reward_claim_listener(null);
        Unit.test(NumUnclaimedRewards == 0);
        return true;
    }

    [UNITY_EDITOR.UnitTest()]
    private static bool unit_test_on_game_unpause_listener()
    {
        // An unpause recheck stays Invalid while no festival is chosen.
        on_game_unpause_listener();
        Unit.test(FeatureState == FeatureState.Invalid);
        return true;
    }
}
