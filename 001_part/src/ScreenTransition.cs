/*
 * Shows a transition overlay with a title taken from the show arguments, and hides it shortly
 * after any screen other than the map screen is shown.
 */
using UnityEngine;

public class ScreenTransition : UIBase
{

    #region Fields

    [SerializeField] private UILabel m_label_title;

    #endregion

    #region Overrides

    /// <summary>
    /// A call with no arguments is ignored. Otherwise the title is read from the arguments with
    /// get&lt;string&gt; and the full argument array is passed on to the base show.
    /// </summary>
    public override void show(params object[] args)
    {
        if (args.Length > 0)
        {
            invoke_show(args.get<string>(), args);
        }
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    #endregion

    #region Private

    private void invoke_show(string title, params object[] args)
    {
        StopAllCoroutines();

        UIHelper.set_value(m_label_title, title);
        base.show(args);
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Map screens leave the overlay up. Any other screen shown schedules dismiss with a delay of
    /// 0.1.
    /// </summary>
    private void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenMap) { return; }
        GameHelper.wait_to_call(this, dismiss, 0.1f);
    }

    #endregion
}
