/*
 * A sound item that loads its clip through ResourceManager by resource ID the first time it is
 * read, then keeps it.
 */
using UnityEngine;


public class SoundItemResource :
  SoundItemBase {
  [SerializeField] protected ResourceID m_resource_id;
  protected AudioClip m_audio_clip = null;


  public override AudioClip AudioClip {
    get {
      // If a load returns null, the field stays null and the next read tries to load again.
      if (m_audio_clip == null)
        m_audio_clip = ResourceManager.load<AudioClip>(m_resource_id);
      return m_audio_clip;
      }
    }


  public override void editor_validate() {
    }


  protected override void Awake() {
    base.Awake();
    }
  }
