/*
 * A sound item that returns the single clip assigned in the inspector.
 */
using UnityEngine;


public class SoundItemNormal :
  SoundItemBase {
  [SerializeField] private AudioClip m_audio_clip;


  public override AudioClip AudioClip {
    get {
      return m_audio_clip;
      }
    }
  }
