/*
 * Swaps a UISprite between two named sprites and records which one is shown. Only toggle changes
 * the state, so Toggled reads false until the first call.
 */
using UnityEngine;

public class UISpriteToggle
    : MonoBehaviour
{
    #region Property
    public bool Toggled
    {
        get { return (m_toggled); }
    }
    #endregion

    #region Methods
    public void toggle(bool toggled)
    {
        m_toggled = toggled;
        m_sprite.spriteName = toggled ? m_sprite_toggled : m_sprite_untoggled;
    }
    #endregion

    #region Fields (serialized)
    [SerializeField]
    private UISprite m_sprite;
    [SerializeField]
    private string m_sprite_untoggled;
    [SerializeField]
    private string m_sprite_toggled;

    private bool m_toggled;
    #endregion
}
