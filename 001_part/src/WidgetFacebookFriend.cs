/*
 * Shows one friend's name, an optional score and a picture, and hides itself when given no friend.
 * If the picture has not loaded yet, it asks the manager to load it and, while active, checks
 * every frame until the picture arrives, then sets the texture. It listens for the
 * leaderboard-loaded event from Awake until OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class WidgetFacebookFriend : MonoBehaviour 
{
    [SerializeField] private UILabel m_label_name;
    [SerializeField] private UILabel m_label_score;
    [SerializeField] private UITexture m_texture_picture;

    private GCFacebookFriend m_friend;

	#region Mono Behaviour
	private void Awake()
      {
            GCLeaderboards.s_leaderboard_data_loaded_event += on_leaderboard_data_loaded_listener;
      }

	private void OnDestroy()
      {
            GCLeaderboards.s_leaderboard_data_loaded_event -= on_leaderboard_data_loaded_listener;
      }

      #endregion

    public void populate(GCFacebookFriend friend, int score)
    {
        populate(friend);

        UIHelper.set_value(m_label_score, score.ToString("N0"));
    }

    public void populate(GCFacebookFriend friend)
    {
        m_friend = friend;

        if (m_friend == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        NGUITools.SetActive(gameObject, true);
        UIHelper.set_value(m_label_name, m_friend.FullName);

        if (m_texture_picture != null)
        {
            m_texture_picture.mainTexture = m_friend.Picture;
            if (!m_friend.PictureLoaded)
            {
                GCFacebookManager.Instance.load_friend_picture(m_friend);
                // Unity cannot start a coroutine on an inactive object. An inactive widget
                // therefore only requests the load and keeps its current texture until populate
                // runs again.
                if (gameObject.activeInHierarchy) { StartCoroutine(picture_coroutine()); }
            }
        }
    }

    public void display_highest_leaderboard()
    {
        refresh_leaderboard();
    }

    public void refresh_leaderboard()
    {
    }

    private IEnumerator picture_coroutine()
    {
        while (!m_friend.PictureLoaded) { yield return null; }
        m_texture_picture.mainTexture = m_friend.Picture;
    }

    private void on_leaderboard_data_loaded_listener()
    {
        refresh_leaderboard();
    }
}
