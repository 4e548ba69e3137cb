/*
 * Builds dictionary reports of the UI that automation tooling reads: popups, screens, toasts and
 * the HUD, each with its buttons and their device screen positions. Show and dismiss events from
 * PopupBase, ToastBase and ScreenBase each produce one record through Automation.log, and shown
 * objects are also kept in static lists. The public poll_* methods walk those lists on demand and
 * report the entries that are still active in the hierarchy. Every record passes through a
 * get_*_data method, which picks a type-specific add_* helper; these fill in buttons and product
 * or perk details only for Poll and Show events.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class AutomationDumpManager
	: MonoBehaviour
{
	/// <summary>
	/// Tags each record's "Event" field. Poll and Show mean the object is on screen, so those
	/// records get buttons and details; Dismiss records keep only their identifier and event (and,
	/// for toasts, their fixed fields).
	/// </summary>
	private enum DumpEventType
	{
		Poll,
		Show,
		Dismiss
	}

	/// <summary>
	/// Gives the text written under "Event". Each of the three enum members has an entry, so the
	/// indexer in the get_*_data methods cannot miss.
	/// </summary>
	private static readonly Dictionary<DumpEventType, string> DUMP_EVENT_TYPE = new Dictionary<DumpEventType, string>()
	{
		{ DumpEventType.Poll, "Poll" },
		{ DumpEventType.Show, "Show" },
		{ DumpEventType.Dismiss, "Dismiss" }
	};

	/// <summary>
	/// Static, so every instance shares these lists and their contents outlive any one component.
	/// Entries are added on show and are only pruned of destroyed objects when polled.
	/// </summary>
	private static List<PopupBase> s_popups = new List<PopupBase>();
	private static List<ScreenBase> s_screens = new List<ScreenBase>();
	private static List<ToastBase> s_toasts = new List<ToastBase>();

	/// <summary>
	/// For example, Poll and Show return true and Dismiss returns false, so a dismissed screen's
	/// record has no "Buttons" key.
	/// </summary>
	private static bool is_visible(DumpEventType dump_event_type)
	{
		return dump_event_type == DumpEventType.Poll || DumpEventType.Show == dump_event_type;
	}
	private void Awake()
	{
		// When automation is disabled the component removes itself, so this manager does nothing
		// in normal play.
		if (!Singleton<Automation>.Instance.IsEnabled)
		{
			Destroy(this);
		}
	}
	private void Start()
	{
		// The handlers are static and are added to events on the base classes, so one subscription
		// covers every popup, toast and screen subclass.
		PopupBase.on_popup_show_event += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		ToastBase.on_show_tweens_finished_event += on_toast_show_listener;
		ToastBase.on_dismiss_tweens_finished_event += on_toast_dismiss_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
	}

	private static void on_popup_show_listener(PopupBase popup)
	{
		// Dismiss does not remove entries. Polls skip entries that are
		// not active in the hierarchy, which is what keeps closed popups out of the report.
		s_popups.add_unique(popup);
		log_popup_data(popup, DumpEventType.Show);
	}

	private static void on_popup_dismiss_listener(PopupBase popup)
	{
		log_popup_data(popup, DumpEventType.Dismiss);
	}

	/// <summary>
	/// Toasts are registered and logged only once their show tweens have finished, not when showing
	/// starts.
	/// </summary>
	private static void on_toast_show_listener(ToastBase toast)
	{
		s_toasts.add_unique(toast);
		log_toast_data(toast, DumpEventType.Show);
	}

	private static void on_toast_dismiss_listener(ToastBase toast)
	{
		// The dismiss record is sent when the dismiss tweens finish. The toast stays in s_toasts
		// and is left out of polls once it is inactive.
		log_toast_data(toast, DumpEventType.Dismiss);
	}

	private static void on_screen_show_listener(ScreenBase screen)
	{
		s_screens.add_unique(screen);
		log_screen_data(screen, DumpEventType.Show);
	}

	private static void on_screen_dismiss_listener(ScreenBase screen)
	{
		log_screen_data(screen, DumpEventType.Dismiss);
	}

	/// <summary>
	/// Reports every registered popup whose GameObject is active in the hierarchy, under the key
	/// "Popups". An empty registry gives an empty list, not a missing key.
	/// </summary>
	public static Dictionary<string, object> poll_popups()
	{
		List<Dictionary<string, object>> popups = new List<Dictionary<string, object>>();
		// Unity's overloaded == makes destroyed objects compare equal to null, so this also drops
		// popups whose GameObject has been destroyed.
		s_popups.RemoveAll(p => p == null);
		for (int i = 0; i < s_popups.Count; ++i)
		{
			PopupBase popup = s_popups[i];
			// Reading gameObject on an entry whose object has been destroyed raises Unity's
			// missing-reference error, so such entries are removed before the loop.
			if (popup.gameObject.activeInHierarchy)
			{
				popups.Add(get_popup_data(popup, DumpEventType.Poll));
			}
		}
		return new Dictionary<string, object>()
		{
			{ "Popups", popups }
		};
	}
	public static Dictionary<string, object> poll_toasts()
	{
		List<Dictionary<string, object>> toasts = new List<Dictionary<string, object>>();
		// Pruned like the popup list, so that gameObject below is only read on live toasts.
		s_toasts.RemoveAll(t => t == null);
		for (int i = 0; i < s_toasts.Count; ++i)
		{
			ToastBase toast = s_toasts[i];
			if (toast.gameObject.activeInHierarchy)
			{
				toasts.Add(get_toast_data(toast, DumpEventType.Poll));
			}
		}
		return new Dictionary<string, object>()
		{
			{ "Toasts", toasts }
		};
	}
	public static Dictionary<string, object> poll_screens()
	{
		List<Dictionary<string, object>> screens = new List<Dictionary<string, object>>();
		// Pruned like the popup list, so that gameObject below is only read on live screens.
		s_screens.RemoveAll(s => s == null);
		for (int i = 0; i < s_screens.Count; ++i)
		{
			ScreenBase screen = s_screens[i];
			if (screen.gameObject.activeInHierarchy)
			{
				screens.Add(get_screen_data(screen, DumpEventType.Poll));
			}
		}
		return new Dictionary<string, object>()
		{
			{ "Screens", screens }
		};
	}
	/// <summary>
	/// Reads the HUD roots from UIManager directly and does not use the registries, so it works
	/// even when no screen has been shown.
	/// </summary>
	public static Dictionary<string, object> poll_hud()
	{
		return new Dictionary<string, object>()
		{
			{ "Buttons", get_hud_buttons() }
		};
	}

	private static void log_popup_data(PopupBase popup, DumpEventType dump_event_type)
	{
		// The same dictionary the poll methods return is logged here under the category "Popup",
		// so logged and polled records have the same shape.
		Automation.log("Popup", get_popup_data(popup, dump_event_type));
	}
	private static Dictionary<string, object> get_popup_data(PopupBase popup, DumpEventType dump_event_type)
	{
		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{ "Identifier", popup.ClassName },
			{ "Event", DUMP_EVENT_TYPE[dump_event_type] }
		};

		// The is checks run in order and the first match wins. Each branch writes buttons in its
		// own way, and only the lucky event helper also adds the generic popup buttons.
		if (popup is PopupFastTravel)
		{
			add_popup_fast_travel_data(data, popup as PopupFastTravel, dump_event_type);
		}
		else if (popup is PopupLuckyEvent)
		{
			add_popup_lucky_event_data(data, popup as PopupLuckyEvent, dump_event_type);
		}
		else if (popup is PopupCurrencyGoldEmpireOffer)
		{
			add_popup_currency_gold_empire_offer(data, popup as PopupCurrencyGoldEmpireOffer, dump_event_type);
		}
		else
		{
			add_popup_base_data(data, popup, dump_event_type);
		}

		return data;
	}

	private static void log_toast_data(ToastBase toast, DumpEventType dump_event_type)
	{
		Automation.log("Toast", get_toast_data(toast, dump_event_type));
	}
	private static Dictionary<string, object> get_toast_data(ToastBase toast, DumpEventType dump_event_type)
	{
		// Identifier and Event are present for every event type. The helpers below add keys only
		// for visible events.
		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{ "Identifier", toast.ClassName },
			{ "Event", DUMP_EVENT_TYPE[dump_event_type] }
		};

		// These four fields are written for Dismiss events too. Only the buttons depend on
		// is_visible.
		data["DismissByPopup"] = toast.DismissByPopup;
		data["IgnoreCooldown"] = toast.IgnoreCooldown;
		data["RemainingWait"] = toast.RemainingWait;
		data["Side"] = EnumCache.TOAST_SIDE[toast.Side];

		if (is_visible(dump_event_type))
		{
			data["Buttons"] = get_buttons_data(toast);
		}

		return data;
	}

	private static void log_screen_data(ScreenBase screen, DumpEventType dump_event_type)
	{
		Automation.log("Screen", get_screen_data(screen, dump_event_type));
	}
	private static Dictionary<string, object> get_screen_data(ScreenBase screen, DumpEventType dump_event_type)
	{
		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{ "Identifier", screen.ClassName },
			{ "Event", DUMP_EVENT_TYPE[dump_event_type] }
		};

		// Shop and map screens get only their own helper: the shop writes its own "Buttons" and
		// the map writes "HUD" but no "Buttons". Prestige screens get both the perks and the
		// generic buttons.
		if (screen is ScreenShop)
		{
			add_screen_shop_data(data, screen as ScreenShop, dump_event_type);
		}
		else if (screen is ScreenMap)
		{
			add_screen_map_data(data, screen as ScreenMap, dump_event_type);
		}
		else if (screen is ScreenPrestige)
		{
			add_screen_prestige_data(data, screen as ScreenPrestige, dump_event_type);
			add_screen_base_data(data, screen, dump_event_type);
		}
		else
		{
			add_screen_base_data(data, screen, dump_event_type);
		}

		return data;
	}

	private static void add_screen_shop_data(Dictionary<string, object> data, ScreenShop screen_shop, DumpEventType dump_event_type)
	{
		if (!is_visible(dump_event_type))
		{
			return;
		}

		UIScrollableBase scrollable_base;
		// The return value is ignored, so a failed read leaves scrollable_base as its default.
		// Every helper below returns an empty list when it is null.
		AutomationHelper.try_get_non_public_field(typeof(ScreenScrollable), screen_shop, "m_scrollable_base", out scrollable_base);

		data["AvailableProducts"] = get_available_shop_products(scrollable_base);
		data["VisibleProductsPack"] = get_visible_shop_products_pack(scrollable_base);
		data["VisibleProductsAdvisor"] = get_visible_shop_products_advisor(scrollable_base);
		data["VisibleProductsMultiplier"] = get_visible_shop_products_multiplier(scrollable_base);
		data["VisibleProductsCurrencyPremium"] = get_visible_shop_products_currency_premium(scrollable_base);
		data["Buttons"] = get_screen_shop_buttons_data(screen_shop, scrollable_base);
	}
	private static List<Dictionary<string, object>> get_screen_shop_buttons_data(ScreenShop screen_shop, UIScrollableBase scrollable_base)
	{
		if (scrollable_base == null)
		{
			return new List<Dictionary<string, object>>();
		}

		Transform scroll_view = scrollable_base.ScrollViewTransform;

		// All buttons under the screen are collected, and the scroll view's buttons are passed to
		// remove, so the scrolling product rows stay out of this list.
		UIButton[] all_buttons = GameHelper.get_sorted_component_list<UIButton>(screen_shop.gameObject);
		UIButton[] scroll_view_buttons = scroll_view.GetComponentsInChildren<UIButton>();

		List<Dictionary<string, object>> buttons_data = get_buttons_data(all_buttons.remove(scroll_view_buttons));

		return buttons_data;
	}

	private static void add_screen_map_data(Dictionary<string, object> data, ScreenMap screen_map, DumpEventType dump_event_type)
	{
		if (!is_visible(dump_event_type))
		{
			return;
		}

		// A map record also carries the HUD buttons under "HUD", the same list poll_hud returns,
		// but it has no "Buttons" key of its own.
		data["VisibleKingdomType"] = EnumCache.KINGDOM_TYPE[screen_map.VisibleKingdomType];
		data["HUD"] = get_hud_buttons();
	}

	private static void add_screen_prestige_data(Dictionary<string, object> data, ScreenPrestige screen_prestige, DumpEventType dump_event_type)
	{
		if (!is_visible(dump_event_type))
		{
			return;
		}

		Dictionary<string, object> perks = new Dictionary<string, object>();

		// Lists the perks of the active lineage only, though each perk's IsAvailable flag is
		// checked against that perk's own LineageType.
		List<PerkPrestige> all_perks = PerkManager.get_perks(KingdomManager.ActiveLineage);
		foreach (PerkPrestige perk in all_perks)
		{
			Dictionary<string, object> accessibility_data = new Dictionary<string, object>()
			{
				{ "IsAvailable", KingdomManager.is_lineage_available(perk.LineageType) }
			};

			PlayerResourceDelta requirement = perk.get_requirement(true);
			// IsUnlocked is true when the player's resources cover the requirement, and
			// RequiredCurrency is that requirement's Amount. IsPurchased and CostAmount are
			// separate from these.
			accessibility_data["IsUnlocked"] = PlayerResourceManager.has_amount(requirement);
			accessibility_data["RequiredCurrency"] = requirement.Amount;

			accessibility_data["IsPurchased"] = perk.IsActive;
			accessibility_data["CostAmount"] = perk.get_cost(true).Amount;

			Dictionary<string, object> perk_info_data = new Dictionary<string, object>()
			{
				{ "PerkType", EnumCache.PERK_TYPE[perk.PerkType] },
				{ "TargetOfPerk", new Dictionary<string, object>()
					{
						{ "KingdomType", EnumCache.KINGDOM_TYPE[perk.KingdomType] },
						{ "FranchiseCategory", EnumCache.FRANCHISE_CATEGORY[perk.FranchiseCategory] },
						{ "FranchiseType", EnumCache.FRANCHISE_TYPE[perk.FranchiseType] }
					}
				},
				{ "Value", perk.Value }
			};

			Dictionary<string, object> component = new Dictionary<string, object>()
			{
				{ "Accessibility", accessibility_data },
				{ "PerkInformation", perk_info_data }
			};

			// Perks are keyed by display name, so if two perks share a name the later one
			// overwrites the earlier.
			perks[perk.DisplayName] = component;
		}

		data["PrestigePerks"] = perks;
	}

	private static void add_screen_base_data(Dictionary<string, object> data, ScreenBase screen_base, DumpEventType dump_event_type)
	{
		if (!is_visible(dump_event_type))
		{
			return;
		}

		data["Buttons"] = get_buttons_data(screen_base);
	}

	private static void add_popup_fast_travel_data(Dictionary<string, object> data, PopupFastTravel popup, DumpEventType dump_event_type)
	{
		if (!is_visible(dump_event_type))
		{
			return;
		}

		List<Dictionary<string, object>> buttons_data = new List<Dictionary<string, object>>();

		UIButton[] kingdom_buttons;
		// The order in buttons_data is kingdom buttons, then lineage buttons, then the popup's
		// remaining buttons. The out arrays let the last step leave out the buttons already
		// reported.
		add_widget_fast_travel_kingdom_buttons(buttons_data, popup, out kingdom_buttons);

		UIButton[] lineage_buttons;
		add_widget_fast_travel_lineage_buttons(buttons_data, popup, out lineage_buttons);

		// button_diff collects the popup's buttons and passes the kingdom and lineage arrays to
		// remove, so those buttons are reported only once, under their kingdom or lineage name.
		buttons_data.AddRange(get_buttons_data(button_diff(popup, kingdom_buttons, lineage_buttons)));

		data["Buttons"] = buttons_data;
	}

	private static void add_popup_lucky_event_data(Dictionary<string, object> data, PopupLuckyEvent popup, DumpEventType dump_event_type)
	{
		if (!is_visible(dump_event_type))
		{
			return;
		}

		// Unlike the fast travel and gold offer popups, this popup keeps the generic button list
		// and adds label text on top of it.
		add_popup_base_data(data, popup, dump_event_type);

		UILabel[] all_labels = popup.transform.GetComponentsInChildren<UILabel>();
		for (int i = 0; i < all_labels.Length; ++i)
		{
			UILabel label = all_labels[i];
			// Only labels with these three object names are copied, keyed by that name. If several
			// labels share a name, the last one found wins.
			switch (label.name)
			{
				case "LabelFlavor":
				case "LabelEventValue":
				case "LabelDuration":
					data[label.name] = label.text;
				break;

				default:
				break;
			}
		}
	}

	private static void add_popup_currency_gold_empire_offer(Dictionary<string, object> data, PopupCurrencyGoldEmpireOffer popup, DumpEventType dump_event_type)
	{
		if (!is_visible(dump_event_type))
		{
			return;
		}

		WidgetProductBase[] widgets_product;
		// Read as the PopupProducts field. If the field is missing or null, the method returns
		// before any key is added.
		AutomationHelper.try_get_non_public_field(typeof(PopupProducts), popup, "m_widgets_product", out widgets_product);

		if (widgets_product == null)
		{
			return;
		}

		List<UIButton> all_buttons = new List<UIButton>();

		List<Dictionary<string, object>> products = new List<Dictionary<string, object>>();
		for (int i = 0; i < widgets_product.Length; ++i)
		{
			// Each product widget is cast to WidgetProductPlayerResource to reach its Product,
			// with its price and its resource delta.
			WidgetProductPlayerResource widget_product_player_resource = (WidgetProductPlayerResource)widgets_product[i];
			ProductStandardPlayerResource product_standard_player_resource = widget_product_player_resource.Product;

			PlayerResourceDelta price = product_standard_player_resource.Price;
			string price_resource = EnumCache.PLAYER_RESOURCE_TYPE[price.PlayerResourceType];
			int price_amount = (int)price.Amount;

			PlayerResourceDelta delta = product_standard_player_resource.Delta;
			string amount_resource = EnumCache.PLAYER_RESOURCE_TYPE[delta.PlayerResourceType];
			int amount_amount = (int)delta.Amount;

			UIButton[] buttons = widget_product_player_resource.GetComponentsInChildren<UIButton>();
			// Buttons of every product widget are collected here so the popup-level "Buttons" list
			// can leave them out.
			all_buttons.AddRange(buttons);

			products.Add(new Dictionary<string, object>()
			{
				{ "UniqueID", product_standard_player_resource.UniqueID },
				{ "DisplayName", product_standard_player_resource.DisplayName },
				{ "AmountResource", amount_resource },
				{ "Amount", amount_amount },
				{ "PriceResource", price_resource },
				{ "Price", price_amount },
				{ "Buttons", get_buttons_data(buttons) }
			});
		}

		WidgetProductPack widget_product_pack;
		AutomationHelper.try_get_non_public_field(typeof(PopupCurrencyGoldEmpireOffer), popup, "m_widget_product_pack", out widget_product_pack);
		
		// This return happens after the products list has been built, so with no pack widget none
		// of Products, Pack or Buttons is written.
		if (widget_product_pack == null)
		{
			return;
		}

		UIButton[] pack_buttons;
		Dictionary<string, object> pack_data = get_widget_product_pack_data(widget_product_pack, out pack_buttons);
		// The popup-level buttons are those left after removing both the product widget buttons
		// and the pack buttons. Each of those is reported inside its own product or pack entry.
		List<Dictionary<string, object>> pack_buttons_data = get_buttons_data(button_diff(popup, all_buttons, pack_buttons));

		data["Products"] = products;
		data["Pack"] = pack_data;
		data["Buttons"] = pack_buttons_data;
	}

	/// <summary>
	/// Takes any number of lists or arrays of buttons. GetComponentsInChildren without
	/// includeInactive skips buttons on inactive objects, and remove is then given all the lists in
	/// buttons_to_remove.
	/// </summary>
	private static UIButton[] button_diff(MonoBehaviour mono_behaviour, params IList<UIButton>[] buttons_to_remove)
	{
		UIButton[] buttons = mono_behaviour.GetComponentsInChildren<UIButton>();
		return buttons.remove(buttons_to_remove);
	}

	private static void add_widget_fast_travel_kingdom_buttons(List<Dictionary<string, object>> buttons_data, PopupFastTravel popup, out UIButton[] buttons)
	{
		List<UIButton> all_buttons = new List<UIButton>();
		// Starts empty so the caller's button_diff still gets a valid array when the field read
		// fails.
		buttons = new UIButton[0];

		WidgetFastTravelKingdom[] widgets_kingdom;
		if (!AutomationHelper.try_get_non_public_field(typeof(PopupFastTravel), popup, "m_widgets_kingdom", out widgets_kingdom)
			|| widgets_kingdom == null)
		{
			return;
		}

		for (int i = 0; i < widgets_kingdom.Length; ++i)
		{
			WidgetFastTravelKingdom widget = widgets_kingdom[i];
			KingdomType kingdom;
			// Widgets whose kingdom field cannot be read are skipped, and so is their button.
			if (!AutomationHelper.try_get_non_public_field(typeof(WidgetFastTravelKingdom), widget, "m_kingdom", out kingdom))
			{
				continue;
			}

			// Inactive kingdom widgets are skipped. Their buttons are not added to all_buttons
			// either, but button_diff already ignores inactive buttons.
			if (!widget.gameObject.activeInHierarchy)
			{
				continue;
			}

			UIButton button = widget.GetComponentInChildren<UIButton>();
			all_buttons.Add(button);

			// The kingdom name from EnumCache replaces the button's GameObject name as its
			// Identifier.
			Dictionary<string, object> button_data = get_button_data(button, EnumCache.KINGDOM_TYPE[kingdom]);
			buttons_data.Add(button_data);
		}

		buttons = all_buttons.ToArray();
	}

	private static void add_widget_fast_travel_lineage_buttons(List<Dictionary<string, object>> buttons_data, PopupFastTravel popup, out UIButton[] buttons)
	{
		List<UIButton> all_buttons = new List<UIButton>();
		buttons = new UIButton[0];

		WidgetFastTravelLineage[] widgets_lineage;
		if (!AutomationHelper.try_get_non_public_field(typeof(PopupFastTravel), popup, "m_widgets_lineage", out widgets_lineage)
			|| widgets_lineage == null)
		{
			return;
		}

		// Unlike the kingdom widgets, lineage widgets are not checked for being active, so a
		// hidden lineage still produces a button entry.
		for (int i = 0; i < widgets_lineage.Length; ++i)
		{
			WidgetFastTravelLineage widget = widgets_lineage[i];
			LineageType lineage = widget.LineageType;
			
			UIButton button_travel;
			if (!AutomationHelper.try_get_non_public_field(typeof(WidgetFastTravelLineage), widget, "m_button_travel", out button_travel))
			{
				continue;
			}

			all_buttons.Add(button_travel);

			// The lineage name is the Identifier, so the automation side can pick a lineage
			// without knowing the GameObject name.
			Dictionary<string, object> button_data = get_button_data(button_travel, EnumCache.LINEAGE_TYPE[lineage]);
			buttons_data.Add(button_data);
		}

		buttons = all_buttons.ToArray();
	}

	private static void add_popup_base_data(Dictionary<string, object> data, PopupBase popup, DumpEventType dump_event_type)
	{
		if (!is_visible(dump_event_type))
		{
			return;
		}

		// Reports every button under the popup in the order get_sorted_component_list gives them.
		data["Buttons"] = get_buttons_data(popup);
	}

	/// <summary>
	/// Lists the names of every product in every shop row's data, whether or not the row is on
	/// screen, unlike the get_visible_* methods.
	/// </summary>
	private static List<string> get_available_shop_products(UIScrollableBase scrollable_base)
	{
		List<string> products = new List<string>();
		if (scrollable_base == null || scrollable_base.Data == null)
		{
			return products;
		}

		foreach (ISortable data in scrollable_base.Data)
		{
			WidgetScrollableShop.WidgetData widget_data = data as WidgetScrollableShop.WidgetData;
			if (widget_data == null)
			{
				continue;
			}

			foreach (ProductBase product in widget_data.Products)
			{
				string display_name;
				// The non-public m_display_name field is preferred. The DisplayName property is
				// used when that read fails or the field is null or empty.
				if (!AutomationHelper.try_get_non_public_field(typeof(ProductBase), product, "m_display_name", out display_name) || string.IsNullOrEmpty(display_name))
				{
					display_name = product.DisplayName;
				}

				products.Add(display_name);
			}
		}

		return products;
	}

	private static List<Dictionary<string, object>> get_visible_shop_products_pack(UIScrollableBase scrollable_base)
	{
		List<WidgetProductPack> visible_widgets = get_visible_shop_widgets<WidgetProductPack>(scrollable_base);
		List<Dictionary<string, object>> widgets_data = get_widgets_product_pack_data(visible_widgets);

		return widgets_data;
	}
	private static List<Dictionary<string, object>> get_widgets_product_pack_data(List<WidgetProductPack> widgets)
	{
		List<Dictionary<string, object>> widgets_data = new List<Dictionary<string, object>>();

		for (int i = 0; i < widgets.Count; ++i)
		{
			WidgetProductPack widget = widgets[i];
			Dictionary<string, object> widget_data = get_widget_product_pack_data(widget);
			widgets_data.Add(widget_data);
		}

		return widgets_data;
	}

	private static Dictionary<string, object> get_widget_product_pack_data(WidgetProductPack widget)
	{
		UIButton[] buttons;
		return get_widget_product_pack_data(widget, out buttons);
	}
	/// <summary>
	/// Returns an empty dictionary and an empty buttons array when the product is neither a pack
	/// nor a starter pack, so callers get no keys rather than null.
	/// </summary>
	private static Dictionary<string, object> get_widget_product_pack_data(WidgetProductPack widget, out UIButton[] buttons)
	{
		buttons = new UIButton[0];
		Dictionary<string, object> widget_product_pack_data = new Dictionary<string, object>();

		ProductIAPCurrencyPremium product = widget.Product as ProductIAPCurrencyPremium;
		if (!product.IsPack && !product.IsStarterPack)
		{
			return widget_product_pack_data;
		}

		List<Dictionary<string, object>> gifts_data = new List<Dictionary<string, object>>();

		List<GiftWithPurchase> gifts = product.Gifts;
		for (int i = 0; i < gifts.Count; ++i)
		{
			GiftWithPurchase gift = gifts[i];
			// Only gifts of type Pack are reported. One gift can add several entries, one per
			// resource delta it yields.
			if (gift.GiftWithPurchaseType != GiftWithPurchaseType.Pack)
			{
				continue;
			}

			List<PlayerResourceDelta> player_resource_deltas = gift.fetch_player_resources();
			for (int j = 0; j < player_resource_deltas.Count; ++j)
			{
				PlayerResourceDelta player_resource_delta = player_resource_deltas[j];
				Dictionary<string, object> data = new Dictionary<string, object>()
				{
					{ "Type", EnumCache.PLAYER_RESOURCE_TYPE[player_resource_delta.PlayerResourceType] },
					{ "Amount", player_resource_delta.Amount }
				};

				gifts_data.Add(data);
			}
		}

		// Buttons are collected only for real packs, so for other products the out array stays
		// empty and button_diff removes nothing for them.
		buttons = widget.GetComponentsInChildren<UIButton>();

		// Starter packs report StarterPack's remaining time; other packs share
		// ProductManager.SecondsRemainingPacks.
		double seconds_remaining = product.IsStarterPack ? StarterPack.SecondsRemaining : ProductManager.SecondsRemainingPacks;

		widget_product_pack_data.Add("DisplayName", product.DisplayName);
		widget_product_pack_data.Add("ItemAmount", product.get_amount(PlayerResourceType.CurrencyPremium, true, true));
		widget_product_pack_data.Add("DisplayPrice", product.DisplayPrice);
		widget_product_pack_data.Add("SecondsRemaining", seconds_remaining);
		widget_product_pack_data.Add("Gifts", gifts_data);
		widget_product_pack_data.Add("Buttons", get_buttons_data(buttons));

		return widget_product_pack_data;
	}

	/// <summary>
	/// Reports advisor products from shop rows that are active. Entries whose product has no
	/// advisor are skipped.
	/// </summary>
	private static List<Dictionary<string, object>> get_visible_shop_products_advisor(UIScrollableBase scrollable_base)
	{
		List<Dictionary<string, object>> visible_widgets_data = new List<Dictionary<string, object>>();

		List<WidgetProductShopAdvisor> visible_widgets = get_visible_shop_widgets<WidgetProductShopAdvisor>(scrollable_base);
		for (int i = 0; i < visible_widgets.Count; ++i)
		{
			WidgetProductShopAdvisor widget = visible_widgets[i];
			ProductShopAdvisor product = widget.Product as ProductShopAdvisor;
			
			AdvisorBase advisor = product.Advisor;
			if (advisor == null)
			{
				continue;
			}

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "DisplayName", advisor.DisplayName },
				{ "Lineage", EnumCache.LINEAGE_TYPE[advisor.LineageType] },
				{ "Price", product.Price.Amount },
				{ "Buttons", get_buttons_data(widget) }
			};

			visible_widgets_data.Add(data);
		}

		return visible_widgets_data;
	}

	private static List<Dictionary<string, object>> get_visible_shop_products_multiplier(UIScrollableBase scrollable_base)
	{
		List<Dictionary<string, object>> visible_widgets_data = new List<Dictionary<string, object>>();

		List<WidgetProductShop> visible_widgets = get_visible_shop_widgets<WidgetProductShop>(scrollable_base);
		for (int i = 0; i < visible_widgets.Count; ++i)
		{
			WidgetProductShop widget = visible_widgets[i];
			ProductShop product = widget.Product;

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "DisplayName", product.DisplayName },
				{ "Price", product.Price.Amount },
				{ "Buttons", get_buttons_data(widget) }
			};

			visible_widgets_data.Add(data);
		}

		return visible_widgets_data;
	}

	private static List<Dictionary<string, object>> get_visible_shop_products_currency_premium(UIScrollableBase scrollable_base)
	{
		List<Dictionary<string, object>> visible_widgets_data = new List<Dictionary<string, object>>();

		List<WidgetProductIAP> visible_widgets = get_visible_shop_widgets<WidgetProductIAP>(scrollable_base);
		for (int i = 0; i < visible_widgets.Count; ++i)
		{
			WidgetProductIAP widget = visible_widgets[i];
			// Widgets in the IAP rows whose product is not a premium currency product are skipped,
			// so "Variant" is always looked up on a ProductIAPCurrencyPremium.
			if (!(widget.Product is ProductIAPCurrencyPremium))
			{
				continue;
			}

			ProductIAPCurrencyPremium product = widget.Product as ProductIAPCurrencyPremium;

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{ "Variant", EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[product.ProductVariant] },
				{ "ItemAmount", product.get_amount(PlayerResourceType.CurrencyPremium, true, true) },
				{ "DisplayPrice", product.DisplayPrice },
				{ "Buttons", get_buttons_data(widget) }
			};

			visible_widgets_data.Add(data);
		}

		return visible_widgets_data;
	}

	private static List<Dictionary<string, object>> get_hud_buttons()
	{
		List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
		// The bottom HUD's buttons come first, then the top HUD's.
		data.AddRange(get_buttons_data(UIManager.HUDBottom));
		data.AddRange(get_buttons_data(UIManager.HUDTop));

		return data;
	}

	private static List<Dictionary<string, object>> get_buttons_data(Transform transform)
	{
		return get_buttons_data(transform.gameObject);
	}
	private static List<Dictionary<string, object>> get_buttons_data(MonoBehaviour script)
	{
		return get_buttons_data(script.gameObject);
	}
	/// <summary>
	/// All the button overloads end here: collect buttons through get_sorted_component_list, then
	/// describe each one with get_button_data.
	/// </summary>
	private static List<Dictionary<string, object>> get_buttons_data(GameObject game_object)
	{
		UIButton[] buttons = GameHelper.get_sorted_component_list<UIButton>(game_object);
		return get_buttons_data(buttons);
	}
	private static List<Dictionary<string, object>> get_buttons_data(UIButton[] buttons)
	{
		List<Dictionary<string, object>> buttons_data = new List<Dictionary<string, object>>();

		for (int i = 0; i < buttons.Length; ++i)
		{
			UIButton button = buttons[i];
			Dictionary<string, object> button_data = get_button_data(button);

			buttons_data.Add(button_data);
		}

		return buttons_data;
	}
	/// <summary>
	/// Identifier is the override when given, otherwise the button's GameObject name. IsAvailable
	/// and ScreenPosition come straight from the button and its transform.
	/// </summary>
	private static Dictionary<string, object> get_button_data(UIButton button, string identifier_override = null)
	{
		Transform button_transform = button.transform;

		string identifier = identifier_override == null ? button_transform.gameObject.name : identifier_override;
		// WorldToScreenPoint returns pixel x and y plus a depth in z, and the cast to Vector2
		// drops the depth. The result is then converted to device coordinates for ScreenPosition.
		Vector2 screen_position = (Vector2)UIManager.Camera2D.WorldToScreenPoint(button_transform.position);
		Vector2 feedback_screen_position = DeviceUtilities.transform_unity_to_device_coordinates(screen_position);

		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{ "Identifier", identifier },
			{ "IsAvailable", button.IsAvailable },
			{ "ScreenPosition", new List<float>() { feedback_screen_position.x, feedback_screen_position.y } }
		};

		return data;
	}

	/// <summary>
	/// T is matched by exact type against the four supported widget types. Any other T gets an
	/// empty list, and for matching T each "as T" cast succeeds.
	/// </summary>
	private static List<T> get_visible_shop_widgets<T>(UIScrollableBase scrollable_base)
		where T : WidgetProductBase
	{
		List<T> visible_widgets = new List<T>();
		if (scrollable_base == null || scrollable_base.Widgets == null)
		{
			return visible_widgets;
		}

		foreach (WidgetScrollable widget_scrollable in scrollable_base.Widgets)
		{
			WidgetScrollableShop widget_scrollable_shop = widget_scrollable as WidgetScrollableShop;
			// Rows that are not shop rows, or whose GameObject is inactive, are skipped whole.
			// Widgets inside an active row are kept when they are non-null and have Data, not by
			// their own active state.
			if (widget_scrollable_shop == null || !widget_scrollable_shop.gameObject.activeInHierarchy)
			{
				continue;
			}

			if (typeof(WidgetProductShopAdvisor) == typeof(T))
			{
				WidgetProductShopAdvisor[] widgets_advisor = null;
				// The advisor array is read only from advisor rows. Other rows leave it null and
				// are skipped.
				if (widget_scrollable_shop is WidgetScrollableShopAdvisor)
					AutomationHelper.try_get_non_public_field(typeof(WidgetScrollableShopAdvisor), widget_scrollable_shop, "m_widgets_advisor", out widgets_advisor);
				if (widgets_advisor == null)
				{
					continue;
				}

				for (int i = 0; i < widgets_advisor.Length; ++i)
				{
					WidgetProductShopAdvisor widget = widgets_advisor[i];
					if (widget != null && widget.Data != null)
					{
						visible_widgets.Add(widget as T);
					}
				}
			}
			else if (typeof(WidgetProductIAP) == typeof(T))
			{
				WidgetProductIAP[] widgets_iap = null;
				if (widget_scrollable_shop is WidgetScrollableShopIAP)
					AutomationHelper.try_get_non_public_field(typeof(WidgetScrollableShopIAP), widget_scrollable_shop, "m_widgets_iap", out widgets_iap);
				if (widgets_iap == null)
				{
					continue;
				}

				for (int i = 0; i < widgets_iap.Length; ++i)
				{
					WidgetProductIAP widget = widgets_iap[i];
					if (widget != null && widget.Data != null)
					{
						visible_widgets.Add(widget as T);
					}
				}
			}
			else if (typeof(WidgetProductShop) == typeof(T))
			{
				WidgetProductShop[] widgets_shop;
				// Generic product widgets are read from the field declared on WidgetScrollableShop
				// itself, so every active shop row is checked, with no row subtype test.
				AutomationHelper.try_get_non_public_field(typeof(WidgetScrollableShop), widget_scrollable_shop, "m_widgets_shop", out widgets_shop);
				if (widgets_shop == null)
				{
					continue;
				}

				for (int i = 0; i < widgets_shop.Length; ++i)
				{
					WidgetProductShop widget = widgets_shop[i];
					if (widget != null && widget.Data != null)
					{
						visible_widgets.Add(widget as T);
					}
				}
			}
			else if (typeof(WidgetProductPack) == typeof(T))
			{
				// Each pack row holds one pack widget.
				WidgetProductPack widget_pack_02 = null;
				// Only pack rows are read. Other rows leave the widget null, and it is added only
				// when it has Data.
				if (widget_scrollable_shop is WidgetScrollableShopPack)
					AutomationHelper.try_get_non_public_field(typeof(WidgetScrollableShopPack), widget_scrollable_shop, "m_widget_pack", out widget_pack_02);

				WidgetProductPack widget_pack_03 = null;

				if (widget_pack_02 != null && widget_pack_02.Data != null)
				{
					visible_widgets.Add(widget_pack_02 as T);
				}
				
				if (widget_pack_03 != null && widget_pack_03.Data != null)
				{
					visible_widgets.Add(widget_pack_03 as T);
				}
			}
		}

		return visible_widgets;
	}
}
