/*
 * Spawns visual effect prefabs by looking up a resource ID in one of three serialized lists
 * (animation event, maturation, miscellaneous), creating the instance through ResourceManager
 * under the temporary container, placing it, and calling its on_spawned before recording it in a
 * static list of live effects. The public overloads turn a key into a resource ID and funnel into
 * the private ResourceID overload; the Transform overloads then also copy the target's layer,
 * parent the effect to it and zero its local rotation. setup subscribes to the shared completion
 * event, whose listener sends each finished effect through return_to_pool, and shutdown
 * unsubscribes and pools every effect still tracked. The unit_test_ methods drive these paths
 * against the configured lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region VisualEffectsManager
/// <summary>
/// The visual effects manager spawns and pools visual effects as MonoBehaviour prefabs
/// declared in a serialized resource ID to file path mapping. Each prefab is expected
/// to implement the VisualEffectBase class and to call the centralized on visual effect
/// complete event on completion so that cleanup can happen here. Due to legacy particle
/// system's no ability to scale time, VisualEffectTimeScaled is used that controls the
/// visual effect based on the specified duration instead of the fixed particle system's
/// duration.
/// </summary>
#endregion
public class VisualEffectsManager : MonoBehaviourSingletonTycoon<VisualEffectsManager> {
  /// <summary>
  /// Parent that every effect is created under, and the parent an effect is moved back to after it
  /// is pooled away from another transform.
  /// </summary>
  [SerializeField] private Transform m_temp_object_container;

  [SerializeField] private List<VisualEffecttAnimEventResourceID> m_resource_ids_anim_event;
  [SerializeField] private List<VisualEffectMaturationResourceID> m_resource_ids_maturation;
  [SerializeField] private List<VisualEffectResourceID> m_resource_ids_miscellaneous;

	/// <summary>
	/// Effects that were spawned and not yet pooled; return_to_pool uses membership here to decide
	/// between pooling and destroying. It is static, so it is shared by all callers.
	/// </summary>
	static private List<VisualEffectBase> s_spawned_visual_effects = new List<VisualEffectBase>(100);

  /// <summary>
  /// Exposed so callers and tests can compare an effect's parent against the container effects are
  /// created under.
  /// </summary>
  public static Transform TempObjContainer { get { return Data.m_temp_object_container; } }
  
  /// <summary>
  /// Must run before spawned effects are pooled on completion, because the pooling is driven only
  /// by the completion event listener.
  /// </summary>
  public static void setup() {
    add_listeners();
  }

  /// <summary>
  /// Unsubscribes first so no completion callback arrives while the tracked list is being emptied.
  /// </summary>
  public static void shutdown() {
    remove_listeners();
    pool_all_visual_effects();
  }

  /// <summary>
  /// List.Find returns the first entry in list order that matches the lineage and whose threshold
  /// is at or below the time, so order decides the result. With thresholds listed as 5 then 0, a
  /// time of 3 skips 5 and takes 0, while a time of 7 takes 5; listed as 0 then 5, the 0 entry
  /// would always win. No match gives a null ID, which the private overload turns into a null
  /// result.
  /// </summary>
  public static VisualEffectBase spawn_visual_effect_maturation(LineageType lineage_type, double maturation_time, Transform t) {
    VisualEffectMaturationResourceID resource_id = Data.m_resource_ids_maturation.Find(delegate(VisualEffectMaturationResourceID x) {
      return x.LineageType == lineage_type && maturation_time >= x.MaturationThreshold;
    });
    // Binds to the private maturation overload, which checks for a null ID or Transform and
    // parents the effect to t.
    VisualEffectBase effect = spawn_visual_effect(resource_id, t);
    return effect;
  }

  /// <summary>
  /// Returns null when no entry has this animation event type; the effect is placed at the position
  /// and left under the temporary container with no duration override.
  /// </summary>
  public static VisualEffectBase spawn_visual_effect(VisualEffectAnimEventType anim_event_type, Vector3 position) {
    VisualEffecttAnimEventResourceID resource_id = Data.m_resource_ids_anim_event.Find(delegate(VisualEffecttAnimEventResourceID x) {
      return x.VisualEffectType == anim_event_type;
    });
    return resource_id == null ? null : spawn_visual_effect(resource_id.ResourceID, position);
  }

  /// <summary>
  /// A null target returns null before any lookup, so no effect is created for it.
  /// </summary>
  public static VisualEffectBase spawn_visual_effect(VisualEffectType visual_effect_type, Transform t, float duration_override = 0f) {
    if (t == null) {
      return null;
    }
    VisualEffectBase effect = spawn_visual_effect(visual_effect_type, t.position, duration_override);
    if (effect == null) {
      return null;
    }
    // Gives the effect the same layer as the object it follows.
    NGUITools.SetLayer(effect.gameObject, t.gameObject.layer);
    effect.Parent = t;
    // Position was set in world space during the spawn; after reparenting, the local rotation is
    // reset so the effect takes its orientation from t.
    effect.transform.localRotation = Quaternion.identity;
    return effect;
  }

  /// <summary>
  /// The default duration_override of 0 is forwarded unchanged; VisualEffectTimeScaled.on_spawned
  /// only rescales time for values above 0, so 0 keeps the prefab's own timing there.
  /// </summary>
  public static VisualEffectBase spawn_visual_effect(VisualEffectType visual_effect_type, Vector3 position, float duration_override = 0f) {
    VisualEffectResourceID resource_id = Data.m_resource_ids_miscellaneous.Find(delegate(VisualEffectResourceID x) {
      return x.VisualEffectType == visual_effect_type;
    });
    return resource_id == null ? null : spawn_visual_effect(resource_id.ResourceID, position, duration_override);
  }

  /// <summary>
  /// Looks up by maturation effect type rather than by lineage and threshold, then goes through the
  /// same parenting path as spawn_visual_effect_maturation.
  /// </summary>
  public static VisualEffectBase spawn_visual_effect(VisualEffectMaturationType visual_effect_type, Transform t, float duration_override = 0f) {
    VisualEffectMaturationResourceID resource_id = Data.m_resource_ids_maturation.Find(delegate(VisualEffectMaturationResourceID x) {
      return x.VisualEffectType == visual_effect_type;
    });
    return resource_id == null ? null : spawn_visual_effect(resource_id, t, duration_override);
  }

  public override void editor_validate() {
    m_resource_ids_anim_event.ForEach(delegate(VisualEffecttAnimEventResourceID x) {
      return;
    });
    m_resource_ids_maturation.ForEach(delegate(VisualEffectMaturationResourceID x) {
      return;
    });
    m_resource_ids_miscellaneous.ForEach(delegate(VisualEffectResourceID x) {
      return;
    });
  }

	/// <summary>
	/// Shared by both maturation entry points; it checks the ID and the Transform itself, so
	/// callers can pass a failed lookup straight in.
	/// </summary>
	private static VisualEffectBase spawn_visual_effect(VisualEffectMaturationResourceID resource_id, Transform t, float duration_override = 0f) {
		if (resource_id == null || t == null) {
			return null;
		}
    VisualEffectBase effect = spawn_visual_effect(resource_id.ResourceID, t.position, duration_override);
    if (effect != null) {
      NGUITools.SetLayer(effect.gameObject, t.gameObject.layer);
      effect.Parent = t;
      effect.transform.localRotation = Quaternion.identity;
    }
    return effect;
	}

	/// <summary>
	/// Every spawn path ends here. The order matters: the object is activated before on_spawned,
	/// because VisualEffectTimeScaled.on_spawned only reads particle systems that are active in the
	/// hierarchy, and would otherwise compute a LifeSpan of 0.
	/// </summary>
	private static VisualEffectBase spawn_visual_effect(ResourceID resouce_id, Vector3 position, float duration_override = 0f) {
		if (resouce_id == null) {
			return null;
		}
		VisualEffectBase effect = ResourceManager.create<VisualEffectBase>(resouce_id, Data.m_temp_object_container);
    if (effect == null) {
      return null;
    }
		effect.gameObject.SetActive(true);
    effect.Position = position;
    // When on_spawned reports failure, the effect is not added to the tracked list and the caller
    // receives null.
    if (!effect.on_spawned(duration_override)) {
      return null;
    }
    // Only effects that passed on_spawned are tracked, so only they take the pooling path in
    // return_to_pool.
    s_spawned_visual_effects.Add(effect);
    return effect;
	}

  /// <summary>
  /// Drops entries whose objects were destroyed (Unity compares these equal to null) before
  /// draining. Each return_to_pool call on a tracked entry removes it, so index 0 advances; a null
  /// left at index 0 would return early and never be removed.
  /// </summary>
  private static void pool_all_visual_effects() {
		s_spawned_visual_effects.RemoveAll(delegate(VisualEffectBase x) {
			return x == null;
		});
		while (s_spawned_visual_effects.Count > 0) {
      return_to_pool(s_spawned_visual_effects[0]);
    }
	}

	/// <summary>
	/// A tracked effect, or one that ResourceManager reports as already in its pool, is returned to
	/// the pool. Any other effect is destroyed. In both cases it is deactivated first.
	/// </summary>
	private static void return_to_pool(VisualEffectBase visual_effect) {
		if (visual_effect == null) {
			return;
		}
		visual_effect.gameObject.SetActive(false);
    // reparent on the next call instead of immediately
    if (visual_effect.Parent != Data.m_temp_object_container) {
      // Only effects parented elsewhere need moving back; the reparent is handed to wait_to_call
      // with a delay of 0 instead of running here.
      wait_to_call(delegate() {
        reset_parent(visual_effect);
      }, 0f);
    }
		// Handles effects that were never spawned through this manager, or that were already
		// removed from the tracked list, by destroying them rather than pooling them.
		if (!s_spawned_visual_effects.Contains(visual_effect) && !ResourceManager.resource_exists_in_pool<VisualEffectBase>(visual_effect)) {
			GameHelper.destroy_object(visual_effect);
			return;
		}
		s_spawned_visual_effects.Remove(visual_effect);
		ResourceManager.return_to_pool(visual_effect, false);
	}
    
  /// <summary>
  /// Runs from the deferred call, by which time the effect may have been destroyed, hence the null
  /// check.
  /// </summary>
  private static void reset_parent(VisualEffectBase visual_effect) {
    if (visual_effect != null) {
      visual_effect.Parent = Data.m_temp_object_container;
    }
  }

	/// <summary>
	/// Removing the handler before adding it keeps a single subscription when setup runs more than
	/// once. Removing a handler that is not subscribed leaves the event unchanged.
	/// </summary>
	private static void add_listeners() {
    // prevent duplication
    remove_listeners();
    // register callback to pool visual effect upon finish
		VisualEffectBase.on_visual_effect_complete_event += on_visual_effect_complete_listener;
	}

	private static void remove_listeners() {
		VisualEffectBase.on_visual_effect_complete_event -= on_visual_effect_complete_listener;
  }

  /// <summary>
  /// Every effect that raises the completion event while setup is active ends up here, including
  /// effects not spawned by this manager, which return_to_pool destroys.
  /// </summary>
  private static void on_visual_effect_complete_listener(VisualEffectBase visual_effect) {
    return_to_pool(visual_effect);
  }

  private static bool unit_test_TempObjContainer() {
    Unit.test(TempObjContainer == Data.m_temp_object_container);
    return true;
  }

  /// <summary>
  /// Passes setup to Unit.test as a delegate rather than calling it directly.
  /// </summary>
  private static bool unit_test_setup() {
    Unit.test(setup);
    return true;
  }

  /// <summary>
  /// Checks that shutdown leaves the tracked list allocated but empty.
  /// </summary>
  private static bool unit_test_shutdown() {
    shutdown();
    Unit.test(s_spawned_visual_effects != null);
    Unit.test(s_spawned_visual_effects.Count == 0);
    return true;
  }

  /// <summary>
  /// For every lineage, both times must find an entry and both null Transforms must yield null
  /// through the private overload's Transform check.
  /// </summary>
  private static bool unit_test_spawn_visual_effect_maturation() {
    for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i) {
      LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
      Unit.test(spawn_visual_effect_maturation(lineage_type, 1d, TempObjContainer) != null);
      Unit.test(spawn_visual_effect_maturation(lineage_type, 0d, TempObjContainer) != null);
      Unit.test(spawn_visual_effect_maturation(lineage_type, 1d, null) == null);
      Unit.test(spawn_visual_effect_maturation(lineage_type, 0d, null) == null);
    }
    return true;
  }

  private static bool unit_test_spawn_visual_effect() {
    List<VisualEffecttAnimEventResourceID> anim_event_resource_ids = Data.m_resource_ids_anim_event;
    List<VisualEffectMaturationResourceID> maturation_resource_ids = Data.m_resource_ids_maturation;
    List<VisualEffectResourceID> misc_resource_ids = Data.m_resource_ids_miscellaneous;
    VisualEffectBase visual_effect = null;
    ResourceID resource_id = null;
    // asserts for null cases
    Unit.test(spawn_visual_effect((VisualEffectMaturationResourceID)null, (Transform)null) == null);
    Unit.test(spawn_visual_effect((ResourceID)null, Vector3.zero) == null);
    Unit.test(spawn_visual_effect((VisualEffectMaturationResourceID)null, TempObjContainer) == null);
    Unit.test(spawn_visual_effect(VisualEffectAnimEventType.Invalid, Vector3.zero) == null);
    Unit.test(spawn_visual_effect(VisualEffectMaturationType.Invalid, (Transform)null) == null);
    Unit.test(spawn_visual_effect(VisualEffectMaturationType.Invalid, TempObjContainer) == null);
    // Returns at the Transform null check before the list is searched.
    Unit.test(spawn_visual_effect(VisualEffectType.Invalid, (Transform)null) == null);
    Unit.test(spawn_visual_effect(VisualEffectType.Invalid, TempObjContainer) == null);
    // anim event cases
    for (int i = 0; i < anim_event_resource_ids.Count; ++i) {
      VisualEffecttAnimEventResourceID anim_event_resource_id = anim_event_resource_ids[i];
      VisualEffectAnimEventType anim_event_type = anim_event_resource_id.VisualEffectType;
      resource_id = anim_event_resource_id.ResourceID;
      // Each anim event entry is spawned twice, once by raw ID and once by its key, and both must
      // land at the position and carry the entry's file path.
      visual_effect = spawn_visual_effect(resource_id, Vector3.one);
      Unit.test(visual_effect != null);
      Unit.test(visual_effect.transform.position == Vector3.one);
      Unit.test(visual_effect.ResourceFilePath == resource_id.FilePath);
			visual_effect = spawn_visual_effect(anim_event_type, Vector3.one);
			Unit.test(visual_effect != null);
			Unit.test(visual_effect.transform.position == Vector3.one);
			Unit.test(visual_effect.ResourceFilePath == resource_id.FilePath);
    }
    // maturation cases
    for (int i = 0; i < maturation_resource_ids.Count; ++i) {
      VisualEffectMaturationResourceID maturation_resource_id = maturation_resource_ids[i];
      VisualEffectMaturationType maturation_type = maturation_resource_id.VisualEffectType;
      resource_id = maturation_resource_id.ResourceID;
      // A null Transform must fail whether the entry or its type is passed.
      Unit.test(spawn_visual_effect(maturation_resource_id, (Transform)null) == null);
      Unit.test(spawn_visual_effect(maturation_type, (Transform)null) == null);
      visual_effect = spawn_visual_effect(resource_id, Vector3.one);
      Unit.test(visual_effect != null);
      Unit.test(visual_effect.transform.position == Vector3.one);
      Unit.test(visual_effect.ResourceFilePath == resource_id.FilePath);
			// The Transform overloads must parent the effect to the given container.
			visual_effect = spawn_visual_effect(maturation_resource_id, TempObjContainer);
			Unit.test(visual_effect != null);
			Unit.test(visual_effect.transform.parent == TempObjContainer);
      Unit.test(visual_effect.ResourceFilePath == resource_id.FilePath);
			visual_effect = spawn_visual_effect(maturation_type, TempObjContainer);
			Unit.test(visual_effect != null);
			Unit.test(visual_effect.transform.parent == TempObjContainer);
    }
    // miscellaneous
    for (int i = 0; i < misc_resource_ids.Count; ++i) {
      VisualEffectResourceID misc_resource_id = misc_resource_ids[i];
      VisualEffectType misc_type = misc_resource_id.VisualEffectType;
      resource_id = misc_resource_id.ResourceID;
      // A null Transform must fail even for a key that exists in the list.
      Unit.test(spawn_visual_effect(misc_type, (Transform)null) == null);
      visual_effect = spawn_visual_effect(resource_id, Vector3.one);
      Unit.test(visual_effect != null);
      Unit.test(visual_effect.transform.position == Vector3.one);
      Unit.test(visual_effect.ResourceFilePath == resource_id.FilePath);
			visual_effect = spawn_visual_effect(misc_type, Vector3.one);
			Unit.test(visual_effect != null);
			Unit.test(visual_effect.transform.position == Vector3.one);
			visual_effect = spawn_visual_effect(misc_type, TempObjContainer);
			Unit.test(visual_effect != null);
			Unit.test(visual_effect.transform.parent == TempObjContainer);
    }
    return true;
  }

  /// <summary>
  /// Checks that draining leaves the tracked list allocated and empty.
  /// </summary>
  private static bool unit_test_pool_all_visual_effects() {
    pool_all_visual_effects();
    Unit.test(s_spawned_visual_effects != null);
    Unit.test(s_spawned_visual_effects.Count == 0);
    return true;
  }

  /// <summary>
  /// A null effect must return without error; each spawned effect must end up inactive and
  /// untracked.
  /// </summary>
  private static bool unit_test_return_to_pool() {
    // null case
    return_to_pool(null);
    // other cases
    List<VisualEffecttAnimEventResourceID> anim_event_resource_ids = Data.m_resource_ids_anim_event;
    List<VisualEffectMaturationResourceID> maturation_resource_ids = Data.m_resource_ids_maturation;
    List<VisualEffectResourceID> misc_resource_ids = Data.m_resource_ids_miscellaneous;
    for (int i = 0; i < anim_event_resource_ids.Count; ++i) {
      VisualEffecttAnimEventResourceID anim_event_resource_id = anim_event_resource_ids[i];
      VisualEffectAnimEventType anim_event_type = anim_event_resource_id.VisualEffectType;
      VisualEffectBase visual_effect = spawn_visual_effect(anim_event_type, Vector3.zero);
      Unit.test(visual_effect != null);
      return_to_pool(visual_effect);
      Unit.test(!GameHelperTycoon.is_active(visual_effect, false));
      Unit.test(!s_spawned_visual_effects.Contains(visual_effect));
    }
    for (int i = 0; i < maturation_resource_ids.Count; ++i) {
      VisualEffectMaturationResourceID maturation_resource_id = maturation_resource_ids[i];
      VisualEffectMaturationType maturation_type = maturation_resource_id.VisualEffectType;
      VisualEffectBase visual_effect = spawn_visual_effect(maturation_type, TempObjContainer);
      Unit.test(visual_effect != null);
      return_to_pool(visual_effect);
      Unit.test(!GameHelperTycoon.is_active(visual_effect, false));
      Unit.test(!s_spawned_visual_effects.Contains(visual_effect));
    }
    for (int i = 0; i < misc_resource_ids.Count; ++i) {
      VisualEffectResourceID misc_resource_id = misc_resource_ids[i];
      VisualEffectType misc_type = misc_resource_id.VisualEffectType;
      VisualEffectBase visual_effect = spawn_visual_effect(misc_type, TempObjContainer);
      Unit.test(visual_effect != null);
      return_to_pool(visual_effect);
      Unit.test(!GameHelperTycoon.is_active(visual_effect, false));
      Unit.test(!s_spawned_visual_effects.Contains(visual_effect));
    }
    return true;
  }

  /// <summary>
  /// Spawns under Main.RecyclingBin so reset_parent has a different parent to move the effect away
  /// from.
  /// </summary>
  private static bool unit_test_reset_parent() {
    List<VisualEffectMaturationResourceID> maturation_resource_ids = Data.m_resource_ids_maturation;
    List<VisualEffectResourceID> misc_resource_ids = Data.m_resource_ids_miscellaneous;
    for (int i = 0; i < maturation_resource_ids.Count; ++i) {
      VisualEffectMaturationResourceID maturation_resource_id = maturation_resource_ids[i];
      VisualEffectMaturationType maturation_type = maturation_resource_id.VisualEffectType;
      VisualEffectBase visual_effect = spawn_visual_effect(maturation_type, Main.RecyclingBin);
      Unit.test(visual_effect != null);
      reset_parent(visual_effect);
      Unit.test(visual_effect.transform.parent == TempObjContainer);
    }
    for (int i = 0; i < misc_resource_ids.Count; ++i) {
      VisualEffectResourceID misc_resource_id = misc_resource_ids[i];
      VisualEffectType misc_type = misc_resource_id.VisualEffectType;
      VisualEffectBase visual_effect = spawn_visual_effect(misc_type, Main.RecyclingBin);
      Unit.test(visual_effect != null);
      reset_parent(visual_effect);
      Unit.test(visual_effect.transform.parent == TempObjContainer);
    }
    return true;
  }

  /// <summary>
  /// Passes the null-effect call to Unit.test as a delegate; return_to_pool returns early on null.
  /// </summary>
  private static bool unit_test_on_visual_effect_complete_listener() {
    Unit.test(
      delegate() {
        on_visual_effect_complete_listener(null);
      });
    return true;
  }

  /// <summary>
  /// Same remove-then-add step as add_listeners, so repeated calls register once.
  /// </summary>
  private static void unit_test_add_listener() {
    UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
    UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
  }

	/// <summary>
	/// Calls stop_all_coroutines each time a unit test run starts.
	/// </summary>
	private static void on_unit_test_start_listener() {
		stop_all_coroutines();
  }
}
