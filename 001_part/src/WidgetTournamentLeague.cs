/*
 * Shows a tournament league's name, sub tier, tier type and tier icon on every assigned label and
 * sprite. Enabling the object shows the current league. A null or invalid league leaves all labels
 * and sprites as they were.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetTournamentLeague : MonoBehaviour 
{
    /// <summary>
    /// Only these four tier types have icons. show() indexes this dictionary directly, so any other
    /// tier type throws KeyNotFoundException there.
    /// </summary>
    private static readonly Dictionary<TierType, string> SPRITE_NAMES = new Dictionary<TierType, string>
    {
      { TierType.Bronze,    "IconTournamentLeagueBronze" },
      { TierType.Silver,    "IconTournamentLeagueSilver" },
      { TierType.Gold,      "IconTournamentLeagueGold" },
      { TierType.Platinum,  "IconTournamentLeaguePlatinum" },  
    };

    [SerializeField] private UILabel[] m_labels_display_name;
    [SerializeField] private UILabel[] m_labels_sub_tier;
    [SerializeField] private UILabel[] m_labels_tier_type;
    [SerializeField] private UISprite[] m_sprites;

    public void show()
    {
      show(TournamentManager.CurrentLeague);
    }

    public void show(TournamentLeauge tournament_league)
    {
        if (tournament_league == null || !tournament_league.IsValid) { return; }

        // Set text
        UIHelper.set_value(m_labels_display_name, tournament_league);
        UIHelper.set_value(m_labels_sub_tier, StringDefinitions.DISPLAY_NAMES_SUB_TIER[tournament_league.SubTier]);
        UIHelper.set_value(m_labels_tier_type, StringDefinitions.DISPLAY_NAMES_TIER_TYPE[tournament_league.TierType]);

        // Set sprite
        UIHelper.set_sprite(m_sprites, SPRITE_NAMES[tournament_league.TierType]);
    }


    #region Mono Behaviour
    void OnEnable()
    {
      show();
    }
    #endregion
}
