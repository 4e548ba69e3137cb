/// <summary>
/// Builds the player-facing text for a quest by choosing format arguments from its localization key
/// and passing them to Localization.Format. The goal is formatted once at the start, along with a
/// singular or plural player-resource name, and each case picks which of these and which
/// display-name tables (lineage, franchise, kingdom, tier, festival, video event) fill the
/// placeholders. Some cases read global state instead of the quest: the active festival from
/// FestivalManager, the active video event from VideoEventManager, or an advisor found through
/// AdvisorManager. Keys without a case fall through to a plain Localization.Get with no arguments.
/// </summary>
public static class QuestLocalization
{
    public static string get_description(QuestDefinition quest)
    {
        // A null quest gives an empty string, so callers get blank text rather than a lookup or an
        // exception.
        if (quest == null) return string.Empty;

        // This is computed before the switch so every branch shares the same goal text. Branches
        // that take no goal argument simply leave it unused.
        string goal_value = StringDefinitions.double_to_string(quest.Goal, 2, true);
        // The plural table is used only when Goal is strictly greater than 1. For example, a Goal
        // of 3 picks the plural name, while a Goal of 1 or 0 picks the singular one. This lookup
        // runs for every quest, even when the key never uses the suffix, so PlayerResourceType
        // must be a valid index into whichever table is picked.
        string dis_player_resource_suffix = quest.Goal > 1 ? StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[quest.PlayerResourceType] : StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[quest.PlayerResourceType];
        string loc_key = quest.LocalizationKey;
        // Keys are matched exactly and case-sensitively. A singular key and its _PLURAL twin take
        // the same arguments, so the plural wording comes from the key chosen in the data and not
        // from the Goal test above.
        switch (loc_key)
        {
            //quest has goal and player_resource format 
            case "DESCRIPTION_QUEST_ACTIVATE_CURRENCY_PRESTIGE": return Localization.Format(loc_key, goal_value, dis_player_resource_suffix);
            case "DESCRIPTION_QUEST_ACTIVATE_PRESTIGE": return Localization.Format(loc_key, goal_value, dis_player_resource_suffix);
            case "DESCRIPTION_QUEST_BUY_PRESTIGE_PERK": return Localization.Format(loc_key, goal_value, dis_player_resource_suffix);
            case "DESCRIPTION_QUEST_BUY_PRESTIGE_PERK_PLURAL": return Localization.Format(loc_key, goal_value, dis_player_resource_suffix);
            // This resource key shares the goal-plus-resource argument pair with the four cases
            // before it.
            case "DESCRIPTION_QUEST_EARN_CURRENCY_TYPE": return Localization.Format(loc_key, goal_value, dis_player_resource_suffix);

            //quest has goal and lineage type format
            case "DESCRIPTION_QUEST_ACTIVATE_PROFIT_BOOST": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);
            case "DESCRIPTION_QUEST_ACTIVATE_PROFIT_BOOST_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);
            case "DESCRIPTION_QUEST_UPGRADE_GOLD_EMPIRE": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);
            case "DESCRIPTION_QUEST_UPGRADE_GOLD_EMPIRE_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);
            case "DESCRIPTION_QUEST_UPGRADE_PROFIT_BOOST": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);
            case "DESCRIPTION_QUEST_UPGRADE_PROFIT_BOOST_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);

            //quest has franchise type format
            case "DESCRIPTION_QUEST_BUY_BUILDING_FRANCHISE": return Localization.Format(loc_key, StringDefinitions.DISPLAY_NAMES_FRANCHISE[quest.FranchiseType]);
            
            // Although it sits among the franchise keys, the category key receives only the goal
            // and no franchise name.
            case "DESCRIPTION_QUEST_BUY_BUILDING_FRANCHISE_CATEGORY": return Localization.Format(loc_key, goal_value);
            // The kingdom name is used whenever KingdomType is anything other than Invalid;
            // otherwise the lineage name takes its place. The same placeholder can therefore hold
            // either kind of name. For example, a quest with KingdomType Invalid shows its
            // lineage's display name here.
            case "DESCRIPTION_QUEST_BUY_BUILDING_FRANCHISE_LOCATION": return Localization.Format(loc_key, goal_value, quest.KingdomType != KingdomType.Invalid ? StringDefinitions.DISPLAY_NAMES_KINGDOM[quest.KingdomType] : StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);
            case "DESCRIPTION_QUEST_BUY_BUILDING_FRANCHISE_LOCATION_PLURAL": return Localization.Format(loc_key, goal_value, quest.KingdomType != KingdomType.Invalid ? StringDefinitions.DISPLAY_NAMES_KINGDOM[quest.KingdomType] : StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);
            case "DESCRIPTION_QUEST_BUY_BUILDING_FRANCHISE_TYPE": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_FRANCHISE[quest.FranchiseType]);
            // The festival name comes from FestivalManager.ActiveFestival, not from the quest. The
            // text therefore reflects whichever festival is active when the description is built,
            // and it can change between calls for the same quest.
            case "DESCRIPTION_QUEST_BUY_FESTIVAL_CRATE": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);
            case "DESCRIPTION_QUEST_BUY_FESTIVAL_CRATE_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);
            case "DESCRIPTION_QUEST_COLLECT_FESTIVAL_ADVISOR": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);
            case "DESCRIPTION_QUEST_COLLECT_FESTIVAL_ADVISOR_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);
            case "DESCRIPTION_QUEST_DOUBLE_LUCKY_EVENT": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_DOUBLE_LUCKY_EVENT_PLURAL": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_EARN_ADVISOR": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_EARN_ADVISOR_PLURAL": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_EARN_ADVISOR_TIER": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);
            case "DESCRIPTION_QUEST_EARN_ADVISOR_TIER_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);
            // The event name comes from VideoEventManager.ActiveVideoEvent at call time, not from
            // the quest data.
            case "DESCRIPTION_QUEST_EARN_EVENT_REWARDS": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_VIDEO_EVENT[VideoEventManager.ActiveVideoEvent]);
            case "DESCRIPTION_QUEST_EARN_EVENT_REWARDS_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_VIDEO_EVENT[VideoEventManager.ActiveVideoEvent]);
            // This key passes only the advisor's display name, looked up by the quest's AdvisorID,
            // and no goal value.
            case "DESCRIPTION_QUEST_EARN_FESTIVAL_ADVISOR_ID": return Localization.Format(loc_key, AdvisorManager.get_advisor(quest.AdvisorID).DisplayName);
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_PLURAL": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_CRIT": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_CRIT_PLURAL": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_MATURATION": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_MATURATION_PLURAL": return Localization.Format(loc_key, goal_value);
            // The tournament key takes only the lineage name and no goal.
            case "DESCRIPTION_QUEST_ENROLL_TOURNAMENT": return Localization.Format(loc_key, StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);
            case "DESCRIPTION_QUEST_LEVEL_UP_ADVISOR": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_LEVEL_UP_ADVISOR_PLURAL": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_SPIN_FORTUNE_WHEEL": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_SPIN_FORTUNE_WHEEL_PLURAL": return Localization.Format(loc_key, goal_value);
            
            // Arguments are passed as goal, festival, then tier.
            case "DESCRIPTION_QUEST_BUY_FESTIVAL_CRATE_TIER": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival], StringDefinitions.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);
            case "DESCRIPTION_QUEST_BUY_FESTIVAL_CRATE_TIER_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival], StringDefinitions.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);
            
            // Here tier comes before festival, the reverse of the crate-tier keys above, so the
            // second and third placeholders swap meaning between these two key families.
            case "DESCRIPTION_QUEST_COLLECT_FESTIVAL_ADVISOR_TIER": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_TIER_TYPE[quest.TierType], StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);
            case "DESCRIPTION_QUEST_COLLECT_FESTIVAL_ADVISOR_TIER_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_TIER_TYPE[quest.TierType], StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);
            case "DESCRIPTION_QUEST_BUY_REWARD_CRATE": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_BUY_REWARD_CRATE_PLURAL": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_BUY_REWARD_CRATE_TIER": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);
            case "DESCRIPTION_QUEST_BUY_REWARD_CRATE_TIER_PLURAL": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);
            case "DESCRIPTION_QUEST_BUY_BUILDING_HOUSE": return Localization.Format(loc_key, goal_value);
            // Unlike the other resource keys, this one formats the goal together with its resource
            // type through build_string. It passes that single string as the only argument and
            // ignores both goal_value and the suffix.
            case "DESCRIPTION_QUEST_TAP_CURRENCY_SOFT": return Localization.Format(loc_key, StringDefinitions.build_string(quest.PlayerResourceType, quest.Goal, 0, 2, true));
            case "DESCRIPTION_QUEST_TAP_CURRENCY_TYPE": return Localization.Format(loc_key, goal_value, dis_player_resource_suffix);
            case "DESCRIPTION_QUEST_TAP_HOUSE": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_TAP_HOUSE_CRIT": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_UPGRADE_BUILDING_FRANCHISE": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_FRANCHISE[quest.FranchiseType]);
            case "DESCRIPTION_QUEST_UPGRADE_FRANCHISE": return Localization.Format(loc_key, goal_value);
            case "DESCRIPTION_QUEST_UPGRADE_FRANCHISE_TYPE": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_FRANCHISE[quest.FranchiseType]);
            case "DESCRIPTION_QUEST_LEVEL_UP_ADVISOR_LINEAGE": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_LINEAGE[quest.LineageType]);
            case "DESCRIPTION_QUEST_LEVEL_UP_ADVISOR_RARITY": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);
            // This key indexes the kingdom table directly, with none of the Invalid fallback to
            // lineage used by the location keys.
            case "DESCRIPTION_QUEST_TAP_HOUSE_KINGDOM": return Localization.Format(loc_key, goal_value, StringDefinitions.DISPLAY_NAMES_KINGDOM[quest.KingdomType]);
            // This key takes only the kingdom name and no goal.
            case "DESCRIPTION_QUEST_BUY_BUILDING_HOUSE_KINGDOM": return Localization.Format(loc_key, StringDefinitions.DISPLAY_NAMES_KINGDOM[quest.KingdomType]);
        }

        // Any key without a case returns its localized string with no arguments. A new key that
        // needs placeholders therefore needs its own case above.
        return Localization.Get(quest.LocalizationKey);
    }
}
