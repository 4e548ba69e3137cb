/*
 * A sound item that returns a random clip from its array each time AudioClip is read.
 */
using UnityEngine;


public class SoundItemRandom :
  SoundItemBase {
  [SerializeField] private AudioClip[] m_audio_clips;


  public override AudioClip AudioClip {
    get {
      return m_audio_clips.get_random_entry();
      }
    }
  }
