/*
 * Premium currency rewards popup, shown through a static Pending flag. It offers either a support
 * link or the reward vault, and ignores input briefly after appearing.
 */
using UnityEngine;

using LitJson;

public class PopupCurrencyPremiumRewards : PopupBase
{
    public static bool Pending { get; set; }

    [SerializeField]
    private GameObject m_display_default;

    [SerializeField]
    private GameObject m_display_support;

    public static bool show_if_pending()
    {
        // Pending stays set while a tutorial or another popup is active, so a later call can still
        // show the popup.
        if (!Pending || TutorialManager.is_any_active() || PopupManager.is_any_active(false))
            return false;

        PopupManager.get<PopupCurrencyPremiumRewards>().show(UIShowSource.Untracked);
        Pending = false;
        return true;
    }

    public void on_offer_wall_support_click()
    {
        dismiss();
        UIManager.open_url(ABVariables.OFFER_WALL_SUPPORT_URL.Value);
    }

    public void on_reward_vault_click()
    {
        dismiss();
        PopupManager.get<PopupRewardVault>().show(UIShowSource.Untracked);
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        NGUITools.SetActive(m_display_default, string.IsNullOrEmpty(ABVariables.OFFER_WALL_SUPPORT_URL.Value));
        // Reads the state set just above, so exactly one of the two displays ends up active. Input
        // comes back 2 seconds after the popup starts showing.
        NGUITools.SetActive(m_display_support, !m_display_default.gameObject.activeSelf);

        this.disable_input(this);
        GameHelper.wait_to_call(this, delegate
        {
            this.enable_input(this);
        }, 2f);
    }
}
