/*
 * Celebrates a franchise palette unlock. The first show argument must be a BuildingFranchise,
 * which the popup stores, renders in a building widget and names by its active palette, while
 * playing a reveal sound. Dismissal clears the franchise and empties the widget.
 */
using UnityEngine;

public class PopupGoldEmpirePaletteReveal : PopupBase
{
    [SerializeField] UILabel m_label_palette;
    [SerializeField] WidgetWorldObjectBuilding m_widget_building;

    BuildingFranchise m_franchise;

    public override void show(params object[] args)
    {
        if (args.Length > 0)
        {
            invoke_show(args.get<BuildingFranchise>(), args);
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        SoundManager.play_sound(SoundType.UIGildedPaletteReveal);

        // widgets
        m_widget_building.populate(m_franchise);

        // labels
        UIHelper.set_loc(m_label_palette, "PHRASE_PALETTE_UNLOCKED", StringDefinitions.DISPLAY_NAMES_PALETTE[m_franchise.ActivePalette]);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // widgets
        m_franchise = null;
        m_widget_building.populate(null);
    }

    void invoke_show(BuildingFranchise franchise, params object[] args)
    {
        // assign franchise
        m_franchise = franchise;

        // validate franchise
        if (m_franchise == null)
        {
            // A null franchise leaves the popup unshown, so base.show is only reached with a
            // franchise set.
            return;
        }

        // show base
        base.show(args);
    }
}
