/*
 * Asks the player to turn on notifications and shows the reward they would get. show_if_pending
 * gates each request on saved counters and game state. Confirm switches notifications on and opens
 * PopupNotificationsEnabled; decline switches them off and opens PopupNotificationsDeclined.
 */
using UnityEngine;

//--------------------------------------------------------------------------
public class PopupNotificationsReminder : PopupBase
{
   [SerializeField] UILabel m_label_reward;

   const string SAVE_KEY_COOLDOWN = "PopupNotificationsReminder::Cooldown";
   const string SAVE_KEY_TIMES_SHOWN = "PopupNotificationsReminder::TimesShown";
   /// <summary>
   /// At most 3 showings, counted in the saved TimesShown.
   /// </summary>
   static int SHOW_LIMIT = 3;

   //-----------------------------------------------------------------------
   public static bool IsPending
   {
      get; set;
   }


   //-----------------------------------------------------------------------
   static int Cooldown
   {
      get { return SaveSystem.get_int(SAVE_KEY_COOLDOWN); }
      set { SaveSystem.set_int(SAVE_KEY_COOLDOWN, value); }
   }

   //-----------------------------------------------------------------------
   static int TimesShown
   {
      get { return SaveSystem.get_int(SAVE_KEY_TIMES_SHOWN); }
      set { SaveSystem.set_int(SAVE_KEY_TIMES_SHOWN, value); }
   }

   //-----------------------------------------------------------------------
   public static bool show_if_pending(UIShowSource source)
   {
      if (!IsPending)
      {
         return false;
      }

      // Cleared first, so a request that any check below rejects is consumed rather than retried.
      IsPending = false;

      // Skipped when notifications are already on, the limit is reached, or the enable reward was
      // already collected.
      if (Main.NotificationsOn || (TimesShown >= SHOW_LIMIT) || PopupNotificationsEnabled.CollectedReward)
      {
         return false;
      }

      // Shown only while the active lineage has profit boost time left.
      if (ProfitBoostManager.get_seconds_remaining(KingdomManager.ActiveLineage) <= 0)
      {
         return false;
      }

      // Each request made while Cooldown is positive only decrements it; for example a Cooldown of
      // 2 swallows the next two requests, and the third may show.
      if (Cooldown > 0)
      {
         Cooldown--;
         return false;
      }

      PopupManager.show<PopupNotificationsReminder>(source);
      TimesShown++;
      return true;
   }

   //-----------------------------------------------------------------------
   public void on_confirm_click()
   {
      Main.NotificationsOn = true;

      dismiss();

      PopupManager.show<PopupNotificationsEnabled>(UIShowSource.PopupNotificationsReminderButtonConfirm);
   }

   //-----------------------------------------------------------------------
   public void on_decline_click()
   {
      Main.NotificationsOn = false;

      dismiss();

      PopupManager.show<PopupNotificationsDeclined>(UIShowSource.PopupNotificationsReminderButtonDecline);
   }

   //-----------------------------------------------------------------------
   protected override void on_show_start()
   {
      base.on_show_start();

      UIHelper.set_value(m_label_reward, ABVariables.NOTIFICATIONS_ENABLED_CURRENCY_PREMIUM_REWARD.Value);
   }
}
