/*
 * Lists incoming Facebook app requests whose type names a player resource and lets the player
 * accept the selected ones. on_accept_click sends each accepted request down one of two paths. A
 * type containing "Agreement" adds its resources to m_player_resources, and any other type queues
 * the sender's id for a reply. accept_coroutine then grants the summed resources with flyoffs,
 * sends the replies in chunks through send_chunk_coroutine, deletes the accepted requests and
 * dismisses the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Enum = System.Enum;
using GC = System.GC;

public class ScreenFacebookInbox : ScreenFacebookScrollable
{
	/// <summary>
	/// Raised with the accepted count just after accept_coroutine starts, which is before any
	/// resource is granted, since that coroutine first waits a second.
	/// </summary>
	public static System.Action<int> on_facebook_requests_accepted_event = null;

	[SerializeField] private WidgetPlayerResource m_widget_crate_key;

	/// <summary>
	/// Per-type resource totals for the current accept, rebuilt on each accept and filled by
	/// append_player_resource.
	/// </summary>
	private Dictionary<PlayerResourceType, PlayerResourceDelta> m_player_resources = null;

	///////////////////////////////////////////////////////////////////////////////
	// PROPERTIES
	///////////////////////////////////////////////////////////////////////////////

	public WidgetPlayerResource WidgetCrateKey
	{
		get
		{
			return m_widget_crate_key;
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	// PUBLIC METHODS
	///////////////////////////////////////////////////////////////////////////////

	public void on_add_keys_click()
	{
		on_add_keys_click(UIShowSource.ScreenFacebookInboxButtonCrateKey);
	}

	public void on_accept_click()
	{
		if (m_scrollable_base.Data == null)
		{
			return;
		}
		
		disable_input(this);
		NGUITools.SetActive(m_display_pending, true);
		
		List<ISortable> player_resources = new List<ISortable>(m_scrollable_base.Data.Length);
		Dictionary<PlayerResourceType, List<List<string>>> agreements = new Dictionary<PlayerResourceType, List<List<string>>>(3); // player_resource_type, List[friend_ids]
		// Index of the last, still-filling chunk for each resource type.
		Dictionary<PlayerResourceType, int> agreement_offsets = new Dictionary<PlayerResourceType, int>(3);
		List<GCFacebookRequest> requests = new List<GCFacebookRequest>(m_scrollable_base.Data.Length);

		m_player_resources = new Dictionary<PlayerResourceType, PlayerResourceDelta>(m_scrollable_base.Data.Length);
		for (int i = 0; i < m_scrollable_base.Data.Length; i++)
		{
			FacebookExchangeData data = m_scrollable_base.Data[i] as FacebookExchangeData;
			
			// Rows that lack a friend or request, unselected rows and rows without resources are
			// dropped here. They are therefore left out of the rebuilt list and of the requests
			// deleted later.
			if (data == null ||
				data.Friend == null ||
				data.Request == null ||
				string.IsNullOrEmpty(data.Request.RequestType))
			{
				continue;
			}

			if (!data.IsSelected ||
				data.PlayerResources.is_null_or_empty())
			{
				continue;
			}

			// Only the first delta's type decides validity and reply grouping, though an agreement
			// adds every delta in its list.
			PlayerResourceDelta player_resource = data.PlayerResources[0];
			PlayerResourceType player_resource_type = player_resource.PlayerResourceType;
			if (player_resource_type == PlayerResourceType.Invalid)
			{
				continue;
			}

			player_resources.Add(data);
			requests.Add(data.Request);

			if (data.Request.RequestType.Contains("Agreement"))
			{
				append_player_resource(data.PlayerResources);
			}
			else
			{
				List<List<string>> agreement = null;
				if (!agreements.TryGetValue(player_resource_type, out agreement))
				{
					// With CHUNK_SIZE 49, the first 49 senders of one type fill list 0. The 50th
					// finds that list full, opens list 1 and moves that type's offset to 1.
					agreement = new List<List<string>>(m_scrollable_base.Data.Length / CHUNK_SIZE);
					agreement.Add(new List<string>(CHUNK_SIZE));
					agreements[player_resource_type] = agreement;
					agreement_offsets[player_resource_type] = 0;
				}
				int agreement_offset = 0;
				agreement_offsets.TryGetValue(player_resource_type, out agreement_offset);
				if (agreement[agreement_offset].Count == CHUNK_SIZE)
				{
					agreement.Add(new List<string>(CHUNK_SIZE));
					agreement_offsets[player_resource_type] = ++agreement_offset;
				}
				agreement[agreement_offset].Add(data.Friend.Id);
			}
		}

		// The list shrinks to the accepted rows, which send_chunk_coroutine later steps through.
		m_scrollable_base.rebuild(player_resources.ToArray());
		StartCoroutine(accept_coroutine(m_player_resources, agreements, requests));

		if (on_facebook_requests_accepted_event != null)
		{
			on_facebook_requests_accepted_event(requests.Count);
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	// PROTECTED METHODS
	///////////////////////////////////////////////////////////////////////////////

	protected override ISortable[] fetch_data()
	{
		List<GCFacebookRequest> requests = GCFacebookManager.Instance.Requests;
		if (!IsShowing ||
			requests == null ||
			requests.Count == 0)
		{
			// Returns no rows when the screen is not showing or there are no requests.
			return new ISortable[0];
		}

		List<FacebookExchangeData> list = new List<FacebookExchangeData>(requests.Count);
		for (int i = 0; i < requests.Count; i++)
		{
			GCFacebookRequest request = requests[i];
			if (request == null ||
				string.IsNullOrEmpty(request.RequestType))
			{
				continue;
			}
			// Removing "Agreement" lets both "AgreementX" and "X" resolve to the same type, and
			// requests that resolve to Invalid are not listed.
			PlayerResourceType player_resource_type = PlayerResourceManager.get_player_resource_type(request.RequestType.Replace("Agreement", string.Empty));
			if (player_resource_type != PlayerResourceType.Invalid)
			{
				list.Add(new FacebookExchangeData(request));
			}
		}
		return list.ToArray();
	}

	///////////////////////////////////////////////////////////////////////////////
	// PRIVATE METHODS
	///////////////////////////////////////////////////////////////////////////////

	private void append_player_resource(List<PlayerResourceDelta> player_resources)
	{
		if (player_resources.is_null_or_empty())
		{
			return;
		}

		for (int i = 0; i < player_resources.Count; i++)
		{
			PlayerResourceDelta player_resource = player_resources[i];
			if (player_resource == null)
			{
				continue;
			}

			PlayerResourceType player_resource_type = player_resource.PlayerResourceType;
			// The first delta of a type is stored as given, and later ones are added onto it with
			// PlayerResourceDelta's + operator.
			if (m_player_resources.ContainsKey(player_resource_type))
			{
				m_player_resources[player_resource_type] += player_resource;
			}
			else
			{
				m_player_resources[player_resource_type] = player_resource;
			}
		}
	}

	private IEnumerator accept_coroutine(Dictionary<PlayerResourceType, PlayerResourceDelta> player_resources,
		Dictionary<PlayerResourceType, List<List<string>>> agreements,
		List<GCFacebookRequest> requests)
	{
		yield return GameHelper.WAIT_FOR_SECOND;
		
		// Resets the count of outstanding chunks before new sends begin.
		m_chunks_pending = 0;
		
		float delay = 0;
		foreach (KeyValuePair<PlayerResourceType, PlayerResourceDelta> entry in player_resources)
		{
			PlayerResourceDelta player_resource = entry.Value;
			PlayerResourceManager.add_amount(player_resource, PlayerResourceSource.Facebook);
			// There is a UI refresh between types, but only the delay returned by the last flyoff
			// is waited on. With no resources to grant, that wait is zero.
			delay = FlyoffManager.show_player_resource_flyoffs(this, player_resource, 0, m_button_accept.transform);
			yield return UIManager.WAIT_FOR_UI_REFRESH;
		}
		yield return new WaitForSeconds(delay);
		
		foreach (KeyValuePair<PlayerResourceType, List<List<string>>> entry in agreements)
		{
			PlayerResourceType player_resource_type = entry.Key;
			string message = Localization.Format(StringDefinitions.KEYS_AGREEMENT_PLAYER_RESOURCE[player_resource_type], GCFacebookManager.Instance.CurrentUser.FullName);
			// Replies go out as "Agreement" plus the type name, which fetch_data on the receiving
			// side maps back to the same resource type.
			string app_request_type = "Agreement" + EnumCache.PLAYER_RESOURCE_TYPE[player_resource_type];
			yield return StartCoroutine(send_chunk_coroutine(entry.Value, message, app_request_type));
		}

		yield return null;
		// Every accepted request, agreements included, is deleted once the replies are issued. The
		// screen then dismisses without waiting for completion events, and on_dismiss_start zeroes
		// the pending count.
		GCFacebookManager.Instance.delete_app_request(requests, false);
		GC.Collect();
		dismiss();
	}
}
