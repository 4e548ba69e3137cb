/*
 * Decides when to offer a festival video toast and, on tap, opens the festival video popup with a
 * crate reward picked in advance. is_relevant runs a chain of gates and picks m_reward from the
 * first festival crate when none is held. It then applies two saved timestamps: TimeAvailable
 * blocks the toast until it is reached, and TimeDismissed starts a SECONDS_TOAST_TIME_OFF
 * cooldown. A claim of the held reward moves TimeAvailable to Main.Midnight, and both a tap and
 * the end of the 30-second on-time stamp TimeDismissed.
 */
using System.Collections;
using UnityEngine;

public class ToastFestivalVideo : ToastBase {
    private const string SAVE_KEY_TIME_AVAILABLE = "ToastFestivalVideo::TimeAvailable";
    private const string SAVE_KEY_TIME_DISMISSED = "ToastFestivalVideo::TimeDismissed";

    private const float SECONDS_TOAST_TIME_OFF = 3f * 60f;
    private const float SECONDS_TOAST_TIME_ON = 30f;

    private RewardBase m_reward;

    /// <summary>
    /// Stored through SaveSystem so it persists, with 0.0 when never set, so the TimeAvailable
    /// check in is_relevant passes until a claim stores Main.Midnight.
    /// </summary>
    private double TimeAvailable {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_AVAILABLE, 0.0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_AVAILABLE, value); }
    }

    private double TimeDismissed {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0.0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    public override void on_click() {
        base.on_click();

        // Stamping before the popup opens means the toast stays away for at least 180 seconds,
        // whether or not the reward is then claimed.
        TimeDismissed = Main.CurrentTime;

        PopupManager.show<PopupFestivalVideo>(m_reward, UIShowSource.ToastFestivalVideo);
    }

    public override void add_listeners() {
        base.add_listeners();

        RewardBase.on_reward_claim_event += on_reward_claim_listener;
    }

    /// <summary>
    /// Claims of other rewards are ignored; only the reward this toast picked resets its state.
    /// </summary>
    private void on_reward_claim_listener(RewardBase reward) {
        if (reward != m_reward) {
            return;
        }

        // Holds the toast back until Main.Midnight and clears m_reward, so the next relevance
        // check picks a fresh reward.
        TimeAvailable = Main.Midnight;
        m_reward = null;
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        if (FestivalManager.FeatureState != FeatureState.Active) {
            return false;
        }

        // A toast already on screen stays relevant for its on-time and skips the purchase, video,
        // age and cooldown checks below.
        if (m_remaining_wait > 0f) {
            return true;
        }

        if (ProductManager.HasPurchasedProductIAP) {
            return false;
        }

        if (!IncentivizeManager.IsVideoAvailable) {
            return false;
        }

        if (Main.SecondsSinceInstall < 48.0 * 60.0 * 60.0) {
            return false;
        }

        // Hidden for 604800 seconds after IncentivizeManager.TimeOfferWall.
        if (Main.CurrentTime - IncentivizeManager.TimeOfferWall < 604800.0) {
            return false;
        }

        // Any festival crate bought since the festival became active hides the toast.
        for (int i = 0; i < ProductManager.ProductsFestivalCrate.Length; i++) {
            ProductFestivalCrate product = ProductManager.ProductsFestivalCrate[i];
            if (product.LastPurchaseDate >= FestivalManager.DateActive) {
                return false;
            }
        }

        if (m_reward == null) {
            // value_or_default(0) yields no crate for an empty list, which leaves m_reward null
            // and the toast hidden.
            ProductFestivalCrate crate = ProductManager.ProductsFestivalCrate.value_or_default(0);
            if (crate != null) {
                m_reward = crate.get_random_reward();
            }
        }

        if (m_reward == null) {
            return false;
        }

        if (TimeAvailable > Main.CurrentTime) {
            return false;
        }

        // Example: dismissed at 1000 with CurrentTime 1150 gives 150, under 180, so the toast is
        // hidden; from 1180 it may show.
        return Main.CurrentTime - TimeDismissed >= SECONDS_TOAST_TIME_OFF;
    }

    protected override int fetch_priority() {
        return ABVariables.TOAST_PRIORITY_OFFER_WALL.Value;
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        m_remaining_wait = SECONDS_TOAST_TIME_ON;
        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait() {
        if (m_remaining_wait <= 0f) {
            TimeDismissed = Main.CurrentTime;
        }

        yield break;
    }
}
