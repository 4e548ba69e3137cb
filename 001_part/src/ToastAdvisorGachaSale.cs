/*
 * Shows a toast for an active advisor gacha sale with its countdown, and limits how often it
 * appears. The last time it was clicked, or the last time its wait ran out, is saved through
 * SaveSystem. After that it stays hidden for the ADVISOR_GACHA_SALE_TOAST_TIME_OFF cooldown,
 * except during the sale's last 60 seconds, when it is always relevant. Each showing lasts the
 * TIME_ON duration, or the remaining sale time once 60 seconds or less remain.
 */
using UnityEngine;
using System.Collections;

/*==========================================================================================================================================

    # Instances:

        - Main: [Hud -> Center -> ToastAnchor -> ToastAdvisorGachaSale]

    # Prefab:

        - Main: [UI/Prefabs/Toasts/Tycoon/ToastAdvisorGachaSale.prefab]

    # Description:

        - Alert to the player that they have received a Advisor Gacha sale.

==========================================================================================================================================*/

public class ToastAdvisorGachaSale : ToastBase
{
    #region Const

    private const string SAVE_KEY_TIME_DISMISSED = "ToastAdvisorGachaSale::TimeDismissed";

    #endregion

    #region Fields

    [SerializeField] private UILabel m_label_timer;

    #endregion

    #region Properties

    /// <summary>
    /// The time stored here starts the hide cooldown checked in is_relevant.
    /// </summary>
    private double TimeDismissed
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    #endregion

    #region ToastBase

    public override void on_click()
    {
        base.on_click();
        TimeDismissed = Main.CurrentTime;
        PopupManager.show<PopupAdvisorGachaSale>(UIShowSource.ToastAdvisorGachaSale);
    }

    /// <summary>
    /// Checks run in order: base relevance, then refreshing and checking sale availability, then
    /// the final minute, then an ongoing wait, then the cooldown. For example, with a dismissal at
    /// 1000 and a cooldown of 600, the toast becomes relevant again once CurrentTime reaches 1600.
    /// </summary>
    public override bool is_relevant()
    {
        if (!base.is_relevant()) { return false; }
        AdvisorGachaSale.check_requirements();
        if (!AdvisorGachaSale.IsAvailable) { return false; }

        if (AdvisorGachaSale.SecondsRemaining <= 60) { return true; }

        if (m_remaining_wait > 0) { return true; }

        return Main.CurrentTime - TimeDismissed >= ABVariables.ADVISOR_GACHA_SALE_TOAST_TIME_OFF.Value;
    }

    public override void show()
    {
        base.show();
        UIHelper.set_timer(m_label_timer, AdvisorGachaSale.SecondsRemaining);
    }

    protected override int fetch_priority()
    {
        return ABVariables.TOAST_PRIORITY_ADVISOR_GACHA_SALE.Value;
    }

    protected override void on_show_tweens_finished()
    {
        base.on_show_tweens_finished();
        // Within the sale's last 60 seconds the toast waits out the rest of the sale, for example
        // 45 seconds. Otherwise it waits the TIME_ON value.
        m_remaining_wait = AdvisorGachaSale.SecondsRemaining <= 60 ? (float)AdvisorGachaSale.SecondsRemaining : ABVariables.ADVISOR_GACHA_SALE_TOAST_TIME_ON.Value;
        StartCoroutine(waiting_coroutine());
    }

    /// <summary>
    /// Each wait step updates the countdown label. When the wait has run out, the current time is
    /// saved so the hide cooldown starts.
    /// </summary>
    protected override IEnumerator on_wait()
    {
        UIHelper.set_timer(m_label_timer, AdvisorGachaSale.SecondsRemaining);

        if (m_remaining_wait <= 0)
        {
            TimeDismissed = Main.CurrentTime;
        }

        yield break;
    }

    #endregion
}
