/*
 * Cross-promotion toast that shows the texture downloaded for the "toast" placement and, on click,
 * opens the promotion target or a no-internet popup. Relevance needs the A/B flag, a minimum
 * player level and a ready promotion, and then a persisted cooldown since the last dismissal. Once
 * shown, it stays for CROSS_PROMO_TOAST_TIME_ON through waiting_coroutine, and dismiss always
 * keeps any unfinished countdown so it can resume later.
 */
using System.Collections;

using UnityEngine;

/*
==============================
    ToastCrossPromo
==============================
*/
public class ToastCrossPromo : ToastBase
{
    /// <summary>
    /// One key is used both to find the downloaded texture and to choose the redirect target.
    /// </summary>
    public const string PLACEMENT = "toast";

    private const string SAVE_KEY_TIME_DISMISSED = "ToastCrossPromo::TimeDismissed";

    private static bool m_debug_force_display = false;

    //Serialized private members
    [SerializeField] private UITexture m_cross_promo_texture;

    /// <summary>
    /// Stored through SaveSystem so it lasts across sessions; 0 means no time has been recorded
    /// yet.
    /// </summary>
    private double TimeDismissed
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0.0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    /*
    ============================
        Publics
    ============================
    */
    //Overriden methods ---------------------------
    public override void show()
    {
        base.show();

        Texture cp_texture = null;

        // TryGetValue leaves cp_texture null when no texture exists for the placement;
        // MakePixelPerfect then sizes the widget to whatever texture is set.
        CrossPromo.DownloadedTextures.TryGetValue(PLACEMENT, out cp_texture);
        m_cross_promo_texture.mainTexture = cp_texture;
        m_cross_promo_texture.MakePixelPerfect();
    }

    public override void on_click()
    {
        base.on_click();

        if (!NetworkStateManager.isConnected)
        {
            PopupManager.show<PopupNoInternet>(UIShowSource.ToastCrossPromo);
        }
        else if (!GameplayAutomation.IsActive)
        {
            CrossPromo.redirect_to_target_url(PLACEMENT);
        }

        // A click restarts the cooldown, counts an impression and clears the countdown.
        refresh_initial_toast_state();
    }

    public override bool is_relevant()
    {
        if (!base.is_relevant())
        {
            return false;
        }

        if (!ABVariables.CROSS_PROMO_TOAST_ENABLED.Value)
        {
            return false;
        }

        if (PlayerManager.Level < ABVariables.CROSS_PROMO_REQUIRED_LEVEL.Value)
        {
            return false;
        }

        if (!CrossPromo.IsCrossPromotionReady)
        {
            return false;
        }

        if (DebugManager.IsDebugBuild && m_debug_force_display)
        {
            return true;
        }

        // An unfinished countdown keeps the toast relevant and skips the cooldown check.
        if (m_remaining_wait > 0)
        {
            return true;
        }

        // The first evaluation only starts the cooldown. Example: with TIME_OFF 3600 and a stamp
        // at 1000, the toast becomes relevant again at 4600.
        if (TimeDismissed == 0)
        {
            TimeDismissed = Main.CurrentTime;

            return false;
        }

        return Main.CurrentTime - TimeDismissed >= ABVariables.CROSS_PROMO_TOAST_TIME_OFF.Value;
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_trigger_cross_promo()
    {
        m_debug_force_display = true;
    }

    //Virtual methods -----------------------------
    public override void dismiss
      (bool reset_remaining_wait = true)
    {
        // Ignores its argument and always keeps m_remaining_wait; it also turns off the debug
        // force flag.
        base.dismiss(false);

        m_debug_force_display = false;
    }
    /*
    ============================
        Privates
    ============================
    */
    //Overriden methods ---------------------------
    protected override int fetch_priority()
    {
        return ABVariables.TOAST_PRIORITY_CROSS_PROMO.Value;
    }

    protected override void on_show_tweens_finished()
    {
        base.on_show_tweens_finished();

        // Starts a full TIME_ON period only when the previous countdown has finished; otherwise it
        // continues from where it stopped.
        if (m_remaining_wait <= 0)
        {
            m_remaining_wait = ABVariables.CROSS_PROMO_TOAST_TIME_ON.Value;
        }

        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait()
    {
        // Once the countdown hits zero, records the dismissal time and an impression before
        // waiting_coroutine dismisses the toast.
        if (m_remaining_wait <= 0)
        {
            refresh_initial_toast_state();
        }

        yield break;
    }
    //Auxiliar methods ----------------------------
    private void refresh_initial_toast_state()
    {
        TimeDismissed = Main.CurrentTime;
        CrossPromo.increase_campaign_impression_count(1);
        m_remaining_wait = 0;
    }
}
