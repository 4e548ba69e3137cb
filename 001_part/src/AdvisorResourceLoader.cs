/*
 * Loads an advisor's portrait for a widget, either at once from the resource pool or after waiting
 * some frames. Its own pending-load count is kept in step with UIManager.ResourceLoadCounter by
 * adding only the difference on each change. set_owner must be called before load, and reset
 * cancels any pending wait.
 */
using UnityEngine;

public class AdvisorResourceLoader
{
	private IWidgetAdvisor m_owner;
	private MonoBehaviour m_script;
	private Coroutine m_coroutine;
	private int m_resource_load_counter = 0;

	private int ResourceLoadCounter
	{
		get
		{
			return m_resource_load_counter;
		}
		set
		{
			// Values below zero are clamped to zero. Example: subtracting 1 from 0 gives -1, which
			// is clamped back to 0, so the difference is 0 and the global count does not change.
			if (value == m_resource_load_counter) {
				return;
			}

			value = Mathf.Max(0, value);
			int diff = value - m_resource_load_counter;
			m_resource_load_counter = value;
			UIManager.ResourceLoadCounter += diff;
		}
	}

	public void set_owner<T>(T owner) where T : MonoBehaviour, IWidgetAdvisor
	{
		m_owner = owner;
		m_script = owner;
	}

	public void reset()
	{
		ResourceLoadCounter = 0;
		if (m_script != null && m_coroutine != null) {
			m_script.StopCoroutine(m_coroutine);
		}
		m_coroutine = null;
	}

	public void load()
	{
		if (m_script == null || m_owner == null || m_owner.Advisor == null) {
			return;
		}

		// If the attached portrait already matches the advisor's PortraitID, it is refreshed
		// instead of reloaded.
		if (m_owner.AdvisorPortrait != null && m_owner.AdvisorPortrait.ResourceID == m_owner.Advisor.PortraitID) {
			m_owner.refresh_portrait();
			return;
		}

		m_owner.reset_portrait();
		if (ResourceManager.resource_exists_in_pool(m_owner.Advisor.PortraitID)) {
			attach_advisor_portrait();
		} else {
			if (ResourceLoadCounter > 0) {
				return;
			}

			if (!m_script.gameObject.activeInHierarchy) {
				return;
			}

			if (m_coroutine != null) {
				m_script.StopCoroutine(m_coroutine);
			}
			ResourceLoadCounter += 1;
			// The wait grows with the global count. Example: if this is the only pending load, the
			// global count becomes 1 and the wait is 2 frames; a load started while the global
			// count is 2 waits 3 frames.
			m_coroutine = GameHelperTycoon.wait_x_frames(m_script, on_wait_complete, UIManager.ResourceLoadCounter + 1);
		}
	}

	private void attach_advisor_portrait()
	{
		if (m_owner == null) {
			return;
		}

		AdvisorPortrait portrait = UIHelper.attach_advisor_portrait(m_owner.PortraitAttach, m_owner.Advisor);
		m_owner.set_portrait(portrait);

		ResourceLoadCounter -= 1;
		m_coroutine = null;
	}

	private void on_wait_complete()
	{
		// A reset sets the count to zero and clears the coroutine, so a wait that finishes after a
		// reset attaches nothing.
		if (ResourceLoadCounter == 0 || m_coroutine == null) {
			return;
		}

		attach_advisor_portrait();

		m_coroutine = null;
	}
}
