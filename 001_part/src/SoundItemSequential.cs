/*
 * A sound item that steps through its clips in order, returning one clip per read of AudioClip.
 */
using UnityEngine;


public class SoundItemSequential :
  SoundItemBase {
  [SerializeField] private AudioClip[] m_audio_clips;

  private AudioClip m_current_sound;
  private int m_index;


  public override AudioClip AudioClip {
    get {
      if (m_audio_clips.Length == 0) {
        return null;
        }

      m_current_sound = m_audio_clips[m_index];
      // After the last clip the index wraps to 0; with three clips, reads return indexes 0, 1, 2,
      // 0.
      m_index = (m_index + 1 >= m_audio_clips.Length) ? 0 : m_index + 1;

      return m_current_sound;
      }
    }
  }
