/*
 * Toast that prompts the user to claim a free VIP reward.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Toast for the free VIP reward. It stays up for a timed "on" period, then stays hidden for a
/// timed "off" period counted from TimeDismissed.
/// </summary>
public class ToastVIPVideo : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastVIPVideo::TimeDismissed";

	[SerializeField]
	private UILabel m_label = null;

	//private fields
	private RewardPlayerResource m_incent_reward = null; //Represents what we will reward the user with

	//=========================
	// Properties
	//=========================
	private double TimeDismissed
	{
		// A stored value of 0 means no cycle has started yet. is_relevant treats 0 as "start the
		// off period now" instead of showing at once.
		get{ return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0); }
		set{ SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
	}

	//=========================
	// Public Functions
	//=========================
	public override void on_click()
	{
		//Call base
		base.on_click();
		
		//Update time dismissed
		TimeDismissed = Main.CurrentTime;

		//Show popup
		PopupManager.show<PopupVideoVIP>(new object[]{ m_incent_reward, UIShowSource.ToastVIPVideo });
		// Cleared so the next is_relevant fetches a fresh reward and relabels the toast, not the
		// reward that was just handed to the popup.
		m_incent_reward = null;
	}

	public override bool is_relevant()
	{
		//Call base
		if(!base.is_relevant()) return false;

		//Check if no reward, or if its disabled
		if(!VIPManager.IsIncentAvailable) return false;

		//Lazy-get reward
		if(m_incent_reward == null)
		{
			// Fetched only once per cycle, so the label is set once and not on every relevance
			// check.
			m_incent_reward = VIPManager.get_incent_reward();

			//Set Label
			if(m_incent_reward != null)
			{
				UIHelper.set_loc(
					m_label,
					(m_incent_reward.PlayerResourceType == PlayerResourceType.VIP ? // VIP 
						"LABEL_VIP_POINTS_FREE" : // Points
						"LABEL_VIP_TIME_FREE"), // Time
					new object[]{ });
			}
		}
		// Covers both "no reward" and a null result from the fetch just above.
		if(m_incent_reward == null) return false;
	
		//Keep showing while still waiting
		if(m_remaining_wait > 0f)
			return true;

		//Check if timed out
		if(TimeDismissed == 0)
		{
			// First run ever: start the off period here, so the toast first appears only after
			// VIDEO_VIP_TOAST_TIME_OFF has passed.
			TimeDismissed = Main.CurrentTime;
			return false;
		}
		// Example: dismissed at 1000 with TIME_OFF 600 gives false until CurrentTime reaches 1600.
		return (Main.CurrentTime - TimeDismissed >= ABVariables.VIDEO_VIP_TOAST_TIME_OFF.Value);
	}

	//=========================
	// Protected Functions
	//=========================
	//Priority
	protected override int fetch_priority()
	{
		return ABVariables.TOAST_PRIORITY_VIP_VIDEO.Value;
	}

	//Waiting
	protected override void on_show_tweens_finished()
	{
		//Call base
		base.on_show_tweens_finished();

		//Setup wait
		m_remaining_wait = ABVariables.VIDEO_VIP_TOAST_TIME_ON.Value;
		// m_remaining_wait must be set before the coroutine starts, or the wait would end at once.
		StartCoroutine(waiting_coroutine());
	}

	/// <summary>
	/// Once the on period runs out, the dismiss time is stamped, which starts the off period
	/// without any click.
	/// </summary>
	protected override IEnumerator on_wait()
	{
		//Start the cooldown once the wait is over
		if(m_remaining_wait <= 0f)
			TimeDismissed = Main.CurrentTime;

		yield break;
	}
}
