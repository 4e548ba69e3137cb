/*
 * Shows the offer-wall reward display that fits the incent type the reward came from. The type
 * arrives as a show argument, through the static Pending slot consumed by show_if_pending, or from
 * IncentivizeManager.LastIncentType. on_show_start dismisses at once if the type is Invalid.
 * Buttons lead to a support link or to PopupRewardVault with the same type.
 */
using UnityEngine;

//--------------------------------------------------------------------------
public class PopupOfferWallRewards : PopupBase
{
   [SerializeField] GameObject m_display_default;
   [SerializeField] GameObject m_display_ironsource;
   [SerializeField] GameObject m_display_support;
   [SerializeField] GameObject m_display_tapjoy;

   /// <summary>
   /// Static slot for a request waiting to be shown; m_incent_type is the instance copy used while
   /// the popup is open.
   /// </summary>
   static IncentType s_incent_type = IncentType.Invalid;
   IncentType m_incent_type = IncentType.Invalid;

   //-----------------------------------------------------------------------
   public static IncentType Pending
   {
      get { return s_incent_type; }
      set { s_incent_type = value; }
   }

   //-----------------------------------------------------------------------
   public static bool show_if_pending(UIShowSource source)
   {
      if(Pending == IncentType.Invalid)
      {
         return false;
      }

      PopupManager.show<PopupOfferWallRewards>(Pending, source);
      Pending = IncentType.Invalid;
      return true;
   }

   //-----------------------------------------------------------------------
   public void on_offer_wall_support_click()
   {
      dismiss();
      UIManager.open_url(ABVariables.OFFER_WALL_SUPPORT_URL.Value);
   }

   //-----------------------------------------------------------------------
   public void on_reward_vault_click()
   {
      dismiss();
      PopupManager.show<PopupRewardVault>(m_incent_type, UIShowSource.PopupOfferWallRewardsButtonRewardVault);
   }

   //-----------------------------------------------------------------------
   public override void show(params object[] args)
   {
      if(args.Length > 0)
      {
         // Invalid is passed as the fallback, and an Invalid type makes on_show_start dismiss
         // immediately.
         invoke_show(GameHelperTycoon.get_enum(args, IncentType.Invalid), args);
      }
      else if(IncentivizeManager.LastIncentType != IncentType.Invalid)
      {
         invoke_show(IncentivizeManager.LastIncentType, args);
      }
   }

   //-----------------------------------------------------------------------
   protected override void on_show_start()
   {
      base.on_show_start();

      if (m_incent_type == IncentType.Invalid)
      {
         dismiss();
         return;
      }

      // Display Currency Reward
      NGUITools.SetActive(m_display_default, m_incent_type == IncentType.IronSource);
      // The default display shares one type's condition, and the support display also needs a
      // non-empty support URL.
      NGUITools.SetActive(m_display_support, m_incent_type == IncentType.Tapjoy && !string.IsNullOrEmpty(ABVariables.OFFER_WALL_SUPPORT_URL.Value));
      NGUITools.SetActive(m_display_tapjoy, m_incent_type == IncentType.Tapjoy);
      NGUITools.SetActive(m_display_ironsource, m_incent_type == IncentType.IronSource);

      // Input stays blocked for 2 seconds after the popup opens.
      disable_input(this);

      GameHelper.wait_to_call(this, () =>
         {
            enable_input(this);
         }, 2.0f);
   }

   //-----------------------------------------------------------------------
   void invoke_show(IncentType incent_type, params object[] args)
   {
      m_incent_type = incent_type;
      base.show(args);
   }
}
