/*
 * Base behaviour for NGUI popups, screens and tutorials: it tracks whether an instance is showing,
 * being dismissed or tombstoned, and shares a per-type table of the last show and dismiss times.
 * show goes through invoke_show, which activates the object and calls on_show_start; dismiss goes
 * through on_dismiss_start to on_dismiss_complete, and revert_states finally hides the object.
 * Input blocking is reference counted by requester GameObjects: the first request turns every
 * child UIButton unavailable and the last release restores each button's earlier state. Subclasses
 * supply countdown values through fetch_seconds and react through the virtual hooks, while Awake
 * and OnDestroy subscribe and unsubscribe the global listeners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public abstract class UIBase : MonoBehaviour
{
	//************************************************-
	// Properties
	//-***********************************************-
	public UIShowSource ShowSource { get; private set; }
    public bool IsShowing { get; private set; }
    public bool IsTombstoned { get; private set; }

    /// <summary>
    /// Built lazily on first read from GetType().ToString() and cached in m_class_name, so later
    /// reads reuse the same string.
    /// </summary>
    public string ClassName
    {
        get
		{
            if (m_class_name == null)
			{
                m_class_name = GetType().ToString();
            }
            return m_class_name;
        }
    }

	[SerializeField]
	protected bool m_pull_currency_premium;
	[SerializeField]
	protected bool m_pull_currency_soft;

    public bool PullCurrencyPremium
	{
        get { return m_pull_currency_premium; }
    }

    public bool PullCurrencySoft
	{
        get { return m_pull_currency_soft; }
    }

    /// <summary>
    /// Prunes destroyed or inactive requesters before counting. A UI that is not showing always
    /// reports input as disabled, even with no requests recorded.
    /// </summary>
    public bool IsInputDisabled
	{
        get
		{
			validate_disable_input_requests();
            return (m_disable_input_requests.Count > 0 || !IsShowing);
        }
    }

	//-***********************************************-

	//****************************************************
	// Fields Primary
	//-***************************************************
	[SerializeField]
	protected UILabel m_label_timer;
	[SerializeField]
	protected UITweener[] m_show_tweens;

	/// <summary>
	/// Filled lazily by toggle_all_buttons_available and left null until that first runs;
	/// revert_states relies on this to skip restoring buttons that were never toggled.
	/// </summary>
	UIButton[] m_buttons;

	string m_class_name;

	protected Coroutine m_coroutine_timer;
	/// <summary>
	/// Set by dismiss and cleared by revert_states; while it is set, invoke_show refuses to show
	/// and a second dismiss does nothing.
	/// </summary>
	bool m_dismiss_in_progress;
	/// <summary>
	/// Each requester appears at most once. Buttons are toggled only when the count moves between
	/// zero and one, so releases must match the distinct requesters, not the number of calls.
	/// </summary>
	protected List<GameObject> m_disable_input_requests = new List<GameObject>();
	UIDragScrollView[] m_drag_scroll_view;

	protected ParticleSystem[] m_particle_systems;

	/// <summary>
	/// Remaining countdown in seconds, set by subclasses in fetch_seconds and reduced by
	/// timer_coroutine.
	/// </summary>
	protected double m_seconds;

    /// <summary>
    /// Keyed by the concrete type, by the category base type and by UIBase itself, so a query can
    /// target one UI or a whole category.
    /// </summary>
    static Dictionary<Type, float> s_time_dismiss = new Dictionary<Type, float>();
    static Dictionary<Type, float> s_time_show = new Dictionary<Type, float>();

	protected WidgetUnavailableInfo m_widget_unavailable_info;

	//-***************************************************

	//****************************************************
	// Events
	//-***************************************************
    public static event Action<UIBase> on_iron_source_clicked_event = null;
    public static event Action<UIBase> on_tapjoy_clicked_event = null;
    public static event Action<UIBase> on_watch_video_clicked_event = null;
    //-***************************************************

    //****************************************************
    // Methods Public Static
    //-***************************************************
    public static float get_time_show<T>() where T : UIBase
	{
        float time;
        // TryGetValue leaves time at 0 when the type has never been shown, so 0 means "never"
        // rather than an actual timestamp.
        s_time_show.TryGetValue(typeof(T), out time);
        return time;
    }

    public static float get_time_dismiss<T>() where T : UIBase
    {
        float time;
        s_time_dismiss.TryGetValue(typeof(T), out time);
        return time;
    }

    /// <summary>
    /// Because of the Conditional attributes, calls to this method are removed at compile time
    /// unless UNITY_EDITOR or DEBUG is defined where it is called.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public static void debug_set_time_dismiss<T>(float time) where T : UIBase
    {
        s_time_dismiss[typeof(T)] = time;
    }
    //-***************************************************
	
	//****************************************************
	// Methods Public
	//-***************************************************
    public void dismiss()
    {
        // An instance that is neither showing nor tombstoned is already hidden. It is only reset
        // again when no dismissal is pending, so a second dismiss during a running dismissal does
        // nothing.
        if (false == IsShowing && false == IsTombstoned)
        {
            if (false == m_dismiss_in_progress)
            {
                revert_states();
            }
            return;
        }
        IsShowing = false;
        ShowSource = UIShowSource.Untracked;

        // Only the first matching category is recorded. For example, a popup subclass dismissed at
        // Time.time 12.5 writes 12.5 under PopupBase, UIBase and its own concrete type.
        switch (this)
        {
            case PopupBase popup:
                s_time_dismiss[typeof(PopupBase)] = Time.time;
                break;
            case ScreenBase screen:
                s_time_dismiss[typeof(ScreenBase)] = Time.time;
                break;
            case TutorialBase tutorial:
                s_time_dismiss[typeof(TutorialBase)] = Time.time;
                break;
        }
        s_time_dismiss[typeof(UIBase)] = Time.time;
        s_time_dismiss[GetType()] = Time.time;

        // The info widget belongs to this UI, so it is returned to the pool before the dismissal
        // starts.
        if (m_widget_unavailable_info != null)
        {
            m_widget_unavailable_info.return_to_pool();
            m_widget_unavailable_info = null;
        }

        // Set before the hook runs, so an override that completes synchronously still clears it
        // through revert_states.
        m_dismiss_in_progress = true;
        on_dismiss_start();
    }

    /// <summary>
    /// Hides the UI at once without a dismissal animation and marks it tombstoned. ShowSource is
    /// kept, so a later untracked show restores the previous source.
    /// </summary>
    public void tombstone()
    {
        if (false == IsShowing)
        {
            return;
        }
        IsShowing = false;
        IsTombstoned = true;
        revert_states();
        on_tombstone();
    }

    public virtual void show(params object[] args)
    {
        // The show source is taken from the variadic args, with Untracked as the default when none
        // is given.
        invoke_show(GameHelperTycoon.get_enum<UIShowSource>(args, UIShowSource.Untracked));
    }

    /// <summary>
    /// Refuses while any live input request remains. It returns true once dismiss has been called,
    /// even when dismiss itself had nothing to do.
    /// </summary>
    public virtual bool navigate_backwards()
    {
		validate_disable_input_requests();
        if (m_disable_input_requests.Count > 0)
        {
            return false;
        }
        dismiss();
        return true;
    }

    public virtual void on_dismiss_click()
    {
        dismiss();
    }

    public virtual void on_game_social_click()
    {
        // Checks run in order: offline shows an error, an existing login opens the popup directly,
        // and only otherwise is a login attempted.
        if ( NetworkStateManager.isConnected == false )
        {
          PopupManager.show<PopupGenericMessage>( Localization.Get( "TITLE_ERROR" ), Localization.Get( "ERROR_NO_INTERNET" ) );
          return;
        }

        if (GameSocialManager.IsLoggedIn)
        {
            PopupManager.show<PopupGameSocial>(UIShowSource.UIBaseButtonGameSocial);
            return;
        }

        try
        {
            // Input is blocked and both listeners are subscribed before login is called, so a
            // completion raised synchronously inside login is still handled.
            disable_input(this);
            GameSocialManager.on_login_complete_event += on_game_social_login_complete_listener;
            GameSocialManager.on_login_failed_event += on_game_social_login_failed_listener;
            GameSocialManager.login();
        }
        catch (Exception)
        {
            // A throwing login takes the same path as a failed one: it releases input,
            // unsubscribes and shows the error.
            on_game_social_login_failed_listener();
        }

        // This release runs whether or not either login event fired. If input was already
        // released, enable_input only validates the request list.
        GameHelper.wait_to_call(this, () =>
        {
            enable_input(this);
        }, 20.00f);
    }

    public void on_add_keys_click(UIShowSource source)
    {
        // The current UI is dismissed before the shop screen is shown with the one-key crate
        // variant and the caller's source.
        dismiss();
        ScreenManager.show<ScreenShop>( ProductShop.ProductVariantShop.CrateKeyOne, source );
    }

    public void on_facebook_connect_click()
    {
      // Returns without feedback while gameplay automation is active or while the Facebook manager
      // is not yet initialized.
      if ( GameplayAutomation.IsActive == true )
        return;

      if ( NetworkStateManager.isConnected == false )
      {
        PopupManager.show<PopupNoInternet>( UIShowSource.UIBaseButtonFacebookConnect );
        return;
      }

      if ( GCFacebookManager.Instance.IsInitialized == false )
      {
        return;
      }

      PopupManager.show<PopupFacebookConnecting>( UIShowSource.UIBaseButtonFacebookConnect );
    }

    public void on_facebook_inbox_click()
    {
      if ( NetworkStateManager.isConnected == false )
      {
        PopupManager.show<PopupNoInternet>( UIShowSource.UIBaseButtonFacebookInbox );
        return;
      }

      if ( GCFacebookManager.Instance.IsLoggedIn == true )
      {
        ScreenManager.show<ScreenFacebookInbox>( UIShowSource.UIBaseButtonFacebookInbox );
      }
      else
      {
        PopupManager.show<PopupFacebookInfo>( UIShowSource.UIBaseButtonFacebookInbox );
      }
    }

    public virtual void on_iron_source_click()
    {
	    // The redirect is requested first and then the static event is raised with this instance;
	    // the events are shared by every UIBase.
	    UIManager.incent_redirect(this, IncentType.IronSource);
        if (UIBase.on_iron_source_clicked_event != null)
        {
            UIBase.on_iron_source_clicked_event(this);
        }
    }

    public virtual void on_tapjoy_click()
    {
	    UIManager.incent_redirect(this, IncentType.Tapjoy);
        if (UIBase.on_tapjoy_clicked_event != null)
        {
            UIBase.on_tapjoy_clicked_event(this);
        }
    }

	public virtual void on_watch_video_click()
	{
		UIManager.incent_redirect(this, IncentType.VideoProvider);
		if (UIBase.on_watch_video_clicked_event != null)
		{
			UIBase.on_watch_video_clicked_event(this);
		}
	}

    /// <summary>
    /// Checks connectivity, then login, then the request limit for the resource type; each failed
    /// check shows its own popup instead of the request screen.
    /// </summary>
    public void show_facebook_request( PlayerResourceType player_resource_type )
    {
      if ( NetworkStateManager.isConnected == false )
      {
        PopupManager.show<PopupNoInternet>( UIShowSource.UIBaseButtonFacebookRequest );
        return;
      }

      if ( GCFacebookManager.Instance.IsLoggedIn == false )
      {
        PopupManager.show<PopupFacebookInfo>( UIShowSource.UIBaseButtonFacebookRequest );
        return;
      }

      if ( FacebookRewardManager.can_send_requests( EnumCache.PLAYER_RESOURCE_TYPE[ player_resource_type ] ) == true )
      {
        ScreenManager.show<ScreenFacebookRequest>( player_resource_type, UIShowSource.UIBaseButtonFacebookRequest );
      }
      else
      {
        PopupManager.show<PopupFacebookLimitReached>( false, UIShowSource.UIBaseButtonFacebookRequest );
      }
    }

	public void show_widget_unavailable_info( Transform anchor,	string text, Transform parent = null )
	{
        show_widget_unavailable_info<WidgetUnavailableInfo>(anchor, text, parent);
	}

	/// <summary>
	/// Keeps at most one info widget per UI. A widget of a different concrete type is pooled at
	/// once, a widget on the same anchor is kept unchanged (its text is not updated), and any other
	/// widget is hidden before a new one replaces it.
	/// </summary>
	public void show_widget_unavailable_info<T>(Transform anchor, string text, Transform parent = null) where T : WidgetUnavailableInfo
	{
		if (m_widget_unavailable_info != null && m_widget_unavailable_info.GetType() != typeof(T))
		{
			m_widget_unavailable_info.return_to_pool();
			m_widget_unavailable_info = null;
		}

		if (m_widget_unavailable_info != null)
		{
            if (m_widget_unavailable_info.Anchor == anchor)
            {
                return;
            }
            // Once the field is overwritten below, the hidden widget's completion callback no
            // longer matches m_widget_unavailable_info, so it is only returned to the pool.
            m_widget_unavailable_info.hide();
		}
		// With no parent given, the widget is created under the anchor itself.
		if (parent == null)
		{
            parent = anchor;
        }
		m_widget_unavailable_info = (WidgetUnavailableInfo)ResourceManager.create<T>( UIPrefabReferences.get_resource_id<T>(), parent, true );
        m_widget_unavailable_info.show(anchor, text, on_widget_unavailable_info_hide_complete );
	}
    //-***************************************************

    //****************************************************
    // Incent
    //-***************************************************
    public virtual bool on_incent_complete(int points = 0)
    {
        return false;
    }
    //-***************************************************

    //****************************************************
    // Methods Protected
    //-***************************************************
    public void validate_disable_input_requests()
    {
		if (m_disable_input_requests.Count == 0)
		{
            return;
        }
        // The first pass drops destroyed requesters (Unity's null comparison), so the second pass
        // can safely read activeInHierarchy. A requester that has been deactivated silently stops
        // blocking input.
        m_disable_input_requests.RemoveAll(delegate (GameObject x)
        {
            return x == null;
        });
        m_disable_input_requests.RemoveAll(delegate (GameObject x)
        {
            return x.activeInHierarchy == false;
        });
		// Reached only when the list was non-empty on entry, so buttons are restored exactly when
		// pruning empties it.
		if (m_disable_input_requests.Count == 0)
		{
            toggle_all_buttons_available(true);
            toggle_additional_input(true);
        }
    }

	public void disable_input( MonoBehaviour requester )
	{
        if (requester != null)
        {
            disable_input(requester.gameObject);
        }
	}

    public void disable_input(GameObject requester)
    {
        // Requests are ignored while this UI's own object is inactive, because revert_states
        // clears the list on hide anyway.
        if (requester == null || gameObject.activeSelf == false)
        {
            return;
        }

        if (m_disable_input_requests.Contains(requester))
        {
			return;
		}

        m_disable_input_requests.Add(requester);

        // Only the first request stores each button's previous state; later requests must not
        // overwrite WasAvailable with the already-forced false.
        if (m_disable_input_requests.Count == 1)
        {
            toggle_all_buttons_available(false);
            toggle_additional_input(false);
        }
    }

	public void enable_input( MonoBehaviour requester )
    {
		if (requester != null)
		{
			enable_input(requester.gameObject);
		}
		else
		{
			validate_disable_input_requests();
		}
    }

    public void enable_input(GameObject requester)
    {
        // A release from an unknown or null requester still prunes stale entries, which can
        // re-enable input if only dead requesters were left.
        if (requester == null || gameObject.activeSelf == false || m_disable_input_requests.Contains(requester) == false)
        {
            validate_disable_input_requests();
            return;
        }

        m_disable_input_requests.Remove(requester);

        if (m_disable_input_requests.Count == 0)
        {
            toggle_all_buttons_available(true);
            toggle_additional_input(true);
        }
    }

    public void enable_input( MonoBehaviour requester, float delay )
	{
		if (requester != null)
		{
			enable_input(requester.gameObject, delay);
		}
		else
		{
            validate_disable_input_requests();
        }
    }

    /// <summary>
    /// The requester is captured by the closure. If it has been destroyed by the time the call
    /// runs, the null branch of enable_input validates the list instead.
    /// </summary>
    public void enable_input(GameObject requester, float delay)
    {
        UIManager.ui_delayed_call( () =>
        {
            enable_input(requester);
        }, delay );
    }

    public void set_scrolling_enabled(bool value)
    {
        if (m_drag_scroll_view == null)
        {
            // Cached on first use, including inactive children, so later calls do not find new
            // drag views added afterwards.
            m_drag_scroll_view = GetComponentsInChildren<UIDragScrollView>(true);
        }
        m_drag_scroll_view.set_enabled(value);
    }

	protected virtual void toggle_additional_input( bool available )
	{
    }

    protected virtual void on_show_start()
    {
		// on_show_tweens_complete is scheduled for the returned tween's duration plus 0.01
		// seconds, while on_show_complete goes through wait_to_call without a delay argument.
		UITweener tween = UIHelper.play( m_show_tweens );
        GameHelper.wait_to_call(this, on_show_tweens_complete, UIHelper.get_duration( tween ) + 0.01f);
        GameHelper.wait_to_call(this, on_show_complete);
    }

	protected virtual void on_dismiss_start()
	{
        // A tombstoned instance was already deactivated by revert_states, so completion is handed
        // to UIManager.ui_delayed_call instead of wait_to_call on this object.
        if (IsTombstoned)
        {
            UIManager.ui_delayed_call(on_dismiss_complete);
        }
        else
        {
			GameHelper.wait_to_call( this, on_dismiss_complete );
        }
	}

    protected virtual void on_show_complete()
    {
    }

	protected virtual void on_show_tweens_complete()
	{
		for (int i = 0, imax = m_show_tweens.Length; i < imax; ++i)
		{
			UITweener tween = m_show_tweens[i];
            if (tween == null)
            {
                continue;
            }
            // fix issue where timer could be oddly set to a different position after tween ends on some resolutions (eg: showing reward crate gets hidden in the middle of the screen)
            Transform tween_transform = tween.transform;
            GameHelper.reset_locals(tween_transform);
            // DontRequireReceiver prevents errors for children that have no MarkAsChanged method.
            tween_transform.BroadcastMessage("MarkAsChanged", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Clears both flags and then hides through revert_states, which also clears
    /// m_dismiss_in_progress so the UI can be shown again.
    /// </summary>
    protected virtual void on_dismiss_complete()
    {
        IsShowing = false;
        IsTombstoned = false;
        revert_states();
    }

    protected virtual void add_listeners()
    {
        // Removing first keeps repeated calls from subscribing the same handlers twice.
        remove_listeners();

        AdSystem.OnInterstitialDismissedEvent += on_interstitial_dismissed_listener;
        AdSystem.OnInterstitialDisplayedEvent += on_interstitial_displayed_listener;
        Main.on_game_unpause_event += on_game_unpause_listener;
        SaveSystem.on_load_game_state_finished_event += on_load_game_state_finished_listener;
    }

    protected virtual void remove_listeners()
    {
        AdSystem.OnInterstitialDismissedEvent -= on_interstitial_dismissed_listener;
        AdSystem.OnInterstitialDisplayedEvent -= on_interstitial_displayed_listener;
        Main.on_game_unpause_event -= on_game_unpause_listener;
        SaveSystem.on_load_game_state_finished_event -= on_load_game_state_finished_listener;
    }

    protected virtual void fetch_seconds()
    {
    }

    protected virtual void on_timer_changed()
    {
    }

	/// <summary>
	/// Overrides should call the base version so the coroutine handle and remaining seconds are
	/// reset.
	/// </summary>
	protected virtual void on_timer_complete()
	{
        m_coroutine_timer = null;
		m_seconds = 0;
    }

    protected virtual void on_tombstone()
    {
    }

    /// <summary>
    /// Restarts from scratch: the old coroutine is stopped, the subclass refreshes m_seconds, and
    /// nothing starts unless the UI is showing with a positive count.
    /// </summary>
    protected void start_timer()
    {
        stop_timer();
        fetch_seconds();
        if (IsShowing == false || m_seconds <= 0)
        {
            return;
        }
        // The coroutine handle is written back through ref, so stop_timer can cancel it later.
        GameHelperTycoon.start_coroutine( this, timer_coroutine(), ref m_coroutine_timer );
    }

    IEnumerator timer_coroutine()
    {
        yield return null;

		if ( m_label_timer == null )
		{
			yield return UIManager.WAIT_FOR_TIMER;
        }

        NGUITools.SetActive(m_label_timer, true);
        fetch_seconds();
        // Each pass subtracts 0.5. Starting from 1.0, the label shows 0.5 and then 0, after which
        // fetch_seconds runs again; a positive new value continues the countdown, and otherwise
        // the loop ends.
        while (m_seconds > 0)
        {
            m_seconds -= 0.5;
            UIHelper.set_timer( m_label_timer, m_seconds );
            on_timer_changed();
            yield return UIManager.WAIT_FOR_TIMER;
            if (m_seconds <= 0)
            {
                fetch_seconds();
            }
		}

        // The label is hidden and one more timer wait passes before on_timer_complete runs.
        NGUITools.SetActive(m_label_timer, false);
        yield return UIManager.WAIT_FOR_TIMER;

		on_timer_complete();
    }
    //-***************************************************

    //****************************************************
    // Methods Private
    //-***************************************************
    void invoke_show(UIShowSource source)
    {
		// A repeat show while visible, or a show during a pending dismissal, is ignored rather
		// than restarting the show.
		if (IsShowing || m_dismiss_in_progress)
		{
			return;
		}
        NGUITools.SetActive(gameObject, true);

		// An untracked re-show of a tombstoned UI keeps the source it had before it was
		// tombstoned; every other show overwrites it.
		if (source != UIShowSource.Untracked || false == IsTombstoned)
		{
			ShowSource = source;
		}
		IsShowing = true;
		IsTombstoned = false;

        switch (this)
        {
            case PopupBase popup:
                s_time_show[typeof(PopupBase)] = Time.time;
                break;
            case ScreenBase screen:
                s_time_show[typeof(ScreenBase)] = Time.time;
                break;
            case TutorialBase tutorial:
                s_time_show[typeof(TutorialBase)] = Time.time;
                break;
        }
        s_time_show[typeof(UIBase)] = Time.time;
        s_time_show[GetType()] = Time.time;

		on_show_start();
    }

	/// <summary>
	/// Common teardown for dismissal and tombstoning: it stops the countdown, drops all input
	/// requests, restores buttons and deactivates the object.
	/// </summary>
	void revert_states()
	{
        stop_timer();

        m_dismiss_in_progress = false;

        if (m_disable_input_requests != null)
		{
			m_disable_input_requests.Clear();
		}

        // Buttons are restored only when the cache exists, that is, when
        // toggle_all_buttons_available has run at least once.
        if (m_buttons != null)
        {
            toggle_all_buttons_available(true);
            toggle_additional_input(true);
        }
        NGUITools.SetActive(gameObject, false);
    }

    void stop_timer()
    {
        // Stops the coroutine through the stored handle. The label is also set to 0 so a stale
        // value is not left on screen.
        GameHelperTycoon.stop_coroutine( this, ref m_coroutine_timer );
        m_seconds = 0;
        UIHelper.set_timer( m_label_timer, 0 );
    }

	void toggle_all_buttons_available(bool available)
	{
		// The button cache is rebuilt when it is null or empty, including inactive children.
		if (GameHelperTycoon.is_null_empty(m_buttons))
		{
			m_buttons = GetComponentsInChildren<UIButton>(true);
		}
		foreach (UIButton button in m_buttons)
		{
			if (button == null)
			{
				continue;
			}
			if (available)
			{
                // Restores the state saved when input was blocked. For example, a button that was
                // already unavailable before the first request stays unavailable after the last
                // release; only buttons with no saved state default to available.
                button.IsAvailable = (button.WasAvailable.HasValue) ? button.WasAvailable.Value : available;

                button.WasAvailable = null;
                button.DisableRequests = null;
            }
			else
			{
                // Buttons share a reference to the live request list rather than a copy.
                button.DisableRequests = m_disable_input_requests;
                button.WasAvailable = button.IsAvailable;
                button.IsAvailable = false;
			}
		}
	}
    //-***************************************************

    //****************************************************
    // Event Listeners
    //-***************************************************
    protected void on_widget_unavailable_info_hide_complete(WidgetUnavailableInfo widget)
	{
		// Clears the field only for the current widget, since a replaced widget can finish hiding
		// after a new one is assigned; the finished widget is pooled in every case.
		if (widget == m_widget_unavailable_info)
		{
			m_widget_unavailable_info = null;
		}
        widget.return_to_pool();
    }

    protected void on_interstitial_displayed_listener(string provider, string placement_alias)
	{
		// Providers whose name contains "InternalInterstitial" do not block input.
		if (provider.Contains("InternalInterstitial"))
		{
			return;
		}
        // The requester is this object, so overlapping interstitials count as one request and a
        // single dismissal releases them.
        disable_input(this);
    }

    protected void on_interstitial_dismissed_listener(string provider, string placement_alias)
	{
        enable_input(this);
    }

	protected virtual void on_game_social_login_complete_listener()
	{
        enable_input(this);

        GameSocialManager.on_login_complete_event -= on_game_social_login_complete_listener;
        GameSocialManager.on_login_failed_event -= on_game_social_login_failed_listener;

        PopupManager.show<PopupGameSocial>(UIShowSource.UIBaseButtonGameSocial);
    }

    protected virtual void on_game_social_login_failed_listener()
    {
        enable_input(this);

        GameSocialManager.on_login_complete_event -= on_game_social_login_complete_listener;
        GameSocialManager.on_login_failed_event -= on_game_social_login_failed_listener;

      PopupManager.show<PopupGenericMessage>( Localization.Get( "TITLE_ERROR" ), Localization.Get( "ERROR_GOOGLE_PLAY_CANNOT_LOGIN" ) );
    }

    protected virtual void on_game_unpause_listener()
    {
        // Refreshes m_seconds after an unpause so a running countdown continues from the value the
        // subclass supplies.
        if (IsShowing)
        {
            fetch_seconds();
        }
    }

    protected virtual void on_load_game_state_finished_listener()
    {
    }
    //-***************************************************
	
	//****************************************************
	// Callbacks U3D
	//-***************************************************
	protected virtual void OnDestroy()
	{
        // Pairs with add_listeners in Awake so the static events do not keep references to
        // destroyed instances.
        remove_listeners();
	}

	protected virtual void Awake()
    {
        ShowSource = UIShowSource.Untracked;
        // Collected once, including inactive children, for subclasses to use.
        m_particle_systems = GetComponentsInChildren<ParticleSystem>(true);
        add_listeners();
    }
	//-***************************************************
}
