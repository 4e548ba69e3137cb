/*
 * Checks shop purchases, reward crates, video rewards and ads by starting a game through GameRun,
 * sometimes with an A/B override file written into a new save folder first, then issuing click and
 * wait commands and reading what `show` prints, resource amounts and the stubs' statics. A
 * purchase is paid only after a test arms the in-app store stub with pay_next_purchase. The tests
 * expect a paid receipt to validate when the game and the validation server stub share a message
 * key, and to grant nothing when they don't.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class ShopCratesAdsTests
{
	/// <summary>
	/// Assertions add the amount and a newline after this prefix, so an expected 10 cannot match a
	/// label such as 105.
	/// </summary>
	const string GEMS = "CurrencyPremium/m_label: ";
	// Every pack and the starter pack listed in the shop from the start (the shop's own A/B switch).
	const string ALL_PACKS = "Shop.EnableAllIAP=true";

	// A new game whose A/B variables the override file in its save folder sets.
	static GameRun start_with_overrides(params string[] lines)
	{
		// A folder of its own for each call, named as GameRun names its default one; the override
		// file has to be there before the constructor starts the game, which reads it at start.
		string dir = Path.Combine(Path.GetTempPath(), "tycoon-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		// One Name=value line for each override.
		File.WriteAllLines(Path.Combine(dir, "ABVariableOverrides.txt"), lines);
		return new GameRun(dir);
	}

	// The store and the game ready (IAPManager lists its offers a moment after the start), the shop open.
	static string open_shop(GameRun game)
	{
		// Callers use this only for its effect; the printed text is dropped.
		return game.run("wait 2", "click HUDTop.on_add_currency_premium_click", "wait 1");
	}

	// A test's own calls: the game and the validation server share a message key, and the store pays the next purchase.
	static void pay_next_purchase(GameRun game, bool share_key)
	{
		if (share_key)
		{
			// The validator's key is an object whose Value is set in place, with the same number
			// the server stub is given as text.
			object key = game.get_static("Tycoon", "IAPReceiptValidator", "s_encryption_key");
			key.GetType().GetProperty("Value").SetValue(key, 4321);
			game.set_static("Stubs", "ReceiptValidationServer", "MessageKey", "4321");
		}
		// This comes after the key setup and before the click that buys, so the purchase that
		// click starts is the one paid.
		game.call_static("Stubs", "InAppStore", "test_pay_next_purchase");
	}

	[Fact]
	public void packs_the_store_leaves_unpaid_grant_nothing_and_gems_too_few_buy_nothing()
	{
		using (GameRun game = start_with_overrides(ALL_PACKS))
		{
			// The VIP amount is checked below, after both unpaid purchases, to show it stayed
			// where the debug grant put it.
			game.run("click PlayerResourceManager.add_amount VIP 10 Debug");
			open_shop(game);
			// @000 and @004 pick the product rows: the starter pack and a gem pack.
			string screen = game.run("click WidgetProductPack.on_purchase_click @000/m_widget_pack", "click WidgetProductIAP.on_purchase_click @004/P0", "wait 1", "show");
			Assert.Contains("m_widget_vip/m_label: 10\n", screen);
			IList asked = (IList)game.get_static("Stubs", "InAppStore", "Purchases");
			// The store stub records what was asked even though it paid nothing.
			Assert.True(asked.Contains("currency_premium_starterpackonepricea") && asked.Contains("currency_premium_one"));
			Assert.DoesNotContain("[PopupPurchaseSuccessful]", screen);
			// A new game holds 10 gems, and unpaid purchases leave that unchanged.
			Assert.Contains(GEMS + "10\n", screen);
			// Row 002 is a product that 10 gems cannot buy, so the not-enough popup is expected.
			screen = game.run("click WidgetProductShop.on_purchase_click @002/P0", "wait 1", "show");
			Assert.Contains("[PopupNotEnoughCurrencyPremium]", screen);
			Assert.Contains(GEMS + "10\n", screen);
		}
	}

	[Fact]
	public void a_paid_starter_pack_is_granted_with_its_gifts_once_its_receipt_validates_and_its_gems_buy_a_multiplier()
	{
		using (GameRun game = start_with_overrides(ALL_PACKS))
		{
			open_shop(game);
			pay_next_purchase(game, true);
			string screen = game.run("click WidgetProductPack.on_purchase_click @000/m_widget_pack", "wait 2", "show");
			// The pack's 500 gems plus the 10 a new game holds make 510.
			Assert.Contains("m_label_currency_premium: 500 Gems", screen);
			Assert.Contains(GEMS + "510\n", screen);
			Assert.Equal("3\n", game.run("click PlayerResourceManager.get_amount CrateKey"));
			// A single call reached the game server stub for this purchase.
			Assert.Single((IList)game.get_static("Stubs", "GameServer", "Calls"));
			game.run("click PopupPurchaseSuccessful.on_dismiss_click", "wait 1");
			// Row 003 is the Earth income x2 offer; confirming it below takes 510 down to 210.
			Assert.Contains("Earth Income x2", game.run("click WidgetProductShop.on_purchase_click @003/P0", "wait 1", "show"));
			screen = game.run("click PopupConfirmationPremium.on_confirm_click", "wait 1", "show");
			Assert.Contains(GEMS + "210\n", screen);
			Assert.Contains("m_label_timed_income_multiplier: 2x", screen);
			Assert.Contains("m_widget_income_multiplier/m_label: 2x\n", screen);
		}
	}

	[Fact]
	public void a_paid_pack_whose_receipt_cannot_be_validated_grants_nothing()
	{
		using (GameRun game = start_with_overrides(ALL_PACKS))
		{
			open_shop(game);
			pay_next_purchase(game, false);
			string screen = game.run("click WidgetProductPack.on_purchase_click @000/m_widget_pack", "wait 2", "show");
			Assert.DoesNotContain("[PopupPurchaseSuccessful]", screen);
			// Without the shared key the receipt does not validate, so the balance stays at the
			// starting 10.
			Assert.Contains(GEMS + "10\n", screen);
		}
	}

	[Fact]
	public void a_paid_fortune_wheel_pack_adds_the_tokens_its_offer_names()
	{
		using (GameRun game = new GameRun())
		{
			// Tutorials off, an advisor awarded and session 2 set, so the fortune wheel screen
			// shows its token offer.
			string screen = game.run("click TutorialManager.debug_toggle_all_tutorials true", "click AdvisorGacha.debug_award_random Earth Bronze 1", "click Main.debug_set_session 2",
				"wait 2", "click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_fortune_wheel_click", "wait 2", "show");
			Assert.Contains("m_label_product: Get 10 Fortune Wheel Tokens\n", screen);
			pay_next_purchase(game, true);
			// The wait covers validation and the grant; 10 tokens match the offer's label.
			Assert.Equal("10\n", game.run("click WidgetProductIAP.on_purchase_click @m_widget_product_iap", "wait 4", "click PlayerResourceManager.get_amount TokenFortuneWheel"));
		}
	}

	[Fact]
	public void a_reward_crate_opens_with_crate_keys_and_pays_a_reward()
	{
		// The overrides put the crate key product on sale and set its price.
		using (GameRun game = start_with_overrides("Social.CrateKeyProductAvailable=true", "Shop.CrateKey.PriceOne=10"))
		{
			game.run("click TutorialManager.debug_toggle_all_tutorials true", "wait 1", "click HUDTop.on_menu_click", "wait 2", "click ScreenMenu.on_reward_crates_click", "wait 2");
			// A new game has no crate keys, so opening a crate asks for more.
			Assert.Contains("[PopupNotEnoughCrateKey]", game.run("click WidgetProductRewardCrate.on_purchase_click @ScreenRewardCrates/P0", "wait 1", "show"));
			// After connecting Facebook and buying keys from row 001/P2, the crate screen is left
			// and reopened so its key count is shown fresh.
			game.run("click PopupNotEnoughCrateKey.on_dismiss_click", "click ScreenRewardCrates.on_facebook_connect_click", "wait 2",
			         "click ScreenRewardCrates.on_add_keys_click ScreenRewardCratesButtonCrateKey", "wait 2", "click WidgetProductShop.on_purchase_click @001/P2", "wait 1",
			         "click ScreenShop.on_dismiss_click", "wait 2", "click HUDTop.on_menu_click", "wait 2", "click ScreenMenu.on_reward_crates_click", "wait 2");
			Assert.Contains("m_widget_crate_key/m_label: 50", game.run("show"));
			// The crate's reward type, as the debug tools' override fixes it (the table's draw could pay keys too).
			game.set_static("Tycoon", "RewardManager", "DebugPlayerResourceType", game.call_static("Tycoon", "PlayerResourceManager", "get_player_resource_type", "CurrencyPremium"));
			int before = int.Parse(game.run("click PlayerResourceManager.get_amount CurrencyPremium"));
			string screen = game.run("click WidgetProductRewardCrate.on_purchase_click @ScreenRewardCrates/P0", "wait 2", "show");
			// Opening one crate took the keys from 50 down to 41.
			Assert.Contains("m_widget_crate_key/m_label: 41", screen);
			// The gem amount is read from the reward popup, since the reward is drawn.
			string paid = Regex.Match(screen, @"\[PopupReward\]\n  m_label_description: You got (\d+) Gems!\n").Groups[1].Value;
			// The balance must have grown by exactly the amount the popup named.
			Assert.Equal(before + int.Parse(paid) + "\n", game.run("click PlayerResourceManager.get_amount CurrencyPremium"));
		}
	}

	[Fact]
	public void a_video_event_pays_its_reward_for_a_video_watched_on_its_screen()
	{
		string dir;
		// The event's date is today in UTC, so it is active while the test runs.
		using (GameRun game = start_with_overrides("VideoEvents.Type=FortuneWheel", "VideoEvents.DateActive=" + DateTime.UtcNow.ToString("yyyy-MM-dd")))
		{
			game.run("click TutorialManager.debug_toggle_all_tutorials true", "click AdvisorGacha.debug_award_random Earth Bronze 1", "wait 1");
			dir = game.DataDir;
		}
		// The second run reuses the first run's folder and goes on from its save, so the daily
		// gift popup is dismissed first.
		using (GameRun game = new GameRun(dir))
		{
			game.run("click PopupDailyGift.on_dismiss_click", "wait 1", "click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_fortune_wheel_click", "wait 2");
			string screen = game.run("click ScreenFortuneWheel.on_watch_video_click", "wait 3", "show");
			Assert.Contains("[PopupReward]", screen);
			// One video is counted, and it paid one fortune wheel token.
			Assert.Equal("1\n1\n", game.run("click VideoEventManager.get_NumVideosWatched", "click PlayerResourceManager.get_amount TokenFortuneWheel"));
		}
	}

	[Fact]
	public void a_rewarded_video_offered_by_the_in_house_interstitial_pays_its_gems()
	{
		// The overrides let the in-house video popup appear on leaving the shop from level 0.
		using (GameRun game = start_with_overrides("Interstitials.WhiteList.ExitShop=PopupVideoIncent", "Interstitials.InternalUnlockLevel=0",
		                                           "Video.GemInterstitial.EnableVideo=true", "Video.GemInterstitial.UnlockLevel=0"))
		{
			// Leaving the shop here triggers the interstitial.
			game.run("click TutorialManager.debug_toggle_all_tutorials true", "wait 6", "click HUDTop.on_add_currency_premium_click", "wait 1", "click ScreenShop.on_dismiss_click", "wait 3");
			Assert.Contains("[PopupVideoIncent]\n  m_label_description: Watch a video for 3 Gems\n", game.run("show"));
			Assert.Contains("You got 3 Gems!", game.run("click PopupVideoIncent.on_watch_video_click", "wait 3", "show"));
			object network = game.get_static("Stubs", "AdNetwork", "AppLovin");
			// The AppLovin stub recorded exactly one shown ad for the video.
			Assert.Single((IList)network.GetType().GetField("Shown").GetValue(network));
			// The starting 10 gems plus the 3 claimed make 13.
			Assert.Contains(GEMS + "13\n", game.run("click PopupVideoIncent.on_claim_click", "wait 3", "show"));
		}
	}

	[Fact]
	public void an_external_interstitial_shows_on_leaving_the_shop_and_the_banner_shows()
	{
		// The engine's log (standard error) tells each ad shown and each banner hidden.
		TextWriter error = Console.Error;
		StringWriter log = new StringWriter();
		// Standard error goes to the StringWriter so the log can be searched below.
		Console.SetError(log);
		using (GameRun game = start_with_overrides("Interstitials.UnlockLevel=0", "Banners.Variant=IAP"))
		{
			game.run("click TutorialManager.debug_toggle_all_tutorials true", "click Main.debug_set_session 2", "wait 6",
			         "click HUDTop.on_add_currency_premium_click", "wait 1", "click ScreenShop.on_dismiss_click", "wait 4");
			// The original writer is restored once the commands have run, before the assertions.
			Console.SetError(error);
			Assert.Equal(true, game.get_static("Tycoon", "AdSystem", "BannerVisible"));
			object network = game.get_static("Stubs", "AdNetwork", "AppLovin");
			// The first ad shown; its entry maps parameter names to values.
			IDictionary shown = (IDictionary)((IList)network.GetType().GetField("Shown").GetValue(network))[0];
			Assert.Equal("ScreenShopDismiss_External", shown["GC_PLACEMENT_ALIAS"]);
			Assert.Contains("AppLovin: interstitial shown, placement ScreenShopDismiss_External\n", log.ToString());
			// The banner hid while the shop was open.
			Assert.Contains("AdMob: banner hidden\nAdMob: banner shown\n", log.ToString());
		}
	}
}
