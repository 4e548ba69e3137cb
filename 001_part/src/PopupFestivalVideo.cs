/*
 * Offers a festival crate reward for watching a video. show stores a RewardBase argument when one
 * is given. On show, a missing reward dismisses the popup. Otherwise, a crate widget for the
 * reward's tier is created from festival resources under the anchor and returned to the pool on
 * dismissal. A completed video with positive points passes the stored reward to the popup manager.
 */
using UnityEngine;

public class PopupFestivalVideo : PopupBase
{
    [SerializeField] Transform m_anchor_festival_crate;

    WidgetRewardCrate m_widget_festival_crate;
    RewardBase m_reward;

    public override void show(params object[] args)
    {
        var reward = args.get<RewardBase>();
        if (reward != null)
        {
            invoke_show(reward, args);
        }
        else
        {
            base.show(args);
        }
    }

    public override bool on_incent_complete(int points = 0)
    {
        if ((points <= 0) || (m_reward == null))
        {
            return false;
        }

        PopupManager.handle_reward(m_reward, true, UIShowSource.PopupFestivalVideoButtonWatch);

        return true;
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        if (m_reward == null)
        {
            dismiss();
            return;
        }

        var festival_decoration = DecorationType.Invalid;

        // Bronze, silver and gold map to festival crate decorations, while other tiers keep
        // Invalid.
        switch (m_reward.TierType)
        {
        case TierType.Bronze: festival_decoration = DecorationType.CrateBronze; break;
        case TierType.Silver: festival_decoration = DecorationType.CrateSilver; break;
        case TierType.Gold:   festival_decoration = DecorationType.CrateGold;   break;
        }

        var festival_crate_id = FestivalManager.get_resource_id(festival_decoration);
        m_widget_festival_crate = ResourceManager.create<WidgetRewardCrate>(festival_crate_id, m_anchor_festival_crate);

        // If creation fails, the popup stays open without a crate widget.
        if (m_widget_festival_crate == null)
        {
            return;
        }

        m_widget_festival_crate.populate(m_reward.TierType);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        if (m_widget_festival_crate != null)
        {
            m_widget_festival_crate.return_to_pool(false);
        }

        m_widget_festival_crate = null;
    }

    void invoke_show(RewardBase reward, params object[] args)
    {
        m_reward = reward;
        base.show(args);
    }
}
