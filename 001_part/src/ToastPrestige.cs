/*
 * Prompts the player to prestige, opening the prestige screen on tap and labelling the toast with
 * the plural name of the active prestige currency. It needs the A/B availability flag and a
 * prestige that is not premature. A player with no Earth prestige yet does not see it until
 * TutorialPrestige00 is complete. The on-time and cooldown come from ABVariables and are measured
 * from a saved TimeDismissed.
 */
using System.Collections;
using UnityEngine;

public class ToastPrestige : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastPrestige::TimeDismissed";

    [SerializeField] private UILabel m_label;

    private double TimeDismissed {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0.0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    public override void on_click() {
        base.on_click();

        TimeDismissed = Main.CurrentTime;

        ScreenManager.show<ScreenPrestige>(UIShowSource.ToastPrestige);
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        if (!ABVariables.PRESTIGE_TOAST_AVAILABLE.Value) {
            return false;
        }

        // A player who has never prestiged on Earth must first complete TutorialPrestige00.
        if (Statistics.get_num_prestiges(LineageType.Earth) == 0 && !TutorialManager.is_complete<TutorialPrestige00>()) {
            return false;
        }

        // Hidden while is_prestige_premature, called with LineageType.Invalid and 1.0, reports the
        // prestige as premature.
        if (PlayerManager.is_prestige_premature(LineageType.Invalid, 1.0)) {
            return false;
        }

        if (m_remaining_wait > 0f) {
            return true;
        }

        return Main.CurrentTime - TimeDismissed >= ABVariables.PRESTIGE_TOAST_TIME_OFF.Value;
    }

    public override void show() {
        base.show();

        // Set again on each show, so the label follows the currently active prestige currency.
        UIHelper.set_value(m_label, StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.ActiveCurrencyPrestige]);
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        m_remaining_wait = ABVariables.PRESTIGE_TOAST_TIME_ON.Value;
        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait() {
        if (m_remaining_wait <= 0f) {
            TimeDismissed = Main.CurrentTime;
        }

        yield break;
    }
}
