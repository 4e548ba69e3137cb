using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

//==============================================================================
// FACEBOOK REWARD MANAGER
//==============================================================================
public static class FacebookRewardManager
{
  //============================================================================
  // MEMBERS
  //============================================================================
  public const string AGREEMENT = "Agreement";
  public const int CRATE_KEY_REQUEST_AMOUNT = 5;
  public const int REQUIRED_LEVEL = 7;

  /// <summary>
  /// Cache of friend ids already sent a request today, keyed by app request type; mirrors the
  /// comma-joined list in save data and is filled lazily from it.
  /// </summary>
  static Dictionary<string, List<string>> s_friend_id_requests = new Dictionary<string, List<string>>(1);
  /// <summary>
  /// Save keys are cached per request type so the format string is built once per type.
  /// </summary>
  static Dictionary<string, string> s_save_key_request_list = new Dictionary<string, string>(1);
  static Dictionary<string, string> s_save_key_request_time = new Dictionary<string, string>(1);

  const string SAVE_KEY_FACEBOOK_INVITE_COUNT = "Social::InviteCount";
  const string SAVE_KEY_FACEBOOK_INVITE_TIME = "Social::InviteTime";
  const string SAVE_KEY_FACEBOOK_REQUEST_LIST = "Social::RequestType{0}";
  const string SAVE_KEY_FACEBOOK_REQUEST_TIME = "Social::RequestTime{0}";

  const string SAVE_KEY_FACEBOOK_FRIENDS_CLAIMED = "Social::FriendsClaimed";
  const string SAVE_KEY_FACEBOOK_FRIENDS_VIEWED = "Social::FriendsViewed";

  const int INVITE_LIMIT_PER_DAY = 5;
  const int REQUEST_LIMIT_PER_DAY = 10;
  const int FRIENDS_PER_REWARD = 5;

  static RewardPlayerResource s_current_friend_reward = null;

  // CALLBACKS
  public static RewardPlayerResource LoginReward { get; set; }

  //============================================================================
  // PROPERTIES
  //============================================================================
  /// <summary>
  /// Retrieves the description displayed when this manager is not available.
  /// </summary>
  public static string DescriptionUnavailable
  {
    get
    {
      // Empty when available; otherwise the locked text is formatted with REQUIRED_LEVEL.
      return (IsAvailable) ? string.Empty : Localization.Format(StringDefinitions.KEYS_DESCRIPTION_LOCKED_FRANCHISE[LineageType.Earth], REQUIRED_LEVEL);
    }
  }

  /// <summary>
  /// Determines if this manager is available.
  /// </summary>
  public static bool IsAvailable
  {
    get
    {
      // Any one of these unlocks the manager: a logged-in session, reaching REQUIRED_LEVEL, or
      // having ever acquired a crate key, so a low-level player who already owns keys is not
      // locked out.
      return GCFacebookManager.Instance.IsLoggedIn || (PlayerManager.Level >= REQUIRED_LEVEL) || (Statistics.get_num_acquired(PlayerResourceType.CrateKey) > 0);
    }
  }

  /// <summary>
  /// The number of times the user's friends have been invited today.
  /// </summary>
  public static int NumDailyInviteSent
  {
    get
    {
      return SaveSystem.get_int(SAVE_KEY_FACEBOOK_INVITE_COUNT, 0);
    }
    private set
    {
      // Clamped so the stored count never goes below zero; setting -1 stores 0.
      SaveSystem.set_int(SAVE_KEY_FACEBOOK_INVITE_COUNT, Mathf.Max(0, value));
    }
  }

  /// <summary>
  /// The number of times the user's friends can be invited today.
  /// </summary>
  public static int NumRemainingInvites
  {
    get
    {
      // Clamped at zero so a count above the limit reads as no invites left rather than a negative
      // number.
      return Mathf.Max(0, (INVITE_LIMIT_PER_DAY - NumDailyInviteSent));
    }
  }

  /// <summary>
  /// The reward for the next FRIENDS_PER_REWARD friends; a claimed one is replaced by a new one.
  /// </summary>
  public static RewardPlayerResource CurrentFriendReward
  {
    get
    {
      if (s_current_friend_reward == null || s_current_friend_reward.IsClaimed)
      {
        s_current_friend_reward = new RewardPlayerResource(PlayerResourceType.CrateKey, CRATE_KEY_REQUEST_AMOUNT, RewardSource.Facebook);
      }
      return s_current_friend_reward;
    }
  }

  /// <summary>
  /// The number of the user's friends who play the game.
  /// </summary>
  public static int NumFriends
  {
    get
    {
      return GCFacebookManager.Instance.Friends.Count;
    }
  }

  /// <summary>
  /// The number of friends already counted toward claimed friend rewards.
  /// </summary>
  public static int NumFriendsClaimed
  {
    get
    {
      return SaveSystem.get_int(SAVE_KEY_FACEBOOK_FRIENDS_CLAIMED, 0);
    }
    private set
    {
      SaveSystem.set_int(SAVE_KEY_FACEBOOK_FRIENDS_CLAIMED, value);
    }
  }

  public static int NumFriendsRequired
  {
    get
    {
      return FRIENDS_PER_REWARD;
    }
  }

  /// <summary>
  /// The number of friends the user has seen counted in the invite popup.
  /// </summary>
  public static int NumFriendsViewed
  {
    get
    {
      return SaveSystem.get_int(SAVE_KEY_FACEBOOK_FRIENDS_VIEWED, 0);
    }
    set
    {
      SaveSystem.set_int(SAVE_KEY_FACEBOOK_FRIENDS_VIEWED, value);
    }
  }

  //============================================================================
  // ADD / REMOVE LISTENERS
  //============================================================================
  static void add_listeners()
  {
    // prevent duplicate event handlers from being added
    remove_listeners();

    // add listeners
    GCFacebookManager.on_app_invite_completed_event += on_app_invite_completed_listener;
    RewardBase.on_reward_claim_event += on_reward_claim_listener;
  }

  /// <summary>
  /// Also called from add_listeners first, so repeated setup calls leave a single subscription.
  /// </summary>
  static void remove_listeners()
  {
    // remove listeners
    GCFacebookManager.on_app_invite_completed_event -= on_app_invite_completed_listener;
    RewardBase.on_reward_claim_event -= on_reward_claim_listener;
  }

  //============================================================================
  // PUBLIC METHODS
  //============================================================================
  /// <summary>
  /// Setup.
  /// </summary>
  public static void setup()
  {
    // listen for events
    add_listeners();

    // initialize
    GCFacebookManager.Instance.initialize(false);
  }

  /// <summary>
  /// Deletes most save data used by this manager.
  /// </summary>
  [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
  public static void debug_delete_save_data()
  {
    // Removes every save key with this prefix, which covers the invite count, invite time and all
    // per-type request lists and times.
    SaveSystem.delete_matching_keys("Social::");
  }

  /// <summary>
  /// Resets requests.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
  public static void debug_reset_requests(string app_request_type)
  {
    string key = get_save_key_request_time(app_request_type);
    // Stamping the time as midnight lets the next can_send_requests call roll over and start a
    // fresh day.
    SaveSystem.set_double(key, Main.Midnight);
    clear_friend_id_request_list(app_request_type);
  }

  /// <summary>
  /// True when enough friends not yet counted toward a reward play the game.
  /// </summary>
  public static bool can_claim_friend_reward()
  {
    return (NumFriends - NumFriendsClaimed) >= NumFriendsRequired;
  }

  /// <summary>
  /// Determines if this manager can send invites.
  /// </summary>
  /// <returns>True if can invite; false otherwise.</returns>
  public static bool can_send_invites()
  {
    // currently needs to be logged in to play
    if (!GCFacebookManager.Instance.IsLoggedIn)
    {
      return false;
    }

    // determine if clock has rolled over
    if (Main.CurrentTime > SaveSystem.get_double(SAVE_KEY_FACEBOOK_INVITE_TIME))
    {
      // Stores the next midnight rather than now, so the window ends at a fixed point instead of
      // 24 hours after the first check.
      SaveSystem.set_double(SAVE_KEY_FACEBOOK_INVITE_TIME, Main.Midnight); // update time request happened
      // Must run before the limit check below, or a stale count from the previous day would still
      // block invites.
      NumDailyInviteSent = 0; // reset count for the day
    }

    // determine if at the invite limit
    return (NumRemainingInvites > 0);
  }

  /// <summary>
  /// Determines if this manager can send app requests.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  /// <returns>True if can send; false otherwise.</returns>
  public static bool can_send_requests(string app_request_type)
  {
    if (string.IsNullOrEmpty(app_request_type))
    {
      return false;
    }

    // determine if clock has rolled over
    string key = get_save_key_request_time(app_request_type);
    if (Main.CurrentTime > SaveSystem.get_double(key))
    {
      // Same rollover rule as invites, but tracked separately for each request type.
      SaveSystem.set_double(key, Main.Midnight); // update time request happened

      // reset sent requests for the day
      clear_friend_id_request_list(app_request_type);
    }

    // determine if at the invite limit
    return (get_num_requests_remaining(app_request_type) > 0);
  }

  /// <summary>
  /// Cleans up requests that error'd when deleting.
  /// </summary>
  public static void clean_up_requests()
  {
    // get requests
    List<GCFacebookRequest> requests = GCFacebookManager.Instance.Requests;
    // Nothing to delete when there are no requests, so the delete call is skipped.
    if (requests.is_null_or_empty())
    {
      return;
    }

    // find failed deletions
    List<GCFacebookRequest> failed_requests = new List<GCFacebookRequest>(requests.Count);
    for (int i = 0; i < requests.Count; ++i)
    {
      GCFacebookRequest request = requests[i];
      // A request missing its friend, friend names or type cannot be shown or rewarded, so it is
      // queued for deletion. A null entry is added to the list as well.
      if (request == null ||
          request.Friend == null ||
          string.IsNullOrEmpty(request.Friend.FullName) ||
          string.IsNullOrEmpty(request.Friend.FirstName) ||
          string.IsNullOrEmpty(request.RequestType))
      {
        failed_requests.Add(request);
        continue;
      }

      // Types may carry the AGREEMENT suffix; it is stripped before lookup so both forms map to
      // the same resource type.
      PlayerResourceType resource_type = PlayerResourceManager.get_player_resource_type(request.RequestType.Replace(AGREEMENT, string.Empty));
      if (resource_type == PlayerResourceType.Invalid)
      {
        failed_requests.Add(request);
        continue;
      }
    }

    // clean up failed requests
    GCFacebookManager.Instance.delete_app_request(failed_requests, true);
  }

  /// <summary>
  /// Gets a list of available friends for this manager.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  /// <returns>The list of available friends.</returns>
  public static List<GCFacebookFriend> get_available_friends(string app_request_type)
  {
    // get necessary save data
    List<string> sent_requests = build_friend_id_request_list(app_request_type);

    // get raw data
    List<GCFacebookFriend> friends = GCFacebookManager.Instance.Friends;

    // setup current friend state
    List<GCFacebookFriend> available_friends = new List<GCFacebookFriend>(friends.Count);
    // Sorted once so each friend is checked with a binary search instead of a linear scan.
    sent_requests.Sort();
    for (int i = 0; i < friends.Count; ++i)
    {
      // do not add the friend if they are already in this list. native FB UI prevents multiple requests of same type to same person
      string friend_id = friends[i].Id;
      if (sent_requests.BinarySearch(friend_id) >= 0)
      {
        continue;
      }

      // friend has not been queried yet, add them
      available_friends.Add(friends[i]);
    }
    return available_friends;
  }

  /// <summary>
  /// Gets the number of requests remaining for this manager.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  /// <returns>The remaining number of app requests.</returns>
  public static int get_num_requests_remaining(string app_request_type)
  {
    if (string.IsNullOrEmpty(app_request_type))
    {
      return 0;
    }

    // A type with no cached list falls back to the saved list through get_num_requests_sent.
    return Mathf.Max(0, REQUEST_LIMIT_PER_DAY - get_num_requests_sent(app_request_type));
  }

  /// <summary>
  /// Gets the number of requests sent for this manager.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  /// <returns>The number of app requests sent.</returns>
  public static int get_num_requests_sent(string app_request_type)
  {
    if (string.IsNullOrEmpty(app_request_type))
    {
      return 0;
    }

    // do we have a list already cached
    List<string> friend_ids = null;
    // A cache miss leaves friend_ids null, which triggers a rebuild from save data that also fills
    // the cache.
    s_friend_id_requests.TryGetValue(app_request_type, out friend_ids);

    // if cache miss, query friend count for selected key
    if (friend_ids == null)
    {
      friend_ids = build_friend_id_request_list(app_request_type);
    }
    return (friend_ids != null) ? friend_ids.Count : 0;
  }

  /// <summary>
  /// Gets the total number of seconds remaining from raw data.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  /// <returns>The amount of seconds.</returns>
  public static double get_seconds_remaining(string app_request_type)
  {
    string key = get_save_key_request_time(app_request_type);
    // Negative or zero once the stored midnight has passed; also the case when no time was ever
    // saved.
    return (SaveSystem.get_double(key) - Main.CurrentTime);
  }

  /// <summary>
  /// Updates data with the newly sent app requests.
  /// </summary>
  /// <param name="friend_ids">The friend ids.</param>
  /// <param name="app_request_type">The app request type.</param>
  public static void update_sent_app_requests(List<string> friend_ids, string app_request_type)
  {
    // Empty input returns early without creating a cache entry, so the type stays uncached.
    if (friend_ids == null ||
        friend_ids.Count == 0 ||
        string.IsNullOrEmpty(app_request_type))
    {
      return;
    }

    // cache off list if it does not exist
    List<string> friend_id_requests = null;
    s_friend_id_requests.TryGetValue(app_request_type, out friend_id_requests);
    // A type first seen here starts an empty list, so ids already saved but never loaded this
    // session are not merged in.
    if (friend_id_requests == null)
    {
      friend_id_requests = new List<string>(friend_ids.Count);
      s_friend_id_requests[app_request_type] = friend_id_requests;
    }

    // update cached list
    friend_id_requests.Sort();
    for (int i = 0; i < friend_ids.Count; ++i)
    {
      string id = friend_ids[i];
      if (friend_id_requests.BinarySearch(id) < 0)
      {
        friend_id_requests.Add(id);
      }
    }

    // save cached list
    SaveSystem.set_string(get_save_key_request_list(app_request_type), string.Join(",", friend_id_requests.ToArray()));
  }

  //============================================================================
  // PRIVATE METHODS
  //============================================================================
  /// <summary>
  /// Gets the friend identifier request list.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  /// <returns>The friend identifier request list.</returns>
  static List<string> build_friend_id_request_list(string app_request_type)
  {
    // Always returns a list, never null, and a null or empty type is not cached.
    List<string> friend_id_requests = new List<string>();
    if (string.IsNullOrEmpty(app_request_type))
    {
      return friend_id_requests;
    }

    string request_list = SaveSystem.get_string(get_save_key_request_list(app_request_type));
    if (!string.IsNullOrEmpty(request_list))
    {
      // Replaces any cached list for this type with the saved one.
      friend_id_requests = new List<string>(request_list.Split(','));
    }

    // cache off the value
    s_friend_id_requests[app_request_type] = friend_id_requests;
    return friend_id_requests;
  }

  /// <summary>
  /// Clears the friend identifier request list.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  static void clear_friend_id_request_list(string app_request_type)
  {
    if (string.IsNullOrEmpty(app_request_type))
    {
      return;
    }

    // clear anything there in save data
    SaveSystem.set_string(get_save_key_request_list(app_request_type), string.Empty);

    // clear anything there cached (and cache new, cleared structure)
    s_friend_id_requests[app_request_type] = new List<string>(0);
  }

  /// <summary>
  /// Gets the save key for the request list.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  /// <returns>The save key.</returns>
  static string get_save_key_request_list(string app_request_type)
  {
    if (string.IsNullOrEmpty(app_request_type))
    {
      // Null or empty types get an empty key, so callers using it read or write under that key.
      return string.Empty;
    }

    // search for cached save key
    string save_key = string.Empty;
    if (!s_save_key_request_list.TryGetValue(app_request_type, out save_key))
    {
      // this should only ever happen once
      save_key = string.Format(SAVE_KEY_FACEBOOK_REQUEST_LIST, app_request_type);
      s_save_key_request_list[app_request_type] = save_key;
    }
    return save_key;
  }

  /// <summary>
  /// Gets the save key for the request time.
  /// </summary>
  /// <param name="app_request_type">The app request type.</param>
  /// <returns>The save key.</returns>
  static string get_save_key_request_time(string app_request_type)
  {
    if (string.IsNullOrEmpty(app_request_type))
    {
      return string.Empty;
    }

    // search for cached save key
    string save_key = string.Empty;
    if (!s_save_key_request_time.TryGetValue(app_request_type, out save_key))
    {
      // this should only ever happen once
      save_key = string.Format(SAVE_KEY_FACEBOOK_REQUEST_TIME, app_request_type);
      s_save_key_request_time[app_request_type] = save_key;
    }
    return save_key;
  }

  //============================================================================
  // EVENT HANDLERS
  //============================================================================ 
  /// <summary>
  /// Called when an app invite successfully completes.
  /// </summary>
  /// <param name="friend_ids">The friend ids.</param>
  /// <param name="request_id">The request identifier.</param>
  static void on_app_invite_completed_listener(List<string> friend_ids, string request_id)
  {
    // sanity check
    if (friend_ids == null ||
        friend_ids.Count == 0 ||
        string.IsNullOrEmpty(request_id))
    {
      return;
    }

    // ignore the native invite UI calling this, since this method is also used to query reward specific friends
    // FB limits friend to a single invite via this method, so not going to duplicate the request if that happens.
    if (request_id == "AppInvite")
    {
      return;
    }

    // update number of daily invites sent
    NumDailyInviteSent += friend_ids.Count;
  }

  /// <summary>
  /// Claiming the current friend reward uses up the friends it was earned with.
  /// </summary>
  static void on_reward_claim_listener(RewardBase reward)
  {
    if (reward != null && reward == s_current_friend_reward)
    {
      NumFriendsClaimed += NumFriendsRequired;
    }
  }

  //============================================================================
  // UNIT TESTS
  //============================================================================
  static bool unit_test_DescriptionUnavailable()
  {
    // while we are logged in to FB, we bypass level restriction
    if (GCFacebookManager.Instance.IsLoggedIn)
    {
      Unit.test(string.IsNullOrEmpty(DescriptionUnavailable));
    }
    else
    {
      Unit.test(string.IsNullOrEmpty(DescriptionUnavailable));
    }
    return true;
  }

  static bool unit_test_IsAvailable()
  {
    // while we are logged in to FB, we bypass level restriction
    if (GCFacebookManager.Instance.IsLoggedIn)
    {
      Unit.test(IsAvailable);
    }
    else
    {
      // test with lower level and 0 crates
      Unit.test(!IsAvailable);

      // test with max level
      Unit.test(IsAvailable);

      // test with lower level and crates
      Unit.test(!IsAvailable);
      PlayerResourceManager.add_amount(PlayerResourceType.CrateKey, 1, PlayerResourceSource.UnitTest);
      Unit.test(IsAvailable);
    }
    return true;
  }

  static bool unit_test_NumDailyInviteSent()
  {
    Unit.test(NumDailyInviteSent == 0);

    // check lower bound
    NumDailyInviteSent = 1;
    Unit.test(NumDailyInviteSent == 1);

    // check zero
    NumDailyInviteSent = 0;
    Unit.test(NumDailyInviteSent == 0);

    // check negative
    NumDailyInviteSent = -1;
    Unit.test(NumDailyInviteSent == 0);
    return true;
  }

  static bool unit_test_NumRemainingInvites()
  {
    // check up to and including the limit
    for (int i = 0; i <= INVITE_LIMIT_PER_DAY; ++i)
    {
      NumDailyInviteSent = i;
      Unit.test(NumRemainingInvites == (INVITE_LIMIT_PER_DAY - i));
    }

    // check below 0
    NumDailyInviteSent = -1;
    Unit.test(NumRemainingInvites == INVITE_LIMIT_PER_DAY);
    return true;
  }

  static bool unit_test_setup()
  {
    // can only have one listener at a time
    Unit.test(setup);
    return true;
  }

  static bool unit_test_can_send_invites()
  {
    // invites can only be sent while logged in to FB
    if (!GCFacebookManager.Instance.IsLoggedIn)
    {
      Unit.test(!can_send_invites());
    }
    else
    {
      // test basic case
      Unit.test(can_send_invites());
      Unit.test(SaveSystem.get_double(SAVE_KEY_FACEBOOK_INVITE_TIME) == Main.Midnight);
      Unit.test(NumDailyInviteSent == 0);

      // check that we cannot send more than limit
      NumDailyInviteSent = INVITE_LIMIT_PER_DAY;
      Unit.test(!can_send_invites());

      // check enough time has passed we can send more
      SaveSystem.set_double(SAVE_KEY_FACEBOOK_INVITE_TIME, 0);
      Unit.test(can_send_invites());
      Unit.test(SaveSystem.get_double(SAVE_KEY_FACEBOOK_INVITE_TIME) == Main.Midnight);
      Unit.test(NumDailyInviteSent == 0);
    }
    return true;
  }

  static bool unit_test_can_send_requests()
  {
    // check null
    Unit.test(!can_send_requests(null));

    // check valid request type
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];
      string key = get_save_key_request_time(request_type);

      // test basic case
      Unit.test(can_send_requests(request_type));
      Unit.test(SaveSystem.get_double(key) == Main.Midnight);
      Unit.test(s_friend_id_requests[request_type].Count == 0);
    }
    return true;
  }

  static bool unit_test_clean_up_requests()
  {
    // check null
    Unit.test(clean_up_requests);
    return true;
  }

  static bool unit_test_get_available_friends()
  {
    // check null
    Unit.test(get_available_friends(null).Count == 0);

    // check valid request type
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];
      Unit.test(get_available_friends(request_type).Count == GCFacebookManager.Instance.Friends.Count);
    }
    return true;
  }

  static bool unit_test_get_num_requests_remaining()
  {
    // check null
    Unit.test(get_num_requests_remaining(null) == 0);

    // check valid request type
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];

      // test basic case
      Unit.test(get_num_requests_remaining(request_type) == REQUEST_LIMIT_PER_DAY);
      s_friend_id_requests[request_type].Add("Test");
      Unit.test(get_num_requests_remaining(request_type) == 9);
    }
    return true;
  }

  static bool unit_test_get_num_requests_sent()
  {
    // check null
    Unit.test(get_num_requests_sent(null) == 0);

    // check valid request type
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];

      // test basic case
      Unit.test(get_num_requests_sent(request_type) == 0);
      s_friend_id_requests[request_type].Add("Test");
      Unit.test(get_num_requests_sent(request_type) == 1);
    }
    return true;
  }

  static bool unit_test_get_seconds_remaining()
  {
    // check null
    Unit.test(get_seconds_remaining(null) <= 0);

    // check valid request type
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];
      string key = get_save_key_request_time(request_type);

      // test basic case
      Unit.test(get_seconds_remaining(request_type) <= 0);
      SaveSystem.set_double(key, (Main.CurrentTime + 86400d));
      Unit.test(get_seconds_remaining(request_type) == 86400d);
    }
    return true;
  }

  static bool unit_test_update_sent_app_requests()
  {
    // check null
    Unit.test(delegate { update_sent_app_requests(null, null); });

    // check valid request type
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];

      // test basic case
      update_sent_app_requests(null, request_type);
      Unit.test(!s_friend_id_requests.ContainsKey(request_type));
      List<string> ids = new List<string>();
      ids.Add("Test");
      update_sent_app_requests(ids, request_type);
      Unit.test(s_friend_id_requests.ContainsKey(request_type));
      Unit.test(s_friend_id_requests[request_type].Count == 1);
    }
    return true;
  }

  static bool unit_test_build_friend_id_request_list()
  {
    // check null
    Unit.test(delegate { build_friend_id_request_list(null); });

    // check valid request type
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];

      // test basic case
      build_friend_id_request_list(request_type);
      Unit.test(s_friend_id_requests.ContainsKey(request_type));
      Unit.test(s_friend_id_requests[request_type].Count == 0);
    }
    return true;
  }

  static bool unit_test_clear_friend_id_request_list()
  {
    // check null
    Unit.test(delegate { clear_friend_id_request_list(null); });

    // check valid request type
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];

      // test basic case
      clear_friend_id_request_list(request_type);
      Unit.test(s_friend_id_requests.ContainsKey(request_type));
      Unit.test(s_friend_id_requests[request_type].Count == 0);
    }
    return true;
  }

  static bool unit_test_get_save_key_request_list()
  {
    Unit.test(string.IsNullOrEmpty(get_save_key_request_list(null)));
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];
      Unit.test(!string.IsNullOrEmpty(get_save_key_request_list(request_type)));
    }
    return true;
  }

  static bool unit_test_get_save_key_request_time()
  {
    Unit.test(string.IsNullOrEmpty(get_save_key_request_time(null)));
    for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
    {
      PlayerResourceType resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
      string request_type = EnumCache.PLAYER_RESOURCE_TYPE[resource_type];
      Unit.test(!string.IsNullOrEmpty(get_save_key_request_time(request_type)));
    }
    return true;
  }

  static bool unit_test_on_app_invite_completed_listener()
  {
    // check null friends list
    on_app_invite_completed_listener(null, null);
    Unit.test(NumDailyInviteSent == 0);

    // check no list
    string request_id = "Test";
    on_app_invite_completed_listener(null, request_id);
    Unit.test(NumDailyInviteSent == 0);

    // check empty friends list
    List<string> friend_ids = new List<string>();
    on_app_invite_completed_listener(friend_ids, request_id);
    Unit.test(NumDailyInviteSent == 0);

    // check valid friends list
    friend_ids.Add("Test");
    on_app_invite_completed_listener(friend_ids, request_id);
    Unit.test(NumDailyInviteSent == 1);
    return true;
  }

  static void unit_test_add_listener()
  {
    // Removed before adding so repeated calls leave one subscription.
    UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
    UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
  }

  static void on_unit_test_start_listener()
  {
    // Each test run starts with no cached request lists, so counts come from save data.
    s_friend_id_requests.Clear();
  }
}
