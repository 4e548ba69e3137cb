/*
 * Popup for Facebook friend invites that shows progress toward the current friend reward and
 * either a claim button or an invite button. refresh runs each time the popup starts showing. The
 * invite click checks connectivity, login and the invite limit in turn, shows a different popup
 * for the first check that fails, and otherwise opens the invite request.
 */
using UnityEngine;

public class PopupFacebookInvite : PopupBase
{
  [SerializeField] private UIButton m_button_claim;
  [SerializeField] private UIButton m_button_invite;
  [SerializeField] private UILabel m_label_description;
  [SerializeField] private UILabel m_label_progress;
  [SerializeField] private UISprite m_sprite_progress;
  [SerializeField] private WidgetPlayerResourceDelta m_widget_player_resource;

  public void on_claim_click() => PopupManager.handle_reward(FacebookRewardManager.CurrentFriendReward, false, UIShowSource.PopupFacebookInviteButtonCollect);

  public void on_facebook_invite_click()
  {
    if (!NetworkStateManager.isConnected)
    {
      PopupManager.show<PopupNoInternet>(UIShowSource.PopupFacebookInviteButtonInvite);
      return;
    }
    if (!GCFacebookManager.Instance.IsLoggedIn)
    {
      PopupManager.show<PopupFacebookInfo>(UIShowSource.PopupFacebookInviteButtonInvite);
      return;
    }
    if (!FacebookRewardManager.can_send_invites())
    {
      PopupManager.show<PopupFacebookLimitReached>(true, UIShowSource.PopupFacebookInviteButtonInvite);
      return;
    }
    GCFacebookManager.Instance.show_app_invite_request(Localization.Get("DESCRIPTION_FACEBOOK_APP_INVITE"), Localization.Get("TITLE_FACEBOOK_APP_INVITE"), "AppInvite");
  }

  protected override void on_show_start()
  {
    base.on_show_start();
    refresh();
  }

  private void refresh()
  {
    NGUITools.SetActive(m_button_claim, FacebookRewardManager.can_claim_friend_reward());
    // The invite button is shown exactly when the claim button is hidden; it reads activeSelf, so
    // the line above must run first.
    NGUITools.SetActive(m_button_invite, !m_button_claim.gameObject.activeSelf);
    var num_friends_not_claimed = FacebookRewardManager.NumFriends - FacebookRewardManager.NumFriendsClaimed;
    var player_resource_delta = FacebookRewardManager.CurrentFriendReward.PlayerResourceDelta;
    if (player_resource_delta == null)
    {
      UIHelper.set_value(m_label_progress, string.Empty);
      UIHelper.set_value(m_label_description, string.Empty);
      m_sprite_progress.fillAmount = 1f;
    }
    else
    {
      var num_friends_required = FacebookRewardManager.NumFriendsRequired;
      // Progress is capped at the requirement. Example: with 5 required, 7 unclaimed friends show
      // 5/5 and the earned text, while 3 unclaimed show 3/5, fill 0.6 and 2 more to invite.
      var num_friends = Mathf.Min(num_friends_not_claimed, num_friends_required);
      UIHelper.set_value(m_label_progress, $"{num_friends}/{num_friends_required}");
      // A zero requirement shows an empty bar instead of dividing by zero.
      m_sprite_progress.fillAmount = num_friends_required > 0 ? num_friends / (float) num_friends_required : 0;
      if (num_friends == num_friends_required)
        UIHelper.set_loc(m_label_description, "DESCRIPTION_EARNED_PLURAL", StringDefinitions.build_string(player_resource_delta));
      else
        UIHelper.set_loc(m_label_description, "DESCRIPTION_FACEBOOK_INVITE_TO_EARN", StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[player_resource_delta.PlayerResourceType], num_friends_required - num_friends);
      // Stores the claimed count plus the count displayed here.
      FacebookRewardManager.NumFriendsViewed = FacebookRewardManager.NumFriendsClaimed + num_friends;
    }
    // Runs in both branches, so a null delta is passed to the widget as well.
    m_widget_player_resource.populate(player_resource_delta);
  }
}
