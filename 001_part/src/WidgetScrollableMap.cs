/*
 * Draws one kingdom's map page in a scrolling list. populate takes a KingdomDefinition. load
 * rebuilds the pooled decorations and the socket layout from that kingdom's MapSaveData in the
 * ScreenMap, and populate_sockets assigns the kingdom's buildings to sockets by index. Decoration
 * brightness follows whether the kingdom's house is purchased, and it is updated again from the
 * prestige, upgrade and rebuild events subscribed in Awake. Outside play mode, the kingdom comes
 * from an inspector field, and load also destroys the container's children and re-reads the
 * sockets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class WidgetScrollableMap : WidgetScrollable
{
    /// <summary>
    /// Holds the per-kingdom save data that load and editor_cache read.
    /// </summary>
    [SerializeField, HideInInspector]
    private ScreenMap m_map = null;

    [SerializeField]
    private Transform m_decoration_container = null;

    [SerializeField]
    private Transform m_kingdom_info_parent = null;

    [SerializeField]
    private Transform m_kingdom_info_anchor = null;

    /// <summary>
    /// Used only outside play mode, where no definition has been populated.
    /// </summary>
    [SerializeField]
    private KingdomType m_editor_kingdom_type = KingdomType.Invalid;

    /// <summary>
    /// Sockets in sorted child order; load and populate_sockets pair them with saved positions and
    /// buildings by index.
    /// </summary>
    [SerializeField]
    private WidgetMapSocket[] m_sockets = null;

    private KingdomDefinition m_kindom_definition = null;
    private Transform m_transform = null;

    private WidgetMapKingdomInfo m_widget_kingdom_info = null;

    /// <summary>
    /// Decorations created by load; they go back to the pool before the next load.
    /// </summary>
    private List<WorldObjectBase> m_decorations = new List<WorldObjectBase>();

    override
    public ISortable Data
    {
        get { return m_kindom_definition; }
    }

    public KingdomType KingdomType
    {
        get
        {
            if (Application.isPlaying == false)
            {
                return m_editor_kingdom_type;
            }

            return (m_kindom_definition != null) ? m_kindom_definition.KingdomType : KingdomType.Invalid;
        }
    }

    /// <summary>
    /// Raised with this map after its kingdom info is shown on selection.
    /// </summary>
    public static event Action<WidgetScrollableMap> on_kingdom_selected_event;



    /// <summary>
    /// Conditional removes calls to this method from builds without UNITY_EDITOR. The method makes
    /// sure the map has a save entry for this kingdom and re-caches the sockets.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void editor_cache()
    {
        if (this.KingdomType == KingdomType.Invalid)
        {
            return;
        }

        MapSaveData save_data = m_map.SaveData.Find(x => x.KingdomType == this.KingdomType);

        if (save_data == null)
        {
            save_data = new MapSaveData(this.KingdomType);
            m_map.SaveData.Add(save_data);
        }

        m_sockets = GameHelper.get_sorted_components_in_direct_children<WidgetMapSocket>(this, true);
    }

    [Conditional("UNITY_EDITOR")]
    public void editor_clear_decorations()
    {
        // Children are destroyed only outside play mode; in play mode only the list is cleared.
        if (Application.isPlaying == false)
        {
            GameHelper.destroy_children(m_decoration_container);
        }

        m_decorations.Clear();
    }

    public void load()
    {
        if (m_transform == null)
        {
            m_transform = transform;
        }

        for(int i = 0; i < m_decorations.Count; ++i)
        {
            if (m_decorations[i] != null)
            {
                // Earlier decorations go back to the pool before new ones are created, so repeated
                // loads do not stack them.
                m_decorations[i].return_to_pool(false);
            }
        }
        m_decorations.Clear();
        
        // Outside play mode the container is also emptied, which removes objects the list does not
        // track.
        if (Application.isPlaying == false)
        {
            GameHelper.destroy_children(m_decoration_container);
        }

        MapSaveData save_data = m_map.SaveData.Find(x => x.KingdomType == this.KingdomType);

        // With no saved data for this kingdom, the map keeps no decorations and the sockets keep
        // their current positions.
        if (save_data == null)
        {
            return;
        }

        for(int i = 0; i < save_data.Decorations.Count; ++i)
        {
            WorldObjectBase decoration = ResourceManager.create<WorldObjectBase>(save_data.Decorations[i].ResourceID, m_decoration_container);

            // Decorations whose resource cannot be created are skipped, so m_decorations can hold
            // fewer entries than the save.
            if (decoration == null)
            {
                continue;
            }
            
            decoration.gameObject.SetActive(true);
            decoration.LocalPosition = save_data.Decorations[i].LocalPosition;
            decoration.Rotation = save_data.Decorations[i].Rotation;
            decoration.Scale = save_data.Decorations[i].Scale;

            m_decorations.Add(decoration);
        }
        //Get sockets and layer up to loaded data.
        if (Application.isPlaying == false)
        {
            m_sockets = GameHelper.get_sorted_components_in_direct_children<WidgetMapSocket>(this, true);
        }

        if (m_sockets.is_null_or_empty())
        {
            return;
        }

        // Only the length of the shorter list is applied; for example, 5 saved sockets and 7 scene
        // sockets reposition the first 5. Each socket is also renamed with a two-digit index, so
        // index 3 ends in 03.
        for(int i = 0; i < save_data.Sockets.Count && i < m_sockets.Length; ++i)
        {
            MapSaveData.SocketSaveData socket_data = save_data.Sockets.value_or_default(i);
               WidgetMapSocket socket = m_sockets.value_or_default(i);

            if (socket_data == null || socket == null)
            {
                continue;
            }

            socket.name = typeof(WidgetMapSocket).ToString() + i.ToString("00");
            socket.transform.localPosition = socket_data.Position;
            socket.BuildingInfoAnchorPosition = socket_data.BuildingInfoAnchorPosition;
        }
    }

    override
    public void populate(object data)
    {
        // Repopulating with the same definition while the map is not loading only refreshes.
        // Otherwise the info widget is pooled and the whole page is rebuilt.
        if (m_kindom_definition != null && data == m_kindom_definition && ScreenMap.IsLoading == false)
        {
            refresh();
            return;
        }

        if (m_widget_kingdom_info != null)
        {
            m_widget_kingdom_info.return_to_pool();
            m_widget_kingdom_info = null;
        }
        
        m_kindom_definition = data as KingdomDefinition;

        if (m_kindom_definition == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        NGUITools.SetActive(gameObject, true);
        load();
        populate_sockets();
        // populate and refresh pass true, so brightness is applied instantly; the event listeners
        // pass false.
        set_decoration_brightness(true);
    }

    override
    public void refresh()
    {
        set_decoration_brightness(true);

        for (int i = 0; i < m_sockets.Length; ++i)
        {
            m_sockets[i].refresh();
        }
    }

    public void on_kingdom_selected()
    {
        show_kingdom_info();

        if (on_kingdom_selected_event != null)
        {
            on_kingdom_selected_event(this);
        }
    }

    public void show_kingdom_info()
    {
        // No info is shown while this kingdom is in a transition.
        if (KingdomManager.is_transition(this.KingdomType))
        {
            return;
        }

        // The info widget is created and populated once, then reused until populate pools it.
        if (m_widget_kingdom_info == null)
        {
            m_widget_kingdom_info = ResourceManager.create<WidgetMapKingdomInfo>(UIPrefabReferences.get_resource_id<WidgetMapKingdomInfo>(), m_kingdom_info_parent);

            if (m_widget_kingdom_info == null)
            {
                return;
            }

            m_widget_kingdom_info.populate(this, m_kingdom_info_anchor);
        }

        m_widget_kingdom_info.show();
    }

    public void hide_kingdom_info()
    {
        if (m_widget_kingdom_info != null)
        {
            m_widget_kingdom_info.hide();
        }
    }

    public WidgetMapSocket get_socket(BuildingBase building)
    {
        for(int i = 0; i < m_sockets.Length; ++i)
        {
            // Matches by reference and returns null when no socket holds the building.
            if(m_sockets[i].Building == building)
            {
                return m_sockets[i];
            }
        }

        return null;
    }

    public WidgetMapSocket get_milestone_socket(bool has_info_expanded, bool is_mega = false)
    {
        for (int i = 0; i < m_sockets.Length; ++i)
        {
            // Returns the first house socket, in socket order, that is ready for a milestone.
            if(m_sockets[i].Building.BuildingType == BuildingType.House &&
                m_sockets[i].is_ready_to_milestone(has_info_expanded, is_mega) == true)
            {
                return m_sockets[i];
            }
        }

        return null;
    }

    public WidgetMapSocket get_upgradable_socket(int upgrade_count)
    {
        // Walks the sockets in order. A purchased house sets the flag and is skipped, while an
        // unpurchased house found before any purchased one ends the search with null. Other
        // buildings match when their upgrade info has exactly upgrade_count and is valid; with
        // upgrade_count 10, for example, a building whose info reports Count 7 is passed over.
        bool next_socket_after_house = false;

        for (int i = 0; i < m_sockets.Length; ++i)
        {
            BuildingBase building = m_sockets[i].Building;

            if (building == null)
            {
                continue;
            }
            
            if (building.BuildingType == BuildingType.House && building.IsPurchased == true)
            {
                next_socket_after_house = true;
                continue;
            }

            if (building.BuildingType == BuildingType.House && next_socket_after_house == false)
            {
                return null;
            }

            BuildingBase.UpgradeInfo upgrade_info = building.get_upgrade_info(upgrade_count);

            if (upgrade_info != null && upgrade_info.Count == upgrade_count && upgrade_info.IsValid == true)
            {
                return m_sockets[i];
            }
        }

        return null;
    }

    public void toggle_widgets_on_sockets(bool is_visible)
    {
        for(int i = 0, length = m_sockets.Length; i < length; ++i)
        {
            m_sockets[i].toggle_widgets(is_visible);
        }
    }

    public void shrink_widgets()
    {
        for (int i = 0, length = m_sockets.Length; i < length; ++i)
        {
            m_sockets[i].shrink_widgets();
        }
    }

    private void populate_sockets()
    {
        // Socket i receives the building at index i of the kingdom's list; sockets past the end of
        // the list get value_or_default's result.
        List<BuildingBase> buildings = BuildingManager.get_buildings(m_kindom_definition.KingdomType);

        for(int i = 0; i < m_sockets.Length; ++i)
        {
            m_sockets[i].populate(buildings.value_or_default(i));
        }
    }

    private void set_decoration_brightness(bool instant)
    {
        BuildingHouse house = BuildingManager.get_house(m_kindom_definition.KingdomType);
        // A missing house counts as not purchased, so set_brightness receives false.
        bool is_house_purchased = house != null && house.IsPurchased == true;

        for (int j = 0; j < m_decorations.Count; ++j)
        {
            m_decorations[j].set_brightness(is_house_purchased, instant);
        }
    }

    private void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta)
    {
        // Only a prestige reset rebuilds the sockets and brightness; other completions are
        // ignored.
        if (is_reset == false || m_kindom_definition == null)
        {
            return;
        }

        populate_sockets();
        set_decoration_brightness(false);
    }

    private void on_building_rebuild_listener(BuildingBase building)
    {
        // Only rebuilds of a house in this map's kingdom change decoration brightness.
        if (building == null || building.BuildingType != BuildingType.House)
        {
            return;
        }

        if (m_kindom_definition == null || m_kindom_definition.KingdomType != building.KingdomType)
        {
            return;
        }

        set_decoration_brightness(false);
    }

    private void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        if (building == null || building.BuildingType != BuildingType.House)
        {
            return;
        }

        if (m_kindom_definition == null || m_kindom_definition.KingdomType != building.KingdomType)
        {
            return;
        }

        set_decoration_brightness(false);
    }

    /// <summary>
    /// Subscribes to static events in Awake; each instance stays registered until it is destroyed.
    /// </summary>
    private void Awake()
    {
        PlayerManager.on_player_prestige_complete_event += on_player_prestige_complete_listener;
        BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
        BuildingBase.on_building_rebuild_event += on_building_rebuild_listener;
    }

    /// <summary>
    /// Removes the same handlers that Awake added, so the static events stop referencing this
    /// instance once it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        PlayerManager.on_player_prestige_complete_event -= on_player_prestige_complete_listener;
        BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
        BuildingBase.on_building_rebuild_event -= on_building_rebuild_listener;
    }
}
