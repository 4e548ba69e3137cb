/*
 * Shows a one-off text message with an optional icon sprite for a given duration. request sets the
 * wait, text and icon and then calls show. The toast stays relevant while m_remaining_wait is
 * positive, and the countdown starts once the show tweens end.
 */
using UnityEngine;

public class ToastMessage : ToastBase {
    [SerializeField] private UISprite m_icon;
    [SerializeField] private UILabel m_message;

    public void request(string message, float wait_duration = -1f, string sprite_name = null) {
        // A duration of zero or below, including the default -1, falls back to m_wait_duration.
        m_remaining_wait = wait_duration > 0f ? wait_duration : m_wait_duration;

        UIHelper.set_value(m_message, message);

        // Without an icon widget or a sprite name, the icon keeps its previous sprite.
        if (m_icon != null && !string.IsNullOrEmpty(sprite_name)) {
            m_icon.spriteName = sprite_name;
        }

        show();
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        return m_remaining_wait > 0f;
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        StartCoroutine(waiting_coroutine());
    }
}
