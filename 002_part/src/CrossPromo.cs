using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Promotes the maker's other games. The remote settings name the campaigns in waterfall order;
/// each campaign's description and art come from the download server. The first campaign the
/// player's level allows and whose impressions are not used up is shown, with its art for each
/// placement set up.
/// </summary>
public static class CrossPromo
{
	private const string UNINITIALIZED = "uninitialized";
	private const string SERVER_PATH = "crosspromo/{0}/{1}";
	private const string CAMPAIGN_FILE = "{0}.json";
	private const string KEY_URL = "url";
	private const string KEY_MIN_LEVEL = "min_level";
	private const string KEY_MAX_IMPRESSIONS = "max_impressions";
	private const string KEY_IMAGES = "images";
	private const string SAVE_KEY_IMPRESSIONS = "CrossPromo::Impressions::";

	private static string[] s_placements = new string[0];
	private static string s_campaign;
	private static Dictionary<string, object> s_campaign_data;
	private static int s_progression_level;

	/// <summary>
	/// The player's level; a campaign can ask for a minimum, so while none is ready a new level
	/// picks again.
	/// </summary>
	public static int progression_level
	{
		get { return s_progression_level; }
		set
		{
			s_progression_level = value;
			if (!IsCrossPromotionReady && s_placements.Length > 0)
				select_campaign();
		}
	}

	/// <summary>
	/// The active campaign's art, by placement.
	/// </summary>
	public static Dictionary<string, Texture> DownloadedTextures = new Dictionary<string, Texture>();

	public static bool IsCrossPromotionReady { get; private set; }

	/// <summary>
	/// Picks the campaign and downloads its art for the placements.
	/// </summary>
	public static void setup(params string[] placements)
	{
		s_placements = placements;
		select_campaign();
	}

	/// <summary>
	/// Counts impressions of the active campaign; when they reach the campaign's limit the next
	/// campaign is picked.
	/// </summary>
	public static void increase_campaign_impression_count(int count)
	{
		if (s_campaign == null)
			return;

		int impressions = PlayerPrefs.GetInt(SAVE_KEY_IMPRESSIONS + s_campaign, 0) + count;
		PlayerPrefs.SetInt(SAVE_KEY_IMPRESSIONS + s_campaign, impressions);
		PlayerPrefs.Save();

		if (impressions >= Convert.ToInt32(s_campaign_data[KEY_MAX_IMPRESSIONS]))
			select_campaign();
	}

	/// <summary>
	/// Opens the active campaign's store page.
	/// </summary>
	public static void redirect_to_target_url(string placement)
	{
		if (s_campaign_data == null)
			return;

		Application.OpenURL((string)s_campaign_data[KEY_URL]);
	}

	private static void select_campaign()
	{
		IsCrossPromotionReady = false;
		s_campaign = null;
		s_campaign_data = null;
		DownloadedTextures.Clear();

		string version = ABVariables.CROSS_PROMO_VERSION.Value;
		if (string.IsNullOrEmpty(version) || version == UNINITIALIZED)
			return;

		foreach (string campaign in ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value)
		{
			if (string.IsNullOrEmpty(campaign) || campaign == UNINITIALIZED)
				continue;

			Dictionary<string, object> data = fetch_json(version, string.Format(CAMPAIGN_FILE, campaign));
			if (data == null)
				continue;
			if (progression_level < Convert.ToInt32(data[KEY_MIN_LEVEL]))
				continue;
			if (PlayerPrefs.GetInt(SAVE_KEY_IMPRESSIONS + campaign, 0) >= Convert.ToInt32(data[KEY_MAX_IMPRESSIONS]))
				continue;

			s_campaign = campaign;
			s_campaign_data = data;
			break;
		}

		if (s_campaign == null)
			return;

		Dictionary<string, object> images = (Dictionary<string, object>)s_campaign_data[KEY_IMAGES];
		foreach (string placement in s_placements)
		{
			object image_file;
			byte[] bytes = images.TryGetValue(placement, out image_file) ? ContentServer.fetch(string.Format(SERVER_PATH, version, image_file)) : null;
			Texture2D texture = new Texture2D(2, 2);
			if (bytes != null && texture.LoadImage(bytes))
				DownloadedTextures[placement] = texture;
		}

		IsCrossPromotionReady = DownloadedTextures.Count > 0;
	}

	private static Dictionary<string, object> fetch_json(string version, string file)
	{
		byte[] bytes = ContentServer.fetch(string.Format(SERVER_PATH, version, file));
		return bytes == null ? null : MiniJsonExtensions.dictionary_from_json(Encoding.UTF8.GetString(bytes));
	}
}
