/*
 * An abstract Unity component holding the settings for one sound: its type, volume, the minimum
 * delay between plays, and whether it pauses with the world. Subclasses decide how AudioClip
 * supplies a clip. The sound type also provides the name, ID and sort weight for ISortable.
 */
using System.Diagnostics;
using UnityEngine;


public abstract class SoundItemBase :
  MonoBehaviour,
  ISortable {
  [SerializeField] private SoundType m_sound = SoundType.Invalid;
  [SerializeField] private float m_volume = 1.0f;
  [SerializeField] private float m_delay_between_plays;
  [SerializeField] private bool m_pause_with_world;


  public abstract AudioClip AudioClip {
    get;
    }

  public float LastPlayTime {
    get; set;
    }

  public SoundType SoundType {
    get { return m_sound; }
    }

  public float Volume {
    get { return m_volume; }
    set { m_volume = value; }
    }

  public float DelayBetweenPlays {
    get { return m_delay_between_plays; }
    }

  public bool PauseWithWorld {
    get { return m_pause_with_world; }
    }


  #region ISortable implementation
  public string DisplayName {
    get { return m_sound.ToString(); }
    }

  public int SortWeight {
    // Items sort by the numeric value of their SoundType.
    get { return (int)m_sound; }
    }

  public string UniqueID {
    get { return m_sound.ToString(); }
    }
  #endregion


  /// <summary>
  /// Because of the Conditional attribute, calls to this method are removed from any build where
  /// UNITY_EDITOR isn't defined.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  public virtual void editor_validate() {
    }


  protected virtual void Awake() {
    // The last play is placed one full delay before time zero, so the delay has already passed at
    // startup; with a 0.5 s delay, LastPlayTime starts at -0.5.
    LastPlayTime = -DelayBetweenPlays;
    }
  }
