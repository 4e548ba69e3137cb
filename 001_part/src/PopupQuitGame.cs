/*
 * Quit confirmation that saves as it opens. Confirming quits at once when offline or when ads
 * aren't initialized. Otherwise it shows an interstitial, whose cancel callback restores input and
 * dismisses the popup.
 */
using System.Collections;
using UnityEngine;

public class PopupQuitGame : PopupBase
{
	#region Fields
	[SerializeField] GameObject m_display_transaction_in_progress;
	#endregion

	#region Methods
	public void on_quit_game_click()
	{
		m_display_transaction_in_progress.NGUITools_SetActive(true);
		disable_input(this);

		if (NetworkStateManager.isConnected)
		{
			StartCoroutine(quit_coroutine());
		}
		else
		{
			quit();
		}
	}
	#endregion

	#region Overrides
	protected override void on_show_start()
	{
		base.on_show_start();

		// Try to save before the ad or user cancels the popup in case the OS kills us.
		Main.save(true, true);
	}
	#endregion

	#region Utilities
	IEnumerator quit_coroutine()
	{
		// Waits one frame before the ad check.
		yield return null;
		if (AdSystem.IsInitialized)
		{
			AdManager.show_interstitial_and_quit(on_quit_cancelled);
		}
		else
		{
			quit();
		}
	}

	void on_quit_cancelled()
	{
		m_display_transaction_in_progress.NGUITools_SetActive(false);
		enable_input(this);
		dismiss();
	}

	static void quit()
	{
		Application.Quit();
	}
	#endregion
}
