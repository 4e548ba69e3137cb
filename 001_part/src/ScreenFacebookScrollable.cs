/*
 * Shared base for the Facebook request lists. On show it fetches rows from the subclass, tracks
 * row selection for the accept button and the select-all toggle, and sends friend id chunks as app
 * requests. m_chunks_pending counts chunks that have been sent but not answered, and each
 * completion or failure event lowers it, never below zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ScreenFacebookScrollable : ScreenScrollable
{
	/// <summary>
	/// Friend ids per app request, which is the size the subclasses use when splitting their
	/// selections.
	/// </summary>
	protected const int CHUNK_SIZE = 49;

	[SerializeField] protected UIButton m_button_accept;
	[SerializeField] protected GameObject m_display_pending;
	[SerializeField] private UILabel m_label_empty;
	[SerializeField] private UIToggle m_toggle_select_all;

	protected int m_chunks_pending = 0;

	///////////////////////////////////////////////////////////////////////////////
	// PUBLIC METHODS
	///////////////////////////////////////////////////////////////////////////////
	
	public void on_select_all_click()
	{
		// Each row is expected to be a FacebookExchangeData, as both subclasses build them.
		for (int i = 0; i < m_scrollable_base.Data.Length; i++)
		{
			FacebookExchangeData data = m_scrollable_base.Data[i] as FacebookExchangeData;
			data.IsSelected = m_toggle_select_all.value;
		}
		m_button_accept.IsAvailable = m_toggle_select_all.value;
		m_scrollable_base.refresh();
	}

	public void on_widget_toggle()
	{
		refresh_buttons();
	}
	
	///////////////////////////////////////////////////////////////////////////////
	// PROTECTED METHODS
	///////////////////////////////////////////////////////////////////////////////

	protected override void on_show_start()
	{
		base.on_show_start();

		ISortable[] data = fetch_data();
		
		SortingHelper.sort(data, SortType.Weight, false);
		m_scrollable_base.rebuild(data);
		refresh_buttons();
		
		bool empty = m_scrollable_base.Data.Length == 0;
		NGUITools.SetActive(m_display_pending, false);
		// An empty list shows the empty label and hides the select-all toggle.
		NGUITools.SetActive(m_label_empty, empty);
		NGUITools.SetActive(m_toggle_select_all, !empty);
	}
	
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		// Zeroing here ends any wait on pending chunks and keeps late events from being counted.
		m_chunks_pending = 0;
	}
	
	protected override void add_listeners()
	{
		base.add_listeners();
		GCFacebookManager.on_app_request_completed_event += on_app_request_completed_listener;
		GCFacebookManager.on_app_request_failed_event += on_app_request_failed_listener;
	}
	
	protected IEnumerator send_chunk_coroutine(List<List<string>> friends, string message, string app_request_type)
	{
		ISortable[] data = m_scrollable_base.Data;
		int index = 0;
		// Before each chunk is sent, the list is rebuilt once per frame as a window of up to 49
		// rows that starts one row later each time. For example, with 60 rows and two chunks, 49
		// frames step the window start through rows 0 to 48 and chunk 0 is sent. Then 11 frames
		// cover rows 49 to 59 and chunk 1 is sent.
		for (int j = 0; j < friends.Count; j++)
		{
			for (int i = 0; i < CHUNK_SIZE && index < data.Length; i++)
			{
				int length = Mathf.Min(CHUNK_SIZE, (data.Length - index));
				ISortable[] list = new ISortable[length];
				System.Array.Copy(data, index, list, 0, length);
				m_scrollable_base.rebuild(list);

				yield return null;
				index++;
			}
			List<string> friend_list = friends[j];
			GCFacebookManager.Instance.send_app_request(message, "Taps to Riches", app_request_type, null, friend_list);
			m_chunks_pending++;
			
			yield return null;
		}
	}
	
	protected virtual void on_app_request_completed_listener(List<string> friend_ids, string app_request_type)
	{
		if (m_chunks_pending > 0)
		{
			m_chunks_pending--;
		}
	}
	
	protected virtual void on_app_request_failed_listener(string app_request_type)
	{
		if (m_chunks_pending > 0)
		{
			m_chunks_pending--;
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	// PRIVATE METHODS
	///////////////////////////////////////////////////////////////////////////////

	private void refresh_buttons()
	{
		int count = 0;
		for (int i = 0; i < m_scrollable_base.Data.Length; i++)
		{
			FacebookExchangeData data = m_scrollable_base.Data[i] as FacebookExchangeData;
			if (data.IsSelected)
			{
				count++;
			}
		}
		m_button_accept.IsAvailable = count > 0;
		// Select-all is checked only when every row is selected. With 3 of 5 rows selected, accept
		// is available and the toggle is off.
		m_toggle_select_all.value = count == m_scrollable_base.Data.Length;
	}
}
