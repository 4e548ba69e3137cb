// Stands in for the Facebook plug-in: login signs in a local user with a few local friends; requests sent are kept, those sent to the local user (and the local friends' answers) are its inbox; each local friend asks the local user for a crate key until it is answered that day.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GCFacebookManager
{
	const string SAVE_KEY_LOGGED_IN = "GCFacebookManager::LoggedIn";
	const string SAVE_KEY_ANSWERED = "GCFacebookManager::Answered::";
	const string REQUEST_TYPE_FRIEND = "CrateKey";

	public static event Action on_login_attempt_event;
	public static event Action on_login_complete_event;
	public static event Action<string> on_login_failed_event;
	public static event Action on_logout_complete_event;
	public static event Action on_friends_loaded_event;
	public static event Action<List<GCFacebookRequest>> on_requests_loaded_event;
	public static event Action<List<string>, string> on_app_invite_completed_event;
	public static event Action<List<string>, string> on_app_request_completed_event;
	public static event Action<string> on_app_request_failed_event;

	static GCFacebookManager s_instance;

	public static GCFacebookManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GCFacebookManager();
			}
			return s_instance;
		}
	}

	public readonly GCFacebookFriend LocalUser = new GCFacebookFriend("100000000000001", "Local", "Player", DateTime.UtcNow);

	public readonly List<GCFacebookFriend> LocalFriends = new List<GCFacebookFriend>()
	{
		new GCFacebookFriend("100000000000002", "Ada", "Friend", DateTime.UtcNow.AddDays(-1)),
		new GCFacebookFriend("100000000000003", "Ben", "Friend", DateTime.UtcNow.AddDays(-5)),
		new GCFacebookFriend("100000000000004", "Cleo", "Friend", DateTime.UtcNow.AddDays(-30)),
	};

	// Every app request sent, for tests to read.
	public readonly List<GCFacebookRequest> SentRequests = new List<GCFacebookRequest>();

	readonly List<GCFacebookRequest> m_inbox = new List<GCFacebookRequest>();

	public bool IsInitialized { get; private set; }
	public bool IsLoggedIn { get; private set; }
	public GCFacebookFriend CurrentUser { get; private set; }
	public List<GCFacebookFriend> Friends { get; private set; } = new List<GCFacebookFriend>();
	public List<string> FriendIds { get; private set; } = new List<string>();

	// The requests sent to the local user and not deleted; none while logged out.
	public List<GCFacebookRequest> Requests
	{
		get { return IsLoggedIn ? m_inbox : new List<GCFacebookRequest>(0); }
	}

	public bool AreRequestsPending
	{
		get { return Requests.Count > 0; }
	}

	// A login kept from an earlier session comes back, as the SDK's saved token does.
	public void initialize(bool auto_login)
	{
		IsInitialized = true;
		if (PlayerPrefs.GetInt(SAVE_KEY_LOGGED_IN, 0) == 1)
		{
			ServiceCallbacks.later(sign_in);
		}
	}

	public void login()
	{
		if (on_login_attempt_event != null)
		{
			on_login_attempt_event();
		}
		ServiceCallbacks.later(sign_in);
	}

	public void logout()
	{
		IsLoggedIn = false;
		CurrentUser = null;
		Friends = new List<GCFacebookFriend>();
		FriendIds = new List<string>();
		PlayerPrefs.SetInt(SAVE_KEY_LOGGED_IN, 0);
		if (on_logout_complete_event != null)
		{
			on_logout_complete_event();
		}
	}

	// Pictures are blank placeholders.
	public void load_friend_picture(GCFacebookFriend friend)
	{
		friend.Picture = new Texture2D(1, 1);
		friend.PictureLoaded = true;
	}

	// The invite dialog comes back with every local friend invited.
	public void show_app_invite_request(string message, string title, string request_id)
	{
		List<string> friend_ids = new List<string>(FriendIds);
		ServiceCallbacks.later(() =>
		{
			if (on_app_invite_completed_event != null)
			{
				on_app_invite_completed_event(friend_ids, request_id);
			}
		});
	}

	public void send_app_request(string message, string title, string request_type, string data, List<string> friend_ids)
	{
		List<string> sent_ids = new List<string>(friend_ids);
		bool is_inbox_changed = false;
		foreach (string id in sent_ids)
		{
			var request = new GCFacebookRequest(CurrentUser, id, request_type);
			SentRequests.Add(request);
			if (CurrentUser != null && id == CurrentUser.Id)
			{
				m_inbox.Add(request);
				is_inbox_changed = true;
			}
			// A local friend answers a request for something by sending its agreement back.
			GCFacebookFriend friend = LocalFriends.Find(local => local.Id == id);
			if (friend != null && CurrentUser != null && !request_type.StartsWith("Agreement"))
			{
				m_inbox.Add(new GCFacebookRequest(friend, CurrentUser.Id, "Agreement" + request_type));
				is_inbox_changed = true;
			}
		}
		ServiceCallbacks.later(() =>
		{
			if (on_app_request_completed_event != null)
			{
				on_app_request_completed_event(sent_ids, request_type);
			}
			if (is_inbox_changed)
			{
				requests_loaded();
			}
		});
	}

	public void delete_app_request(List<GCFacebookRequest> requests, bool is_clean_up)
	{
		foreach (GCFacebookRequest request in requests)
		{
			if (request.RequestType == REQUEST_TYPE_FRIEND && LocalFriends.Contains(request.Friend))
			{
				PlayerPrefs.SetString(SAVE_KEY_ANSWERED + request.Friend.Id, today());
			}
		}
		// The inbox is told again only when something left it (the game cleans up with empty lists).
		if (m_inbox.RemoveAll(requests.Contains) > 0)
		{
			ServiceCallbacks.later(requests_loaded);
		}
	}

	void sign_in()
	{
		if (IsLoggedIn)
		{
			return;
		}
		IsLoggedIn = true;
		CurrentUser = LocalUser;
		Friends = new List<GCFacebookFriend>(LocalFriends);
		FriendIds = Friends.ConvertAll(friend => friend.Id);
		PlayerPrefs.SetInt(SAVE_KEY_LOGGED_IN, 1);
		foreach (GCFacebookFriend friend in LocalFriends)
		{
			if (PlayerPrefs.GetString(SAVE_KEY_ANSWERED + friend.Id, string.Empty) != today() && !m_inbox.Exists(request => request.Friend == friend && request.RequestType == REQUEST_TYPE_FRIEND))
			{
				m_inbox.Add(new GCFacebookRequest(friend, LocalUser.Id, REQUEST_TYPE_FRIEND));
			}
		}
		if (on_login_complete_event != null)
		{
			on_login_complete_event();
		}
		if (on_friends_loaded_event != null)
		{
			on_friends_loaded_event();
		}
		requests_loaded();
	}

	static string today()
	{
		return DateTime.UtcNow.ToString("yyyy-MM-dd");
	}

	void requests_loaded()
	{
		if (on_requests_loaded_event != null)
		{
			on_requests_loaded_event(Requests);
		}
	}
}
