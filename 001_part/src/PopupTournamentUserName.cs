/*
 * Lets the player confirm a display name. Spaces are stripped and PlayerManager checks the result
 * before it is saved and the prestige popup opens. On show, a default name is replaced with a
 * generated "Player#" name.
 */
using UnityEngine;

/*==========================================================================================
 * This popup prompts players to enter their display name, or randomly generates one.
 *=========================================================================================*/

public class PopupTournamentUserName : PopupBase
{
    [SerializeField] private UIInput m_input;

    public void on_confirm_click()
    {
        // Trimming and then removing every space turns "Ann Lee " into "AnnLee". An invalid name
        // leaves this popup open behind the error message.
        string user_name = m_input.value.Trim();
        user_name = user_name.Replace(" ", string.Empty);

        if (!PlayerManager.is_valid_user_name(user_name))
            PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_BANNED_WORD"));
        else
        {
            dismiss();
            PlayerManager.set_user_name(user_name);
            PopupManager.show<PopupTournamentPrestige>(UIShowSource.PopupTournamentUserNameButtonConfirm);
        }
    }

    /// <summary>
    /// Username validation comes back as soon as the text no longer starts with "Player#", so only
    /// the generated name skips it.
    /// </summary>
    public void on_input_changed() { if (!m_input.value.StartsWith("Player#")) m_input.validation = UIInput.Validation.Username; }

    protected override void on_show_start()
    {
        base.on_show_start();

        m_input.validation = UIInput.Validation.Username;
        string player_name = PlayerManager.UserName;
        if (player_name == "Player" || player_name.StartsWith("Player#"))
        {
            // Random.Range with ints excludes the maximum, giving 1000 to 9998. Validation is
            // turned off so the generated text does not go through Username validation.
            player_name = "Player#" + Random.Range(1000, 9999);
            m_input.validation = UIInput.Validation.None;
        }
        m_input.value = player_name;
    }
}
