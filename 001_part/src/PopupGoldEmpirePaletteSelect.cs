/*
 * Lets the player pick which color palette a franchise building shows, with palettes above the
 * franchise's gilded tier locked. show takes the BuildingFranchise from its arguments and opens
 * only when one is found. on_show_start fills the building preview, icon and name and marks which
 * palette buttons are available. refresh then matches the preview palette, selection markers, lock
 * overlays and equipped-palette label to the franchise's ActivePalette. Palette clicks write
 * straight to the franchise and refresh again, and dismissing clears the franchise so refresh does
 * nothing until the next show.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PopupGoldEmpirePaletteSelect : PopupBase {
    #region Private
    private readonly Dictionary<PaletteType, int> PALETTE_INDEX = new Dictionary<PaletteType, int>() { { PaletteType.Default, 0 }, { PaletteType.Gold, 1 }, { PaletteType.Platinum, 2 } };
    /// <summary>
    /// Maps a gilded tier to the highest palette slot it unlocks: None unlocks slot 0 only, Gold
    /// slots 0 and 1, Platinum all three, and Invalid none. A tier missing from the map makes the
    /// indexer throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<TierType, int> TIER_TYPE_INDEX = new Dictionary<TierType, int>() { { TierType.Invalid, -1 }, { TierType.None, 0 }, { TierType.Gold, 1 }, { TierType.Platinum, 2 } };
    #endregion

    #region Adders
    #endregion

    #region Editor Friend
    #endregion

    #region Unity
    [SerializeField] WidgetWorldObjectBuilding m_widget_building;
    [SerializeField] UILabel m_label_franchise_name;
    [SerializeField] UILabel m_label_palette;
    [SerializeField] WidgetIcon2D m_icon_franchise;
    [SerializeField] UIButton[] m_buttons_palette;
    [SerializeField] GameObject[] m_displays_lock;
    [SerializeField] GameObject[] m_displays_selected;
    #endregion

    #region Variables
    BuildingFranchise m_franchise;
    #endregion

    #region Costs and Components
    #endregion

    #region Simulation
    public override void show(params object[] args) {
        if (args.Length > 0) {
            invoke_show(GameHelperTycoon.get<BuildingFranchise>(args), args);
        } else {
        }
    }
    #endregion

    #region Network
    #endregion

    #region Generation
    #endregion

    #region Talent
    #endregion

    #region Quest
    #endregion

    #region GUI
    public void on_gold_empire_click() {
        dismiss();
        ScreenManager.show<ScreenGoldEmpire>(UIShowSource.PopupCurrencyGoldEmpirePaletteSelectButtonGoldEmpire);
    }

    public void on_palette_click() {
        // The button's position in m_buttons_palette is cast directly to PaletteType, so the
        // buttons must be ordered to match the enum's values.
        PaletteType type = (PaletteType)Array.IndexOf(m_buttons_palette, UIButton.current);
        if (type == PaletteType.Invalid) {
            return;
        }
        m_franchise.ActivePalette = type;
        refresh();
    }

    public void on_palette_unavailable_click() {
        int index = Array.IndexOf(m_buttons_palette, UIButton.current);
        if (index < 0) {
            return;
        }
        show_widget_unavailable_info(UIButton.current.transform, Localization.Get("DESCRIPTION_LOCKED_GOLD_EMPIRE"));
    }
    #endregion

    #region Storage
    #endregion

    #region Animation
    protected override void on_show_start() {
        base.on_show_start();
        m_widget_building.populate(m_franchise);
        m_icon_franchise.change_sprite(m_franchise.Definition.SpriteName);
        UIHelper.set_value(m_label_franchise_name, m_franchise.DisplayName);
        TierType tier = m_franchise.Definition.get_gilded_tier(m_franchise.GildedLevel);
        for (int i = 0; i < m_buttons_palette.Length; i++) {
            // For example, a Gold franchise gives index 1, so buttons 0 and 1 are available and
            // button 2 is not.
            m_buttons_palette[i].IsAvailable = TIER_TYPE_INDEX[tier] >= i;
        }
        refresh();
    }

    protected override void on_dismiss_start() {
        base.on_dismiss_start();
        m_franchise = null;
        m_widget_building.populate(null);
    }
    #endregion

    #region Private
    void invoke_show(BuildingFranchise franchise, params object[] args) {
        m_franchise = franchise;
        // m_franchise is assigned before base.show because on_show_start reads it; a null
        // franchise keeps the popup from opening at all.
        if (m_franchise == null) {
            return;
        }
        base.show(args);
    }

    void refresh() {
        if (m_franchise == null) {
            return;
        }
        m_widget_building.set_palette(m_franchise.ActivePalette);
        for (int i = 0; i < m_displays_selected.Length; i++) {
            NGUITools.SetActive(m_displays_selected[i], PALETTE_INDEX[m_franchise.ActivePalette] == i);
        }
        TierType tier = m_franchise.Definition.get_gilded_tier(m_franchise.GildedLevel);
        for (int i = 0; i < m_displays_lock.Length; i++) {
            // Lock overlays are the complement of button availability: with tier index 1, only the
            // overlay at slot 2 shows.
            NGUITools.SetActive(m_displays_lock[i], TIER_TYPE_INDEX[tier] < i);
        }
        string key = string.Empty;
        switch (m_franchise.ActivePalette) {
            case PaletteType.Default:
                key = "PHRASE_PALETTE_EQUIPPED_00";
                break;
            case PaletteType.Gold:
                key = "PHRASE_PALETTE_EQUIPPED_01";
                break;
            case PaletteType.Platinum:
                key = "PHRASE_PALETTE_EQUIPPED_02";
                break;
        }
        UIHelper.set_value(m_label_palette, string.IsNullOrEmpty(key) ? string.Empty : Localization.Get(key));
    }

    #endregion

    #region Properties
    #endregion
}
