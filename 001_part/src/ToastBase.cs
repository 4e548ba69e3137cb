/*
 * Abstract base for NGUI toast widgets, driving their show and dismiss animations and the timed
 * countdown shared by subclasses. show activates the object and plays the show tweens, then calls
 * on_show_tweens_finished after the returned tween's duration; dismiss plays the dismiss tweens
 * and on_dismiss_tweens_finished deactivates the object. Subclasses override is_relevant,
 * fetch_priority, on_click and on_wait, and the static events let listeners react to any toast
 * finishing an animation or being clicked. setup must run for add_listeners subscriptions to
 * exist.
 */
using System;
using System.Collections;
using System.Diagnostics;


using UnityEngine;
using System.Collections.Generic;

/*
==============================
    ToastBase
==============================
*/
public abstract class ToastBase : MonoBehaviour
{
    //Messages ------------------------------------
    public static event Action<ToastBase> on_show_tweens_finished_event;
    public static event Action<ToastBase> on_dismiss_tweens_finished_event;

    public static event Action<ToastBase> on_toast_click_event;

    //Serialized private members ------------------
    [SerializeField] private bool m_dismiss_by_popup = true;
    /// <summary>
    /// When true, a click dismisses the toast, but only if no animation is playing.
    /// </summary>
    [SerializeField] private bool m_dismiss_on_click = true;
    [SerializeField] private bool m_ignore_cooldown;

    //Hidden/Serialized members
    [HideInInspector] [SerializeField] private int m_priority;
    /// <summary>
    /// editor_validate allows sort orders up to 11 for Left and up to 19 for every other side,
    /// including Invalid.
    /// </summary>
    [HideInInspector] [SerializeField] private Toaster.Side m_side = Toaster.Side.Invalid;

    //Serialized protected members
    [SerializeField] protected float m_wait_duration;
    [SerializeField] protected UITweener[] m_tweens_show;
    [SerializeField] protected UITweener[] m_tweens_dismiss;

    //Editor-only
    [SerializeField] private int m_editor_sort_order;

    //Internal members
    protected Transform m_transform;
    /// <summary>
    /// Seconds left in the countdown run by waiting_coroutine; subclass is_relevant overrides treat
    /// a positive value as a reason to stay visible.
    /// </summary>
    protected float m_remaining_wait;

    /*
    ============================
        Publics
    ============================
    */
    public int Priority { get; private set; }

    public string ClassName { get; private set; }

    /// <summary>
    /// Set when show or dismiss starts a tween and cleared by the matching finish callback or by
    /// disable_tweens.
    /// </summary>
    public bool IsTweening { get; private set; }

    public bool DismissByPopup
    {
        get { return m_dismiss_by_popup; }
    }

    public bool IgnoreCooldown
    {
        get { return m_ignore_cooldown; }
    }

    public float RemainingWait
    {
        get { return m_remaining_wait; }
    }

    public Toaster.Side Side
    {
        get { return m_side; }
    }

    /// <summary>
    /// Compiled only in editor or debug builds. Example: Left side with sort order 3 gives priority
    /// 11 - 3 = 8; a Right sort order of 25 clamps to 19 and gives priority 0, so a lower sort
    /// order means a higher priority.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public void editor_validate()
    {
        int max_order = (m_side == Toaster.Side.Left) ? 11 : 19;

        m_editor_sort_order = Mathf.Clamp(m_editor_sort_order, 0, max_order);
        m_priority = max_order - m_editor_sort_order;
    }

    /// <summary>
    /// Calling this twice would subscribe listeners such as the += in ToastAssetBundle a second
    /// time.
    /// </summary>
    public virtual void setup()
    {
        add_listeners();

        Priority = fetch_priority();
    }

    //On Show ---------------------
    public virtual void show()
    {
        // Stops this component's coroutines, including any waiting_coroutine countdown still
        // running.
        StopAllCoroutines();

        NGUITools.SetActive(gameObject, true);

        SoundManager.play_sound(SoundType.UIToasterSlide);
        
        UITweener tween = UIHelper.play(m_tweens_show, true, !IsTweening);
        
        // If no tween comes back, IsTweening is left as it was and the finish callback never runs.
        if (tween != null)
        {
            IsTweening = true;
            GameHelper.wait_to_call(this,
                on_show_tweens_finished,
                UIHelper.get_duration(tween));
        }
    }

    //On Dismiss ------------------
    public virtual void dismiss
      (bool reset_remaining_wait = true)
    {
        // An inactive toast is left alone: no sound, no tweens and no priority reset.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StopAllCoroutines();

        Priority = fetch_priority();

        SoundManager.play_sound(SoundType.UIToasterSlide);

        // Passing false keeps the countdown so a later show can resume it; ToastCrossPromo always
        // passes false.
        if (reset_remaining_wait)
        {
            m_remaining_wait = 0;
        }

        UITweener tween = UIHelper.play(m_tweens_dismiss, true, !IsTweening);
        
        if (tween != null)
        {
            IsTweening = true; 
            GameHelper.wait_to_call(this,
                on_dismiss_tweens_finished,
                UIHelper.get_duration(tween));
        }
    }

    /// <summary>
    /// Can call dismiss twice; the second call is skipped only if the object is already inactive.
    /// The click event is raised last, and subclasses open their popup after this base call.
    /// </summary>
    public virtual void on_click()
    {
        if (!IsTweening && m_dismiss_on_click)
        {
            dismiss
                (true);
        }

        if (!is_relevant())
        {
            dismiss
                (true);
        }

        if (on_toast_click_event != null)
        {
            on_toast_click_event(this);
        }
    }

    public void set_show_tween_delay(float delay)
    {
        for (int i = 0; i < m_tweens_show.Length; ++i)
        {
            m_tweens_show[i].delay = delay;
        }
    }

    /// <summary>
    /// Default relevance only checks the tutorial lock; each subclass calls this first and adds its
    /// own conditions.
    /// </summary>
    public virtual bool is_relevant()
    {
        if (TutorialManager.is_locked(this))
        {
            return false;
        }

        return true;
    }

    public void set_to_ultra_priority()
    {
        Priority = Int32.MaxValue;
    }

    public virtual void add_listeners() { }

    /// <summary>
    /// Runs from both OnEnable and OnDisable, so tweens never carry over between activations.
    /// </summary>
    protected void disable_tweens()
    {
        GameHelper.set_enabled<UITweener>(m_tweens_dismiss, false);
        GameHelper.set_enabled<UITweener>(m_tweens_show, false);

        IsTweening = false;
    }
    /*
    ============================
        Privates
    ============================
    */
    //Overridable methods -------------------------
    protected virtual int fetch_priority()
    {
        return m_priority;
    }

    //On Show ---------------------
    protected virtual void on_show_tweens_finished()
    {
        for (int i = 0, count = m_tweens_show.Length; i < count; ++i)
        {
            UITweener tweener = m_tweens_show[i];

            if (tweener == null)
            {
                continue;
            }

            Transform t = tweener.transform;
            GameHelper.reset_locals(t);

            TweenPosition pos = tweener as TweenPosition;

            if (pos != null)
            {
                t.localPosition = pos.to;
            }

            t.BroadcastMessage("MarkAsChanged", SendMessageOptions.DontRequireReceiver);
        }

        IsTweening = false;

        if (on_show_tweens_finished_event != null)
        {
            on_show_tweens_finished_event(this);
        }
    }

    //On Dismiss ------------------
    protected virtual void on_dismiss_tweens_finished()
    {
        NGUITools.SetActive(gameObject, false);

        IsTweening = false;

        if (on_dismiss_tweens_finished_event != null)
        {
            on_dismiss_tweens_finished_event(this);
        }
    }

    /// <summary>
    /// Hides the object without clearing IsTweening or raising any event.
    /// </summary>
    protected virtual void on_pause_tweens_finished()
    {
        NGUITools.SetActive(gameObject, false);
    }

    //Coroutines ----------------------------------
    protected IEnumerator waiting_coroutine()
    {
        while (m_remaining_wait > 0)
        {
            yield return UIManager.WAIT_FOR_TIMER;

            if (is_relevant())
            {
                m_remaining_wait = Mathf.Max(0, m_remaining_wait - 0.5f);
            }
            else
            {
                m_remaining_wait = 0;
            }

            yield return StartCoroutine(on_wait());
        }

        dismiss
            (true);
    }

    protected virtual IEnumerator on_wait() { yield break; }

    //Unity's methods -----------------------------
    private void OnEnable()
    {
        disable_tweens();
    }

    private void OnDisable()
    {
        disable_tweens();
    }

    /// <summary>
    /// Caches the transform, records the runtime type name and sets the first priority before setup
    /// can run.
    /// </summary>
    private void Awake()
    {
        m_transform = transform;

        ClassName = GetType().ToString();
        Priority = fetch_priority();
    }
}
