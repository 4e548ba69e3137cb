/*
 * Leaderboard row for one tournament contestant. populate binds the contestant, highlights the
 * local player's own row with an up or down arrow for rank movement, and sets the name and, for
 * friends, a portrait; refresh then writes income per second and percentile. Portraits load
 * asynchronously: set_facebook_texture requests the picture, and picture_coroutine polls every
 * frame until it is loaded. set_portrait_texture then swaps the default portrait for the friend's
 * picture.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary> Scrollable prefab logic for the tournament contestant. </summary> 
public class WidgetScrollableTournamentContestant : WidgetScrollable
{
    private TournamentContestant m_contestant;

    [SerializeField] private UILabel m_label_display_name       = null;
    [SerializeField] private UILabel m_label_income_per_second  = null;
    [SerializeField] private UILabel m_label_percentile         = null;
    
    [SerializeField] private UISprite m_sprite_delta_down = null;
    [SerializeField] private UISprite m_sprite_delta_up   = null;
    [SerializeField] private UISprite m_sprite_highlight  = null;

    [SerializeField] private UITexture m_texture_portrait_default = null;
    [SerializeField] private UITexture m_texture_portrait_friend  = null;

    public override ISortable Data {  get { return m_contestant; } }

    public override void populate(object data)
    {
        m_contestant = data as TournamentContestant;

        if(m_contestant == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        NGUITools.SetActive(gameObject, true);

        // Resets all markers so a reused row does not keep the previous contestant's highlight or
        // arrows.
        NGUITools.SetActive(m_sprite_delta_down, false);
        NGUITools.SetActive(m_sprite_delta_up, false);
        NGUITools.SetActive(m_sprite_highlight, false);

        // The row counts as the player's own only if the user ID ends with the contestant's ID and
        // the names also match.
        if(PlayerManager.UserID.EndsWith(m_contestant.UniqueID) && m_contestant.DisplayName == PlayerManager.UserName)
        {
            NGUITools.SetActive(m_sprite_highlight, true);

            // Arrows are considered only when the contestant has positive income.
            if (m_contestant.IncomePerSecond > 0)
            {
                // A current friend index or percentile lower than before shows the up arrow, for
                // example index 2 after 4. Down shows only when up does not and either value rose,
                // so the two never show together.
                NGUITools.SetActive(m_sprite_delta_up, TournamentManager.CurrentFriendIndex < TournamentManager.PreviousFriendIndex || TournamentManager.CurrentPercentile < TournamentManager.PreviousPercentile);
                NGUITools.SetActive(m_sprite_delta_down, !m_sprite_delta_up.is_active() && (TournamentManager.CurrentFriendIndex > TournamentManager.PreviousFriendIndex || TournamentManager.CurrentPercentile > TournamentManager.PreviousPercentile));
            }
            
        }

        UIHelper.set_value(m_label_display_name, m_contestant.DisplayName);

        if (m_contestant.Friend != null)
            set_facebook_texture();        

        refresh();
    }

    public override void refresh()
    {
        if (m_contestant == null)
            return;

        UIHelper.set_loc(m_label_income_per_second, "LABEL_INCOME_PER_SECOND", StringDefinitions.build_string(KingdomManager.ActiveCurrencySoft, m_contestant.IncomePerSecond));
        // Percentile indexes KEYS_DISPLAY_NAME_PERCENTILE directly, so it must be a valid index
        // into that table.
        UIHelper.set_loc(m_label_percentile, StringDefinitions.KEYS_DISPLAY_NAME_PERCENTILE[m_contestant.Percentile]);
    }

    void set_facebook_texture()
    {
        if (m_texture_portrait_default == null || m_texture_portrait_friend == null)
            return;

        // Stops here when there is no contestant, or when the friend picture was already loaded
        // and shown.
        if (m_contestant == null || set_portrait_texture())
            return;

        GCFacebookManager.Instance.load_friend_picture(m_contestant.Friend);

        if (gameObject.activeInHierarchy)
        {
            // Stops earlier polling so only one coroutine waits for this row's picture.
            StopAllCoroutines();
            StartCoroutine(picture_coroutine());
        }
    }

    /// <summary>
    /// Returns true only when the friend picture is shown. Every false path leaves the default
    /// portrait visible, except when a portrait texture is missing, in which case nothing changes.
    /// </summary>
    bool set_portrait_texture()
    {
        if (m_texture_portrait_default == null || m_texture_portrait_friend == null)
            return false;

        NGUITools.SetActive(m_texture_portrait_friend, false);
        NGUITools.SetActive(m_texture_portrait_default, false);

        if(m_contestant == null || m_contestant.Friend == null || !m_contestant.Friend.PictureLoaded)
        {
            NGUITools.SetActive(m_texture_portrait_default, true);
            return false;
        }

        try
        {
            m_texture_portrait_friend.mainTexture = m_contestant.Friend.Picture;
            NGUITools.SetActive(m_texture_portrait_friend, true);
        }

        catch (Exception)
        {
            NGUITools.SetActive(m_texture_portrait_default, true);
            return false;
        }

        return true;
    }
    
    IEnumerator picture_coroutine()
    {
        // The loop also ends if the contestant or friend is cleared, and set_portrait_texture then
        // shows the default portrait.
        while (m_contestant != null && m_contestant.Friend != null && !m_contestant.Friend.PictureLoaded)
            yield return null;

        set_portrait_texture();
    }
}
