/// <summary>
/// First step of the fast-travel chain. register subscribes to building purchases and the tutorial
/// heartbeat unless is_complete for TutorialFastTravel00 and TutorialFastTravel02 returns true.
/// Both triggers call unsubscribe_and_show, which shows the tutorial only when every gate passes;
/// TutorialFastTravel01 then follows when this tutorial is dismissed.
/// </summary>
public class	TutorialFastTravel00 : TutorialBase
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFastTravel00, TutorialFastTravel02>())
		{
			return;
		}

		BuildingBase.on_building_purchase_event += on_building_purchase_listener;
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	private static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
	{
		// Only a franchise purchase at MuseumOfRiches or later prompts a check. The heartbeat keeps
		// retrying otherwise.
		if (building.BuildingType != BuildingType.Franchise || (building as BuildingFranchise).FranchiseType < FranchiseType.MuseumOfRiches)
		{
			return;
		}

		TutorialFastTravel00.unsubscribe_and_show();
	}

	private static void on_tutorial_heartbeat_listener()
	{
		TutorialFastTravel00.unsubscribe_and_show();
	}

	/// <summary>
	/// A failed gate returns with both listeners still attached, so the next heartbeat or
	/// qualifying purchase tries again. For example, on the CapitalistHill map with 2 Earth houses
	/// bought it keeps waiting until a third house is bought. Unsubscribing only after every gate
	/// passes means show is called once.
	/// </summary>
	private static void	unsubscribe_and_show()
	{
		if (TutorialManager.is_ui_busy())
		{
			return;
		}

		if (!PopupFastTravel.IsAvailable)
		{
			return;
		}

		ScreenMap	screen_map = ScreenManager.get<ScreenMap>();

		if (screen_map == null)
		{
			return;
		}

		if (screen_map.VisibleKingdomType != KingdomType.CapitalistHill)
		{
			return;
		}

		if (BuildingManager.get_purchased_count(LineageType.Earth, BuildingType.House) < 3)
		{
			return;
		}

		BuildingBase.on_building_purchase_event -= on_building_purchase_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		TutorialManager.show<TutorialFastTravel00>();
	}
}
