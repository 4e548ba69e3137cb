/*
 * Describes one entry in a friend exchange. It is built either from a received request or from a
 * friend plus the resource to ask for. The request type sets the state (Request, Send or Accept),
 * the resources given and the localized message. compute_sort_weight scores the friend's activity,
 * and the second constructor uses that score to decide whether the entry starts selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class FacebookExchangeData : ISortable
{
	public const string KEY_ACCEPT = "PHRASE_ACCEPT";

	public const string KEY_REQUEST = "PHRASE_REQUEST";

	public const string KEY_SEND = "PHRASE_SEND";

	private string m_message = string.Empty;

	public List<PlayerResourceDelta> PlayerResources
	{
		get;
		private set;
	}

	public GCFacebookFriend Friend
	{
		get;
		private set;
	}

	public GCFacebookRequest Request
	{
		get;
		private set;
	}

	public FacebookExchangeState State
	{
		get;
		set;
	}

	public int SortWeight
	{
		get;
		private set;
	}

	public bool HasVIP
	{
		get;
		private set;
	}

	public bool IsSelected
	{
		get;
		set;
	}

	public string DisplayName
	{
		get
		{
			if (Friend != null)
			{
				return Friend.FullName;
			}
			return string.Empty;
		}
	}

	public string UniqueID
	{
		get
		{
			if (Friend != null)
			{
				return Friend.FullName;
			}
			return string.Empty;
		}
	}

	public FacebookExchangeData(GCFacebookRequest request)
	{
		// Request must be assigned before build_player_resources, because that method reads it to
		// choose the state.
		Friend = request?.Friend;
		compute_sort_weight();
		Request = request;
		build_player_resources();
		IsSelected = false;
	}

	public FacebookExchangeData(GCFacebookFriend friend, PlayerResourceType player_resource_type)
	{
		Friend = friend;
		compute_sort_weight();
		build_player_resources(player_resource_type);
		// The entry starts selected only when the score exceeds the preselection threshold.
		IsSelected = (SortWeight > ABVariables.SOCIAL_SCORE_PRESELECTION.Value);
	}

	public override string ToString()
	{
		return m_message;
	}

	private void build_player_resources(PlayerResourceType player_resource_type = PlayerResourceType.Invalid)
	{
		State = FacebookExchangeState.Request;
		HasVIP = false;
		double num = 0.0;
		string key = KEY_REQUEST;
		// A request type containing "Agreement" means Accept. Any other non-empty type means Send,
		// and no request means Request.
		if (Request != null && !string.IsNullOrEmpty(Request.RequestType))
		{
			if (Request.RequestType.Contains("Agreement"))
			{
				State = FacebookExchangeState.Accept;
				key = KEY_ACCEPT;
				player_resource_type = PlayerResourceManager.get_player_resource_type(Request.RequestType.Replace("Agreement", string.Empty));
			}
			else
			{
				State = FacebookExchangeState.Send;
				key = KEY_SEND;
				player_resource_type = PlayerResourceManager.get_player_resource_type(Request.RequestType);
			}
		}
		if (player_resource_type == PlayerResourceType.Invalid)
		{
			// Returns early when the type is Invalid, which leaves PlayerResources unset and the
			// message empty.
			return;
		}
		if (player_resource_type == PlayerResourceType.CrateKey)
		{
			// Crate key amounts start at 5. Outgoing requests add the VIP count and the rounded-up
			// perk value. For example, VIP 2 and perk 1.3 give 5 + 2 + 2 = 9. Other types keep an
			// amount of 0.
			num = 5.0;
			if (State == FacebookExchangeState.Request)
			{
				if (VIPManager.NumCrateKey > 0)
				{
					HasVIP = true;
					num += (double)VIPManager.NumCrateKey;
				}
				double num2 = Math.Ceiling(AdvisorManager.get_total_value(PerkType.FacebookCrateKey, KingdomManager.ActiveLineage));
				if (num2 > 0.0)
				{
					num += num2;
				}
			}
		}
		PlayerResources = new List<PlayerResourceDelta>
		{
			new PlayerResourceDelta(player_resource_type, Math.Ceiling(num))
		};
		m_message = Localization.Format(key, DisplayName, StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[player_resource_type]);
		if (State == FacebookExchangeState.Request)
		{
			// Only outgoing requests add the gold-empire currency perk, as a separate entry.
			double num3 = Math.Ceiling(AdvisorManager.get_total_value(PerkType.FacebookCurrencyGoldEmpire, KingdomManager.ActiveLineage));
			if (num3 > 0.0)
			{
				PlayerResources.Add(new PlayerResourceDelta(PlayerResourceType.CurrencyGoldEmpire, num3));
			}
		}
	}

	private void compute_sort_weight()
	{
		if (Friend == null)
		{
			return;
		}
		try
		{
			int num = (Friend.TotalAppRequestsAccepted != null) ? Friend.TotalAppRequestsAccepted.Count : 0;
			int num2 = (Friend.RecentAppRequestsAccepted != null) ? Friend.RecentAppRequestsAccepted.Count : 0;
			int num3 = (Friend.RecentAppRequestsSent != null) ? Friend.RecentAppRequestsSent.Count : 0;
			float num4 = (float)(Main.Date - Friend.LastPlayedTime).TotalDays;
			// Scores recent accepts, plus damped older accepts and sent requests, plus a term for
			// days since last play that is capped at 28 days. For example, 10 total accepts, 2
			// recent, 4 sent and 14 days give 2 + 1.95 + 1.74 + 0.2 ≈ 5.9, which rounds to 6. Any
			// exception leaves SortWeight unchanged.
			SortWeight = UnityEngine.Mathf.RoundToInt((float)num2 + UnityEngine.Mathf.Pow(num - num2, 0.32f) + UnityEngine.Mathf.Pow(num3, 0.4f) + UnityEngine.Mathf.Pow(UnityEngine.Mathf.Min(1f, num4 / 28f) - 0.6f, 2f) * 20f);
		}
		catch (Exception)
		{
		}
	}
}
