/*
 * Gathers patch values from the child WidgetCloudPatch widgets, checks them together with a target
 * user id, and then runs a timed send sequence. Awake collects the widgets in sorted order and
 * on_show_start populates them. on_validate_click resolves the user id, reads each widget into one
 * of four static typed dictionaries and sets m_is_form_valid. Any edit to the inputs clears that
 * flag, so Send appears only after a fresh validation. refresh_displays and refresh_form_buttons
 * turn the flags into visible panels and buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

public class ScreenCloudPatch : ScreenBase
{
	private const string EDITOR_EMAIL = "editor@studio.example";
	private const string DEVELOPER_EMAIL = "dev1@studio.example, dev2@studio.example, dev3@studio.example, dev4@studio.example, dev5@studio.example";

	private const string DEFAULT_MESSAGE_TO_USER = "<message_to_user>";
	private const string DEFAULT_USER_ID = "<user_id>";
	private const string EMAIL_SUFFIX = "@studio.example";
	private const string LABEL_USER_ID = "User ID";
	private const string PASSWORD_64 = "PASSWORD_BASE64_PLACEHOLDER";
	private const string SAVE_FILE_NAME_PATCH = "CloudPatchTycoon";
	private const string SEPARATOR = "\n\n--------------------\n\n";

	[SerializeField] private GameObject m_display_advanced;
	[SerializeField] private GameObject m_display_complete;
	[SerializeField] private GameObject m_display_form;
	[SerializeField] private GameObject m_display_login;
	[SerializeField] private GameObject m_display_sending;
	[SerializeField] private UIButton m_button_send;
	[SerializeField] private UIButton m_button_validate;
	[SerializeField] private UIInput m_input_admin;
	[SerializeField] private UIInput m_input_message;
	[SerializeField] private UIInput m_input_password;
	[SerializeField] private UIInput m_input_user_id;
	[SerializeField] private UILabel m_label_sending;
	[SerializeField] private UILabel m_label_user_id;
	[SerializeField] private UIPopupList m_list_user_id;
	[SerializeField] private UISprite m_error_admin;
	[SerializeField] private UISprite m_error_password;

	/// <summary>
	/// Typed values from the last validation, keyed by save key or resource name. They are static,
	/// so every instance shares them, and on_validate_click clears all four before refilling them.
	/// </summary>
	private static Dictionary<string, int> s_dictionary_int = new Dictionary<string, int>();
	private static Dictionary<string, float> s_dictionary_float = new Dictionary<string, float>();
	private static Dictionary<string, double> s_dictionary_double = new Dictionary<string, double>();
	private static Dictionary<string, string> s_dictionary_string = new Dictionary<string, string>();

	/// <summary>
	/// Filled once in Awake, and every method that loops over it depends on Awake having run.
	/// </summary>
	private WidgetCloudPatch[] m_widgets_cloud_patch = null;

	/// <summary>
	/// While this is null, the name or id lookup is skipped both during validation and when the
	/// popup list changes.
	/// </summary>
	private GCFacebookFriend m_admin_user = null;
	private string m_admin_email = null;
	private string m_user_id = null;
	private bool m_is_advanced = false;
	private bool m_is_form_valid = false;
	private bool m_is_logged_in = false;

	private static string s_error_string = null;
	private static int s_fail_count = 0;
	private static bool s_is_sending = false;

	public void on_advanced_click()
	{
		m_is_advanced = !m_is_advanced;
		refresh_displays();
		refresh_form_buttons();
	}
	
	public void on_login_click()
	{
	}
	
	public void on_input_changed()
	{
		// Any edit cancels the last validation, which hides Send and shows Validate until the
		// values are read again.
		m_is_form_valid = false;
		refresh_form_buttons();
	}

	public void on_popup_list_changed()
	{
		// find_friend_id reads the admin user before anything else, so without one there is
		// nothing to look up.
		if (m_list_user_id == null || m_admin_user == null)
		{
			return;
		}

		find_friend_id(m_list_user_id.value);
	}

	public void on_reset_all_click()
	{
		// Clears the typed message and user id as well as the widget values, whereas
		// on_reset_form_click alone keeps both inputs.
		m_input_message.value = string.Empty;
		m_input_user_id.value = string.Empty;
		m_user_id = string.Empty;
		on_reset_form_click();
	}

	public void on_reset_form_click()
	{
		m_is_advanced = false;
		m_is_form_valid = false;
		for (int i = 0; i < m_widgets_cloud_patch.Length; i++)
		{
			m_widgets_cloud_patch[i].reset();
		}
		refresh_displays();
		refresh_form_buttons();
	}

	public void on_send_click()
	{
		StartCoroutine(send_coroutine());
	}
	
	public void on_validate_click()
	{
		// Starting from empty dictionaries keeps values read in an earlier validation out of this
		// one.
		s_dictionary_int.Clear();
		s_dictionary_float.Clear();
		s_dictionary_double.Clear();
		s_dictionary_string.Clear();
		
		// Restores the plain label, which find_friend_id replaces with the matched name when it
		// finds a match.
		UIHelper.set_value(m_label_user_id, LABEL_USER_ID);
		m_input_user_id.value = m_input_user_id.value.Trim();
		if (m_admin_user != null)
		{
			find_friend_id(m_input_user_id.value);
		}

		for (int i = 0; i < m_widgets_cloud_patch.Length; i++)
		{
			WidgetCloudPatch widget_cloud_patch = m_widgets_cloud_patch[i];
			widget_cloud_patch.validate();

			// Resource widgets go into the double dictionary under the resource type's cached
			// name, and other save data goes to the dictionary that matches its key type. A widget
			// that is neither is left out, and when two widgets share a key, the later one in
			// sorted order wins.
			if (widget_cloud_patch.IsPlayerResource)
			{
				s_dictionary_double[EnumCache.PLAYER_RESOURCE_TYPE[widget_cloud_patch.PlayerResourceType]] = widget_cloud_patch.SaveValueDouble;
			}
			else if (widget_cloud_patch.IsSaveData)
			{
				if (widget_cloud_patch.IsSaveKeyInt)
				{
					s_dictionary_int[widget_cloud_patch.SaveKey] = widget_cloud_patch.SaveValueInt;
				}
				else if (widget_cloud_patch.IsSaveKeyFloat)
				{
					s_dictionary_float[widget_cloud_patch.SaveKey] = widget_cloud_patch.SaveValueFloat;
				}
				else if (widget_cloud_patch.IsSaveKeyDouble)
				{
					s_dictionary_double[widget_cloud_patch.SaveKey] = widget_cloud_patch.SaveValueDouble;
				}
				else if (widget_cloud_patch.IsSaveKeyString)
				{
					s_dictionary_string[widget_cloud_patch.SaveKey] = widget_cloud_patch.SaveValueString;
				}
			}
		}

		string message_to_user = m_input_message.value.Trim();
		s_dictionary_string["CloudPatchHandler::MessageToUser"] = message_to_user;
		m_user_id = m_input_user_id.value.Trim();
		// The form is valid only when the id is non-empty and neither the id nor the message
		// starts with "<", so untouched placeholders such as "<user_id>" fail. For example, id
		// "12345" with an empty message passes, while the same id with "<message_to_user>" does
		// not.
		m_is_form_valid = !string.IsNullOrEmpty(m_user_id) && !m_user_id.StartsWith("<") && !message_to_user.StartsWith("<");
		refresh_form_buttons();
	}

	public override bool navigate_backwards()
	{
		// Returns true so the back press counts as handled. The quit popup opens only when no
		// popup is already up, so repeated presses do not stack it.
		if (!PopupManager.is_any_active())
		{
			PopupManager.show<PopupQuitGame>(UIShowSource.NavigateBackwards);
		}
		return true;
	}

	///////////////////////////////////////////////////////////////////////////////
	// PROTECTED VIRTUALS
	///////////////////////////////////////////////////////////////////////////////

	protected override void on_show_start()
	{
		base.on_show_start();
		refresh_displays();
		refresh_form_buttons();
		for (int i = 0; i < m_widgets_cloud_patch.Length; i++)
		{
			m_widgets_cloud_patch[i].populate();
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	// PRIVATE METHODS
	///////////////////////////////////////////////////////////////////////////////

	private void post()
	{
	}

	private void refresh_displays()
	{
		// The login and form panels are mutually exclusive on m_is_logged_in, and the sending
		// panel is always hidden here, so any refresh removes a visible send overlay.
		NGUITools.SetActive(m_display_advanced, m_is_advanced);
		NGUITools.SetActive(m_display_form, m_is_logged_in);
		NGUITools.SetActive(m_display_login, !m_is_logged_in);
		NGUITools.SetActive(m_display_sending, false);
	}

	private void refresh_form_buttons()
	{
		// Send needs both login and a valid form, while Validate shows whenever the form is not
		// valid, so a logged-out but valid form shows neither button.
		NGUITools.SetActive(m_button_send, m_is_logged_in && m_is_form_valid);
		NGUITools.SetActive(m_button_validate, !m_is_form_valid);
	}

	private string fetch_body_text()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
		sb.AppendLine("Receipt of Customer Support Transaction\n");
		sb.AppendLine(string.Format("Admin: {0}", m_admin_email));
		sb.AppendLine(string.Format("Sent Via: {0}  [{1}]", m_admin_user.FullName, m_admin_user.Id));
		sb.AppendLine(string.Format("Target User ID: {0}", m_user_id));
		sb.AppendLine(SEPARATOR);
		sb.AppendLine(m_input_message.value.Trim());
		sb.AppendLine(SEPARATOR);
		
		foreach(KeyValuePair<string, int> kvp in s_dictionary_int)
		{
			sb.AppendLine(string.Format("{0}: {1}", kvp.Key, kvp.Value));
		}

		foreach(KeyValuePair<string, float> kvp in s_dictionary_float)
		{
			sb.AppendLine(string.Format("{0}: {1}", kvp.Key, kvp.Value));
		}

		foreach(KeyValuePair<string, double> kvp in s_dictionary_double)
		{
			sb.AppendLine(string.Format("{0}: {1}", kvp.Key, kvp.Value));
		}

		foreach(KeyValuePair<string, string> kvp in s_dictionary_string)
		{
			if (kvp.Key == "CloudPatchHandler::MessageToUser")
			{
				continue;
			}
			sb.AppendLine(string.Format("{0}: {1}", kvp.Key, kvp.Value));
		}

		return sb.ToString().Trim();
	}

	private void find_friend_id(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return;
		}

		// A leading "@" forces a name search on the rest, so "@123" matches names containing
		// "123". A whole number such as "123" matches ids only, because input_str stays "NULL" and
		// a lowercased name can never contain those uppercase letters. Any other text is a
		// case-insensitive name search.
		long input_num = -1;
		string input_str = "NULL";
		string input_id = string.Empty;

		if (value.StartsWith("@"))
		{
			input_str = value.Substring(1).ToLower();
		}
		else if (long.TryParse(value, out input_num))
		{
			input_id = input_num.ToString();
		}
		else
		{
			input_str = value.ToLower();
		}

		// The admin user is tried before any friend, and a bare "@" gives an empty search text,
		// which every name contains, so it picks the admin user.
		if (m_admin_user.FullName.ToLower().Contains(input_str) || m_admin_user.Id == input_id)
		{
			m_input_user_id.value = m_admin_user.Id;
			UIHelper.set_value(m_label_user_id, m_admin_user.FullName);
			return;
		}

		// Sorting a copy leaves the manager's list as it was, and sorting by full name makes the
		// first match in alphabetical order the one chosen.
		List<GCFacebookFriend> friends = new List<GCFacebookFriend>(GCFacebookManager.Instance.Friends);
		
		friends.Sort((GCFacebookFriend x, GCFacebookFriend y) => 
		{
			return x.FullName.CompareTo(y.FullName);
		});

		// When nothing matches, the input and label keep their earlier values.
		for (int i = 0; i < friends.Count; i++) 
		{
			GCFacebookFriend friend = friends[i];
			if (friend.FullName.ToLower().Contains(input_str) || friend.Id == input_id)
			{
				m_input_user_id.value = friend.Id;
				UIHelper.set_value(m_label_user_id, friend.FullName);
				break;
			}
		}
	}

	private IEnumerator send_coroutine()
	{
		// Input stays disabled until the nested coroutine has finished and the complete panel is
		// shown.
		disable_input(this);
		NGUITools.SetActive(m_display_sending, true);
		NGUITools.SetActive(m_display_complete, false);
		NGUITools.SetActive(m_label_sending, true);

		post();

		yield return GameHelper.WAIT_FOR_SECOND;

		yield return StartCoroutine(send_email_coroutine());

		NGUITools.SetActive(m_display_complete, true);
		NGUITools.SetActive(m_label_sending, false);
		enable_input(this);
	}
	
	private IEnumerator send_email_coroutine()
	{
		yield return null;
	}

	private void callback(object sender, System.ComponentModel.AsyncCompletedEventArgs e) 
	{
		string message_id = (string)e.UserState;
		if (e.Error != null)
		{
			s_error_string = string.Format("ScreenCloudPatch: [{0}] {1}", message_id, e.Error.ToString());
			s_fail_count++;
		}
		else if (e.Cancelled)
		{
			s_error_string = string.Format("ScreenCloudPatch: [{0}] Send canceled", message_id);
			s_fail_count++;
		}
		else
		{
			s_fail_count = 0;
		}
		s_is_sending = false;
	}

	///////////////////////////////////////////////////////////////////////////////
	// MONOBEHAVIOUR
	///////////////////////////////////////////////////////////////////////////////

	protected override void Awake()
	{
		base.Awake();
		// Sorted once here, so population, validation and reset all see the widgets in the same
		// order.
		m_widgets_cloud_patch = GameHelper.get_sorted_component_list<WidgetCloudPatch>(this);
	}
}
