/*
 * Displays a pooled 3D model of one building under an anchor, on the anchor's layer. populate
 * restores the previous model's own layer, returns it to the pool, then creates a model for the
 * new building and applies its visual tier, palette and purchase state. set_palette reapplies the
 * current building's visuals with another palette.
 */
using UnityEngine;

public class WidgetWorldObjectBuilding : MonoBehaviour
{
	[SerializeField] Transform m_world_object_anchor;

	WorldObjectBuilding m_world_object_building;
	int m_layer_default;
	BuildingBase m_building;

	public void populate(BuildingBase building)
	{
		m_building = building;

		// Every call releases the previous building first; a null building creates none.
		if (m_world_object_building != null)
		{
			NGUITools.SetLayer(m_world_object_building.gameObject, m_layer_default);
			m_world_object_building.return_to_pool();
			m_world_object_building = null;
		}

		if (building == null)
		{
			return;
		}

		m_world_object_building = ResourceManager.create<WorldObjectBuilding>(building.WorldObjectID, m_world_object_anchor);
		// The model's own layer is stored so it can be restored before the model goes back to the
		// pool.
		m_layer_default = m_world_object_building.gameObject.layer;

		m_world_object_building.gameObject.SetActive(true);
		NGUITools.SetLayer(m_world_object_building.gameObject, m_world_object_anchor.gameObject.layer);

		// Only franchise buildings carry a palette; every other building type uses Default.
		PaletteType palette = building.BuildingType == BuildingType.Franchise ? (building as BuildingFranchise).ActivePalette : PaletteType.Default;
		m_world_object_building.set_visual(building.VisualTier, palette, building.IsPurchased, true);
	}

	public void set_palette(PaletteType palette_type)
	{
		if (m_building != null && m_world_object_building != null)
			m_world_object_building.set_visual(m_building.VisualTier, palette_type, m_building.IsPurchased, true);
	}
}
