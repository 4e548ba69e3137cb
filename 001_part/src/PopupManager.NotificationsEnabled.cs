/*
 * Thanks the player for turning on notifications with a premium reward sized by an AB variable.
 * Collecting grants it and saves CollectedReward, which PopupNotificationsReminder checks to stop
 * reminding. The popup dismisses after the fly-offs, with input held off until then.
 */
using UnityEngine;

//--------------------------------------------------------------------------
public class PopupNotificationsEnabled : PopupBase
{
   const string SAVE_KEY_COLLECTED_REWARD = "PopupNotificationsEnabled::CollectedReward";

   [SerializeField] UILabel m_label_reward;

   //-----------------------------------------------------------------------
   public static bool CollectedReward
   {
      // A saved flag, so it lasts across sessions; only this class can set it.
      get { return SaveSystem.get_bool(SAVE_KEY_COLLECTED_REWARD); }
      private set { SaveSystem.set_bool(SAVE_KEY_COLLECTED_REWARD, value); }
   }

   //-----------------------------------------------------------------------
   protected override void on_show_start()
   {
      base.on_show_start();

      UIHelper.set_value(m_label_reward, ABVariables.NOTIFICATIONS_ENABLED_CURRENCY_PREMIUM_REWARD.Value);
   }

   //-----------------------------------------------------------------------
   public void on_collect_click()
   {
      disable_input(this);

      PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, ABVariables.NOTIFICATIONS_ENABLED_CURRENCY_PREMIUM_REWARD.Value, PlayerResourceSource.Tutorial);
      CollectedReward = true;

      float fly_off_timer = FlyoffManager.show_player_resource_flyoffs(this, PlayerResourceType.CurrencyPremium, ABVariables.NOTIFICATIONS_ENABLED_CURRENCY_PREMIUM_REWARD.Value, 0.0f, m_label_reward.transform);
      // Input stays disabled until on_flyoffs_complete, which blocks a repeat collect.
      GameHelper.wait_to_call(this, on_flyoffs_complete, fly_off_timer);
   }

   //-----------------------------------------------------------------------
   void on_flyoffs_complete()
   {
      enable_input(this);
      dismiss();
   }
}
