/*
 * Lets the player ask friends for one resource type, taken from the first matching enum in the
 * show arguments. fetch_data lists the friends that FacebookRewardManager reports as available for
 * that type, and on_request_click cuts the selected friend ids into chunks. request_coroutine
 * sends the chunks, waits until each has reported back or the timeout has zeroed the count, and
 * then dismisses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GC = System.GC;

public class ScreenFacebookRequest : ScreenFacebookScrollable
{
	/// <summary>
	/// Seconds after a request click before the pending count is forced to zero.
	/// </summary>
	private static float FACEBOOK_TIMEOUT = 15f;
	
	PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;

	///////////////////////////////////////////////////////////////////////////////
	// PUBLIC METHODS
	///////////////////////////////////////////////////////////////////////////////
	
	public override void show(params object[] args)
	{
		// With no arguments the screen is not shown at all.
		if (args.Length > 0)
		{
			invoke_show(GameHelperTycoon.get_enum<PlayerResourceType>(args, PlayerResourceType.Invalid), args);
		}
		else
		{
			return;
		}
	}

	public void on_request_click()
	{
		if (m_scrollable_base.Data == null ||
			m_player_resource_type == PlayerResourceType.Invalid)
		{
			return;
		}

		disable_input(this);
		NGUITools.SetActive(m_display_pending, true);
		
		List<ISortable> friends = new List<ISortable>(m_scrollable_base.Data.Length);
		List<List<string>> chunks = new List<List<string>>(m_scrollable_base.Data.Length / CHUNK_SIZE);
		chunks.Add(new List<string>(CHUNK_SIZE));
		int index = 0;

		for (int i = 0; i < m_scrollable_base.Data.Length; i++)
		{
			FacebookExchangeData data = m_scrollable_base.Data[i] as FacebookExchangeData;
			if (data == null ||
				data.Friend == null)
			{
				continue;
			}

			if (!data.IsSelected)
			{
				continue;
			}

			friends.Add(data);
			// For example, 100 selected friends fill chunks of 49, 49 and 2, and index always
			// points at the last chunk.
			if (chunks[index].Count == CHUNK_SIZE)
			{
				chunks.Add(new List<string>(CHUNK_SIZE));
				index++;
			}
			chunks[index].Add(data.Friend.Id);
		}

		m_scrollable_base.rebuild(friends.ToArray());
		
		StartCoroutine(request_coroutine(chunks));
		// Makes the wait loop in request_coroutine end even if some completion or failure events
		// never arrive.
		GameHelper.wait_to_call(this, new System.Action(() => { m_chunks_pending = 0; }), FACEBOOK_TIMEOUT);
	}
	
	///////////////////////////////////////////////////////////////////////////////
	// PROTECTED METHODS
	///////////////////////////////////////////////////////////////////////////////
	
	protected override ISortable[] fetch_data()
	{
		if (!IsShowing ||
			m_player_resource_type == PlayerResourceType.Invalid)
		{
			// Shows no rows while hidden or before a valid type is set.
			return new ISortable[0];
		}

		List<GCFacebookFriend> friends = FacebookRewardManager.get_available_friends(EnumCache.PLAYER_RESOURCE_TYPE[m_player_resource_type]);

		List<FacebookExchangeData> list = new List<FacebookExchangeData>(friends.Count);
		for (int i = 0; i < friends.Count; i++)
		{
			GCFacebookFriend friend = friends[i];
			if (friend != null)
			{
				list.Add(new FacebookExchangeData(friend, m_player_resource_type));
			}
		}
		return list.ToArray();
	}

	///////////////////////////////////////////////////////////////////////////////
	// PRIVATE METHODS
	///////////////////////////////////////////////////////////////////////////////

	private void invoke_show(PlayerResourceType player_resource_type, params object[] args)
	{
		// The type is set before base.show, so it is in place while the screen starts showing and
		// fetches its data.
		m_player_resource_type = player_resource_type;
		base.show(args);
	}

	private IEnumerator request_coroutine(List<List<string>> friends)
	{
		yield return GameHelper.WAIT_FOR_SECOND;
		
		m_chunks_pending = 0;

		string message = Localization.Format(StringDefinitions.KEYS_REQUEST_PLAYER_RESOURCE[m_player_resource_type], GCFacebookManager.Instance.CurrentUser.FullName);
		// Sent as the bare resource name without "Agreement", so the receiving inbox queues a
		// reply instead of granting resources.
		string app_request_type = EnumCache.PLAYER_RESOURCE_TYPE[m_player_resource_type];

		yield return StartCoroutine(send_chunk_coroutine(friends, message, app_request_type));
		GC.Collect();

		while (m_chunks_pending > 0)
		{
			yield return null;
		}

		dismiss();
	}
	
	protected override void on_app_request_completed_listener(List<string> friend_ids, string app_request_type)
	{
		// Checked before the base decrement, so the last outstanding chunk (count 1) is still
		// recorded. Events that arrive after the timeout or a dismissal has zeroed the count are
		// not recorded.
		if (m_chunks_pending > 0)
		{
			FacebookRewardManager.update_sent_app_requests(friend_ids, app_request_type);
		}
		base.on_app_request_completed_listener(friend_ids, app_request_type);
	}
}
