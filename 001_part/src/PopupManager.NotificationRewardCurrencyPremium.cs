/*
 * Grants a premium currency reward whose amount comes from an AB variable, shown once per
 * IsPending request. Collecting adds the currency, plays fly-offs from the reward label with input
 * disabled, and dismisses when they finish.
 */
using UnityEngine;

//--------------------------------------------------------------------------
public class PopupNotificationRewardCurrencyPremium : PopupBase
{
   [SerializeField] UILabel m_label_description;
   [SerializeField] UILabel m_label_reward;

   //-----------------------------------------------------------------------
   public static bool IsPending
   {
      get; set;
   }

   //-----------------------------------------------------------------------
   public static bool show_if_pending(UIShowSource source)
   {
      if(!IsPending)
      {
         return false;
      }

      PopupManager.show<PopupNotificationRewardCurrencyPremium>(source);
      IsPending = false;
      return true;
   }

	//------------------------------------------------------------------------------
	public override bool navigate_backwards()
	{
		// Back acts like collect, but it is refused while any input-disable request is active, so
		// a second back press during the fly-offs cannot grant the reward twice.
		validate_disable_input_requests();
		if(m_disable_input_requests.Count > 0)
		{
			return false;
		}

		on_collect_click();
		return true;
	}

	//-----------------------------------------------------------------------
	public void on_collect_click()
   {
      disable_input(this);
      PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, ABVariables.NOTIFICATIONS_CHURN_RETURN_CURRENCY_PREMIUM_REWARD.Value, PlayerResourceSource.Tutorial);

      // The wait time comes from the fly-off call, so the dismiss lines up with the animation.
      float ret_fly_off_timer = FlyoffManager.show_player_resource_flyoffs(this, PlayerResourceType.CurrencyPremium, ABVariables.NOTIFICATIONS_CHURN_RETURN_CURRENCY_PREMIUM_REWARD.Value, 0.0f, m_label_reward.transform);
      GameHelper.wait_to_call(this, on_flyoffs_complete, ret_fly_off_timer);
   }

   //-----------------------------------------------------------------------
   protected override void on_show_start()
   {
      base.on_show_start();

      UIHelper.set_value(m_label_reward, PlayerResourceType.CurrencyPremium, ABVariables.NOTIFICATIONS_CHURN_RETURN_CURRENCY_PREMIUM_REWARD.Value);
      // Reuses the text just set on the reward label, so set_value must run first.
      UIHelper.set_loc(m_label_description, "DESCRIPTION_NOTIFICATION_REWARD_01", m_label_reward.text);
   }

   //------------------------------------------------------------------------------
   void on_flyoffs_complete()
   {
      enable_input(this);
      dismiss();
   }
}
