/*
 * One quest row in the quest list. populate stores the quest, decides completion from the progress
 * the player last saw, and sets the icon, text, price and initial bar fill. fill_progress_bar then
 * animates the bar up to current progress and, once the goal is reached, refreshes the displays,
 * plays a sound and tells ScreenQuests. The complete-now click spends a quest token or premium
 * currency through purchase. A static quest-complete event, held from Awake to OnDestroy, keeps
 * the token-versus-currency display current. populate must run before refresh or
 * fill_progress_bar, since both read Quest.
 */
using System.Collections;
using UnityEngine;

public class WidgetQuest : MonoBehaviour
{
    /*=====================================================================================*/

    #region PROPERTIES

    [SerializeField] GameObject m_display_complete;
    [SerializeField] GameObject m_display_incomplete;
    [SerializeField] GameObject m_display_currency_premium;
    [SerializeField] GameObject m_display_token;

    [SerializeField] WidgetIcon2D  m_icon;
    [SerializeField] UIButton      m_button_complete_now;
    [SerializeField] UILabel       m_label_description;
    [SerializeField] UILabel       m_label_complete_price;
    [SerializeField] UILabel       m_label_progress;
    [SerializeField] UISprite      m_progress_bar;
    [SerializeField] float         m_progress_fill_speed = 0.1f;

    #endregion // PROPERTIES

    /*=====================================================================================*/

    #region PROPERTIES (NON-SERIALIZED)

    public bool       IsComplete { get; private set; }
    public QuestBase  Quest      { get; private set; }

    #endregion // PROPERTIES (NON-SERIALIZED)

    /*=====================================================================================*/

    #region UNITY API

    void Awake()
    {
        // The event is static, so it keeps a reference to this widget until the matching removal
        // in OnDestroy.
        QuestBase.on_quest_complete_event += on_quest_complete_listener;
    }

    void OnDestroy()
    {
        QuestBase.on_quest_complete_event -= on_quest_complete_listener;
    }

    #endregion // UNITY API

    /*=====================================================================================*/

    #region PUBLIC API

    public void on_complete_click()
    {
        // A held quest token is checked first, so the premium price matters only without a token,
        // and the popup appears only when neither is available.
        if ( PlayerResourceManager.has_amount(PlayerResourceType.TokenQuest,1) )
            purchase();
        else
        if ( PlayerResourceManager.has_amount(Quest.CompleteNowPrice) )
            purchase();
        else
            PopupManager.show<PopupNotEnoughCurrency>( Quest.CompleteNowPrice, UIShowSource.ScreenQuestsButtonCompleteNow);
    }

    public void fill_progress_bar()
    {
        // Coroutines cannot start on an inactive object, and a completed bar needs no animation.
        if ( IsComplete || !gameObject.activeInHierarchy )
            return; //=================================================================>

        // Stopping first keeps a single fill loop running when this is called repeatedly.
        StopAllCoroutines();
        StartCoroutine( fill_progress_bar_coroutine() );
    }

    public void populate( QuestBase quest )
    {
        Quest = quest;

        if ( Quest == null )
        { NGUITools.SetActive(gameObject,false);
          return; //===============================================================>
        }

        // The bar starts from what the player already saw and is never below the quest's starting
        // point.
        var progress = System.Math.Max( Quest.ProgressLastSeen, Quest.ProgressInitial );

               // Current progress is recorded as seen now, so the next populate starts the bar
               // from here instead of replaying the animation.
               Quest.ProgressLastSeen = Quest.Progress;
              // Completion uses the shown progress: with goal 10, last seen 6 and progress 10,
              // this is false until the fill coroutine finishes.
              IsComplete              = (progress >= Quest.Goal);
        m_icon.change_sprite(          Quest.Sprite, null );
        UIHelper.set_value(            m_label_description,    Quest.Description );
        m_progress_bar.fillAmount = get_fill_amount( progress );
        UIHelper.set_value(            m_label_complete_price, Quest.CompleteNowPrice.Amount, 2, true );

        // The button reflects current progress, not the shown progress.
        m_button_complete_now.IsAvailable = (Quest.Progress < Quest.Goal);
        NGUITools.SetActive(              m_button_complete_now, true );
    }

    public void refresh()
    {
        NGUITools.SetActive(m_display_complete, IsComplete);
        NGUITools.SetActive(m_display_incomplete, !IsComplete);
        NGUITools.SetActive(m_display_token, PlayerResourceManager.has_amount(PlayerResourceType.TokenQuest,1));
        // The premium price shows exactly when the token display was just hidden.
        NGUITools.SetActive(m_display_currency_premium, !m_display_token.activeSelf);

        UIHelper.set_progress( m_label_progress, Quest.Progress, Quest.Goal );
    }

    #endregion // PUBLIC API


    /*=====================================================================================*/

    #region NON-PUBLIC IMPLEMENTATION

    float get_fill_amount(double progress)
    {
        // Fill is measured from the initial progress: initial 2, goal 10, progress 6 gives
        // (6-2)/(10-2) = 0.5.
        return (float)( (progress        - Quest.ProgressInitial)
                      / (Quest.Goal      - Quest.ProgressInitial));
    }

    void purchase()
    {
        // The button is hidden and disabled before completing, so a second click cannot buy again.
        NGUITools.SetActive(m_button_complete_now, false);
        m_button_complete_now.IsAvailable = false;

        Quest.complete_now();
        Quest.ProgressLastSeen = Quest.Progress;

        // IsComplete is still the old value here; the fill coroutine updates it and refreshes
        // again at the end.
        refresh();
        fill_progress_bar();
    }

    IEnumerator fill_progress_bar_coroutine()
    {
        float target_fill   = get_fill_amount( Quest.Progress );

        // The bar grows by speed × deltaTime after each frame, so at 0.1 a full bar takes about 10
        // seconds, and it may end slightly past the target.
        while ( m_progress_bar.fillAmount < target_fill )
        { yield return null;
          m_progress_bar.fillAmount += m_progress_fill_speed * Time.deltaTime;
        }

        // After the animation, completion is taken from current progress.
        IsComplete = (Quest.Progress >= Quest.Goal);

        if ( !IsComplete )
            yield break; //==============================================================>

        refresh();

        SoundManager.play_sound( SoundType.UICheckBoxSlam, 0 );

        var screen = ScreenManager.get<ScreenQuests>();
        if ( screen != null )
        {
            screen.on_quest_complete(this);
        }
    }

    #endregion // NON-PUBLIC IMPLEMENTATION

    /*=====================================================================================*/

    #region EVENT LISTENERS

    void on_quest_complete_listener( QuestBase quest)
    {
        // Runs for every completed quest, whichever it is, re-reading the token count.
        NGUITools.SetActive(m_display_token, PlayerResourceManager.has_amount(PlayerResourceType.TokenQuest, 1));
        NGUITools.SetActive(m_display_currency_premium, !m_display_token.activeSelf);
    }

    #endregion // EVENT LISTENERS
}
