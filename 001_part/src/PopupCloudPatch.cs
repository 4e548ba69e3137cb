/*
 * Shows the resources granted by a cloud patch and claims them. show_if_pending opens the popup
 * only when the handler holds at least one resource delta. Claiming loads the patch, plays each
 * widget's flyoffs, and dismisses after the longest one ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupCloudPatch : PopupBase 
{
    [SerializeField]
    private UILabel m_label_message;
    private WidgetPlayerResourceDelta[] m_widgets;

	public static bool show_if_pending(UIShowSource source)
	{
		if (null == CloudPatchHandler.PlayerResourceDelta || 
            0 == CloudPatchHandler.PlayerResourceDelta.Count)
		{
			return false;
		}
		PopupManager.show<PopupCloudPatch>(new object[]
		{
			source
		});
        return true;
	}

	public void on_claim_click()
	{
        base.StartCoroutine(this.claim_coroutine());
	}

    protected override void on_show_start()
	{
		base.on_show_start();
        UIHelper.set_value(this.m_label_message, CloudPatchHandler.MessageToUser);

        List<PlayerResourceDelta> resources = CloudPatchHandler.PlayerResourceDelta;
        if (null == resources)
        {
            return;
        }
        // Widgets beyond the list's length receive the default value from value_or_default.
        for (int i = 0; i < m_widgets.Length; ++i)
        {
            m_widgets[i].populate(resources.value_or_default<PlayerResourceDelta>(i), false);
        }
	}

    private IEnumerator claim_coroutine() 
    {
        disable_input(this);
        // The patch is loaded before the flyoffs start, while input is disabled.
        CloudPatchHandler.load();

        float delay = 0f;
        // Only widgets that return a positive duration push the next start back. E.g. three such
        // widgets start at 0, 0.25 and 0.5 seconds, and the wait is the largest duration returned.
        float delay_step = 0.25f;
        float total_duration = 0f;
        for (int i = 0; i < m_widgets.Length; ++i)
        {
            float duration = m_widgets[i].show_flyoffs(delay);
            if (duration > 0f)
            {
                delay += delay_step;
            }
            total_duration = Mathf.Max(duration, total_duration);
        }
        yield return new WaitForSeconds(total_duration);
        dismiss();
    }

    protected override void Awake()
    {
        base.Awake();
        m_widgets = GameHelper.get_sorted_component_list<WidgetPlayerResourceDelta>(this, false);
    }
}
