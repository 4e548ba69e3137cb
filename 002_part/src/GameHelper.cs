/*
 * Unity helpers shared across the game: creating singleton objects and tracking them by object
 * name, name-sorted component lookups under a transform, walking and destroying hierarchies,
 * parenting and copying local transforms, picking an object by screen raycast, and coroutine
 * helpers for delayed calls and position lerps. Destruction picks Destroy during play and
 * DestroyImmediate in the editor, so these helpers work in both modes. The static IsWorldPaused
 * flag is shared state: lerp_position_coroutine stops advancing while it is set. The singleton
 * registry is a static dictionary that lives for the whole session and is pruned of destroyed
 * entries on each new singleton request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

public static partial class GameHelper
{
    private const float RAY_CAST_DISTANCE = 100.0f;

    private const string DIRECTORY_PATH_ASSETS = "Assets/";
    private const string DIRECTORY_PATH_DLC = DIRECTORY_PATH_ASSETS + "DLC/";
    private const string DIRECTORY_PATH_RESOURCES = DIRECTORY_PATH_ASSETS + "Resources/";

    private const string META_FILE_EXTENSION = ".meta";
    private const string META_FILE_LABELS_KEY = "labels:\n";
    private const string META_FILE_LABELS_ELEMENT_INDICATOR = "- ";
    private const char NEW_LINE_CHAR = '\n';

    /// <summary>
    /// Shared yield instructions that coroutines can return repeatedly instead of building a new
    /// one each time.
    /// </summary>
    public static readonly UnityEngine.YieldInstruction WAIT_FOR_END_OF_FRAME = new UnityEngine.WaitForEndOfFrame();
    public static readonly UnityEngine.YieldInstruction WAIT_FOR_FIXED_UPDATE = new UnityEngine.WaitForFixedUpdate();
    public static readonly UnityEngine.YieldInstruction WAIT_FOR_DECISECOND = new UnityEngine.WaitForSeconds(0.1f);
    public static readonly UnityEngine.YieldInstruction WAIT_FOR_HALF_SECOND = new UnityEngine.WaitForSeconds(0.5f);
    public static readonly UnityEngine.YieldInstruction WAIT_FOR_SECOND = new UnityEngine.WaitForSeconds(1.0f);
    public static readonly UnityEngine.YieldInstruction WAIT_FOR_SECONDS_02 = new UnityEngine.WaitForSeconds(2.0f);
    public static readonly UnityEngine.YieldInstruction WAIT_FOR_SECONDS_05 = new UnityEngine.WaitForSeconds(5.0f);

    public const int SECONDS_IN_MINUTE = 60;
    public const int SECONDS_PER_HOUR = 60 * SECONDS_IN_MINUTE;
    /// <summary>
    /// 24 × 60 × 60 gives 86,400 seconds.
    /// </summary>
    public const int SECONDS_PER_DAY = 24 * SECONDS_PER_HOUR;

    // Instantiated Singletons
    private static Dictionary<string, UnityEngine.MonoBehaviour> s_instantiated_singletons = new Dictionary<string, UnityEngine.MonoBehaviour>();

    private static bool m_world_paused = false;

    /// <summary>
    /// Read each frame by lerp_position_coroutine, which freezes its progress while this is true.
    /// </summary>
    public static bool IsWorldPaused
    {
        get { return m_world_paused; }
        set { m_world_paused = value; }
    }

    /// <summary>
    /// Uses the GameObject the given script sits on as the prefab.
    /// </summary>
    public static T instantiate_singleton<T>(T script) where T : UnityEngine.MonoBehaviour
    {
        return instantiate_singleton<T>(script.gameObject);
    }

    /// <summary>
    /// Creates a singleton of type T, from the prefab or, when the prefab is null, on a new empty
    /// GameObject named after T, and registers it by object name. Returns null if a live entry of
    /// exactly type T is already registered.
    /// </summary>
    public static T instantiate_singleton<T>(UnityEngine.GameObject prefab) where T : UnityEngine.MonoBehaviour
    {
        var key_ids_to_destroy = new List<string>();

        // NOTE:
        // We have to remove any destroyed instantiated objects from our
        // collection and also check for clashing instances.  
        //
        // This deals with a rare cornercase when destroying and removing a singleton 
        // and it's children within one frame.  The dictionary will
        // have non_null entries, but the objects/type and
        // their references will be null.

        foreach (var pair in s_instantiated_singletons)
        {
            // Unity's overloaded == reports destroyed objects as null, which is how stale entries
            // are found here.
            if (pair.Value == null)
            {
                key_ids_to_destroy.Add(pair.Key);
            }
            else if (pair.Value.GetType() == typeof(T))
            {
                // Only the exact runtime type counts, so a subclass of T registered earlier is not
                // seen as a duplicate.
                UnityEngine.Debug.LogError("Duplicate Instantiation Detected! " + pair.Key);
                return null;
            }
        }

        // Removal happens after the loop because a Dictionary cannot change while it is being
        // enumerated.
        foreach (var key_id in key_ids_to_destroy)
        {
            s_instantiated_singletons.Remove(key_id);
        }

        T script = null;
        UnityEngine.GameObject instance = null;

        // If the prefab is null, create the object from code.
        if (prefab == null)
        {
            instance = new UnityEngine.GameObject(typeof(T).Name);
            script = instance.AddComponent<T>();
        }
        else
        {
            // If the prefab has no T component, script stays null and a null entry is stored,
            // which the next call prunes.
            instance = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
            script = instance.GetComponent<T>();
        }

        // The key is the name after "(Clone)" is stripped, so prefab "Audio" is stored as "Audio";
        // a later singleton with the same name replaces that entry.
        if (instance != null)
        {
            // Remove (Clone) from the name.
            instance.name = instance.name.Replace("(Clone)", null);

            // Put it into my dictionary.
            s_instantiated_singletons[instance.name] = script;
        }

        return script;
    }

    public static T[] get_sorted_component_list<T>(this UnityEngine.MonoBehaviour script, bool include_inactive = false) where T : UnityEngine.Component
    {
        return get_sorted_component_list<T>(script.gameObject, include_inactive);
    }

    /// <summary>
    /// GetComponentsInChildren includes obj itself and all descendants; the result is sorted with
    /// string.CompareTo, which compares names by the current culture.
    /// </summary>
    public static T[] get_sorted_component_list<T>(this UnityEngine.GameObject obj, bool include_inactive = false) where T : UnityEngine.Component
    {
        var list = obj.GetComponentsInChildren<T>(include_inactive);
        Array.Sort(list, (x, y) => x.name.CompareTo(y.name));
        return list;
    }

    public static T[] get_components_in_direct_children<T>(this UnityEngine.MonoBehaviour script, bool include_inactive = false) where T : UnityEngine.Component
    {
        return get_components_in_direct_children<T>(script.transform, include_inactive);
    }

    /// <summary>
    /// Checks only immediate children and takes at most one T from each (the first GetComponent
    /// finds); the child's activeSelf decides the inactive filter, not its parent chain.
    /// </summary>
    public static T[] get_components_in_direct_children<T>(this UnityEngine.Transform transform, bool include_inactive = false) where T : UnityEngine.Component
    {
        var list = new List<T>(transform.childCount);

        foreach (UnityEngine.Transform child in transform)
        {
            if (child == transform)
            {
                continue;
            }

            if (!child.gameObject.activeSelf && !include_inactive)
            {
                continue;
            }

            var component = child.GetComponent<T>();
            if (component != null)
            {
                list.Add(component);
            }
        }

        return list.ToArray();
    }

    public static T[] get_sorted_components_in_direct_children<T>(this UnityEngine.MonoBehaviour script, bool include_inactive = false) where T : UnityEngine.Component
    {
        return get_sorted_components_in_direct_children<T>(script.transform, include_inactive);
    }

    public static T[] get_sorted_components_in_direct_children<T>(this UnityEngine.Transform transform, bool include_inactive = false) where T : UnityEngine.Component
    {
        var list = get_components_in_direct_children<T>(transform, include_inactive);
        Array.Sort(list, (x, y) => x.name.CompareTo(y.name));
        return list;
    }

    public static T[] get_sorted_components_in_children<T>(this UnityEngine.MonoBehaviour script, int depth = 0, bool include_inactive = false) where T : UnityEngine.Component
    {
        return get_sorted_components_in_children<T>(script.transform, depth, include_inactive);
    }

    /// <summary>
    /// Returns components on objects exactly depth + 1 levels below transform, skipping the levels
    /// between; depth 1 gives the grandchildren's components. A negative depth never reaches 0, so
    /// it returns an empty array.
    /// </summary>
    public static T[] get_sorted_components_in_children<T>(this UnityEngine.Transform transform, int depth = 0, bool include_inactive = false) where T : UnityEngine.Component
    {
        if (depth == 0)
        {
            // include_inactive is forwarded at depth 0 so inactive direct children follow the
            // caller's choice.
            return get_sorted_components_in_direct_children<T>(transform, include_inactive);
        }

        var list = new List<T>(transform.childCount);

        foreach (UnityEngine.Transform child in transform)
        {
            if (child == transform)
            {
                continue;
            }

            if (!child.gameObject.activeSelf && !include_inactive)
            {
                continue;
            }

            // Each branch filters inactive children at its own level, so an inactive child hides
            // its whole subtree unless include_inactive is set.
            list.AddRange(get_sorted_components_in_children<T>(child, depth - 1, include_inactive));
        }

        // The sub-results are sorted again because they were only sorted within each branch.
        list.Sort((x, y) => x.name.CompareTo(y.name));

        return list.ToArray();
    }

    /// <summary>
    /// Sets enabled on every element and skips null entries.
    /// </summary>
    public static void set_enabled<T>(this IList<T> source, bool value) where T : UnityEngine.MonoBehaviour
    {
        for (int i = 0; i < source.Count; ++i)
        {
            if (source[i] != null)
            {
                T element = source[i];
                element.enabled = value;
            }
        }
    }

    /// <summary>
    /// Returns parent and all descendants in depth-first pre-order, so a parent always comes before
    /// its children; inactive objects are included.
    /// </summary>
    public static List<UnityEngine.GameObject> get_game_objects_in_hierarchy(UnityEngine.GameObject parent)
    {
        var list = new List<UnityEngine.GameObject>
        {
            parent
        };

        foreach (UnityEngine.Transform child in parent.transform)
        {
            list.AddRange(get_game_objects_in_hierarchy(child.gameObject));
        }

        return list;
    }

    /// <summary>
    /// True only when parent is a strict ancestor of child, found by walking child's parent chain
    /// up to the root; the same transform passed twice gives false, as does a null argument.
    /// </summary>
    public static bool is_in_hierarchy(UnityEngine.Transform parent, UnityEngine.Transform child)
    {
        while (parent != null && child != null)
        {
            if (child.parent == null)
            {
                return false;
            }

            if (child.parent == parent)
            {
                return true;
            }

            child = child.parent;
        }

        return false;
    }

    /// <summary>
    /// Strips children first, then removes every component not in the kept list from obj. obj
    /// itself is destroyed only when it keeps no visual component and has no children.
    /// </summary>
    public static void strip_down_to_visual_only(UnityEngine.GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        foreach (UnityEngine.Transform child in obj.transform)
        {
            strip_down_to_visual_only(child.gameObject);
        }

        var has_visual = false;
        var components = obj.GetComponents<UnityEngine.Component>();
        foreach (var comp in components)
        {
            // NOTE:
            // This is not an exhaustive list of all component types that need to be skip,
            // if we encounter a component that should not get destroyed we can always add it to the list.
            if (comp is UnityEngine.Transform ||
                comp is UnityEngine.MeshRenderer ||
                comp is UnityEngine.SpriteRenderer ||
                comp is UnityEngine.MeshFilter ||
                comp is UnityEngine.Animator ||
                comp is UnityEngine.Animation ||
                comp is UnityEngine.ParticleSystem)
            {
                // Transform is kept but does not count as visual, so an object left with only a
                // Transform can be removed.
                if (!(comp is UnityEngine.Transform))
                {
                    has_visual = true;
                }
                continue;
            }

            UnityEngine.Object.Destroy(comp);
        }

        // Uses the kept components recorded above, because Destroy does not remove the others
        // until the end of the frame.
        if (!has_visual && obj.transform.childCount == 0)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    /// <summary>
    /// Children are gathered first because DestroyImmediate in the editor would change the
    /// transform's child list while it is being enumerated.
    /// </summary>
    public static void destroy_children(this UnityEngine.Component parent)
    {
        var children_to_destroy = new List<UnityEngine.GameObject>();
        foreach (UnityEngine.Transform child in parent.transform)
        {
            children_to_destroy.Add(child.gameObject);
        }

        children_to_destroy.ForEach(
            (child) =>
            {
                destroy(child);
            });
    }

    public static void destroy_children_with_component<T>(this UnityEngine.Component parent) where T : UnityEngine.Component
    {
        var children_to_destroy = new List<UnityEngine.GameObject>();
        foreach (UnityEngine.Transform child in parent.transform)
        {
            var component = child.GetComponent<T>();
            if (component != null)
            {
                children_to_destroy.Add(child.gameObject);
            }
        }

        children_to_destroy.ForEach(
            (child) =>
            {
                destroy(child);
            });
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame and used only during play; in the editor,
    /// outside play, Unity needs DestroyImmediate.
    /// </summary>
    public static void destroy(UnityEngine.GameObject game_object)
    {
        if (game_object == null)
        {
            return;
        }

        if (UnityEngine.Application.isPlaying)
        {
            UnityEngine.Object.Destroy(game_object);
        }
        else
        {
            UnityEngine.Object.DestroyImmediate(game_object);
        }
    }

    /// <summary>
    /// Same play/editor split as destroy, for a single component rather than its whole GameObject.
    /// </summary>
    public static void destroy_component(UnityEngine.Component component)
    {
        if (component == null)
        {
            return;
        }

        if (UnityEngine.Application.isPlaying)
        {
            UnityEngine.Object.Destroy(component);
        }
        else
        {
            UnityEngine.Object.DestroyImmediate(component);
        }
    }

    /// <summary>
    /// Destroys the component's whole GameObject, not just the component.
    /// </summary>
    public static void destroy_object(UnityEngine.Component component)
    {
        if (component == null)
        {
            return;
        }

        GameHelper.destroy(component.gameObject);
    }

    /// <summary>
    /// Reparents child and then either restores its previous local position, rotation and scale or
    /// resets them to zero, identity and one.
    /// </summary>
    public static void add_child_to_parent(this UnityEngine.Transform child, UnityEngine.Transform parent, bool preserve_local = false)
    {
        // A child already under this parent returns here, so its locals are left untouched even
        // when preserve_local is false.
        if (child.parent == parent)
        {
            return;
        }

        if (child != null && parent != null)
        {
            var child_local_position = UnityEngine.Vector3.zero;
            var child_local_rotation = UnityEngine.Quaternion.identity;
            var child_local_scale = UnityEngine.Vector3.one;

            if (preserve_local)
            {
                child_local_position = child.localPosition;
                child_local_rotation = child.localRotation;
                child_local_scale = child.localScale;
            }

            // Setting the parent first prevents a one-time teleporting issue
            child.parent = parent;

            // Unity keeps the world pose on reparenting, so the locals must be written again after
            // the parent changes.
            if (preserve_local)
            {
                child.localPosition = child_local_position;
                child.localRotation = child_local_rotation;
                child.localScale = child_local_scale;
            }
            else
            {
                child.localPosition = UnityEngine.Vector3.zero;
                child.localRotation = UnityEngine.Quaternion.identity;
                child.localScale = UnityEngine.Vector3.one;
            }
        }
    }

    /// <summary>
    /// Casts a ray from the given screen point through the camera, or Camera.main when none is
    /// passed, and returns the object of the first collider hit within 100 units on layer_mask;
    /// returns null if there is no camera or no hit.
    /// </summary>
    public static UnityEngine.GameObject get_object_from_screen_position(UnityEngine.Vector2 screen_position, int layer_mask, UnityEngine.Camera camera = null)
    {
        if (camera == null)
        {
            camera = UnityEngine.Camera.main;
        }

        if (camera != null)
        {
            UnityEngine.RaycastHit hit_info;
            var ray = camera.ScreenPointToRay(screen_position);
            if (UnityEngine.Physics.Raycast(ray, out hit_info, RAY_CAST_DISTANCE, layer_mask))
            {
                // This is the collider's own object, which can be a child of the object that holds
                // the Rigidbody.
                return hit_info.collider.gameObject;
            }
        }

        return null;
    }

    public static void reset_locals(this UnityEngine.Transform transform)
    {
        transform.localPosition = MathHelper.VECTOR3_ZERO;
        transform.localRotation = MathHelper.QUATERNION_IDENTITY;
        transform.localScale = MathHelper.VECTOR3_ONE;
    }

    public static void set_locals(this UnityEngine.GameObject copy_to, UnityEngine.GameObject copy_from)
    {
        copy_to.transform.set_locals(copy_from.transform);
    }

    public static void set_locals(this UnityEngine.GameObject copy_to, UnityEngine.Transform copy_from)
    {
        copy_to.transform.set_locals(copy_from);
    }

    public static void set_locals(this UnityEngine.Transform copy_to, UnityEngine.GameObject copy_from)
    {
        copy_to.set_locals(copy_from.transform);
    }

    /// <summary>
    /// All the set_locals overloads end here and copy the local position, rotation and scale only;
    /// the parent is not changed.
    /// </summary>
    public static void set_locals(this UnityEngine.Transform copy_to, UnityEngine.Transform copy_from)
    {
        copy_to.localPosition = copy_from.localPosition;
        copy_to.localRotation = copy_from.localRotation;
        copy_to.localScale = copy_from.localScale;
    }

    /// <summary>
    /// Copies entries whose key is a T and whose value is a U and drops the others without error; a
    /// null value fails the is check and is dropped too. A null hashtable returns null.
    /// </summary>
    public static Dictionary<T, U> to_dictionary<T, U>(this System.Collections.Hashtable hashtable)
    {
        if (hashtable == null)
        {
            return null;
        }

        var dictionary = new Dictionary<T, U>(hashtable.Count);
        foreach (System.Collections.DictionaryEntry pair in hashtable)
        {
            if (pair.Key is T && pair.Value is U)
            {
                dictionary.Add((T)pair.Key, (U)pair.Value);
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Builds a path from the active scene's name and every ancestor name; "Gun" under "Player"
    /// under root "World" in scene "Main" gives "Main/World/Player/Gun".
    /// </summary>
    public static string get_game_object_hierarchy(UnityEngine.Transform transform)
    {
        if (transform == null)
        {
            return string.Empty;
        }

        string result = null;

        // This is the active scene, which need not be the scene the transform belongs to.
        result = SceneManager.GetActiveScene().name;

        string suffix = string.Empty;
        suffix += get_game_object_scene_hierarchy(transform.parent);

        result = result + suffix + "/" + transform.name;

        return result;
    }

    /// <summary>
    /// Recurses to the root first so the names come out from the top down, each one preceded by
    /// "/".
    /// </summary>
    public static string get_game_object_scene_hierarchy(UnityEngine.Transform transform)
    {
        if (transform == null)
        {
            return string.Empty;
        }

        string suffix = string.Empty;
        suffix += get_game_object_scene_hierarchy(transform.parent);

        return suffix + "/" + transform.name;
    }

    /// <summary>
    /// Returns true with the given probability; values at or below 0 never pass, and values at or
    /// above 1 always pass.
    /// </summary>
    public static bool chance_check(float chance)
    {
        if (chance <= 0.0f)
        {
            return false;
        }

        if (chance >= 1.0f)
        {
            return true;
        }

        // True when the random value is below chance; with chance 0.25, a roll of 0.1 passes and
        // 0.4 fails.
        return ((UnityEngine.Random.value - chance) < 0.0f);
    }

    /// <summary>
    /// Searches immediate children only and returns the first with an exact name match, or null.
    /// </summary>
    public static UnityEngine.Transform find_transform_in_children(this UnityEngine.Transform source, string name)
    {
        foreach (UnityEngine.Transform child in source)
        {
            if (child.name == name)
            {
                return child;
            }
        }

        return null;
    }

    /// <summary>
    /// stop_all_first stops every coroutine running on this script, not only ones started through
    /// this helper.
    /// </summary>
    public static void start_coroutine(this UnityEngine.MonoBehaviour script, System.Collections.IEnumerator routine, bool stop_all_first)
    {
        if (stop_all_first)
        {
            script.StopAllCoroutines();
        }

        script.StartCoroutine(routine);
    }

    /// <summary>
    /// Creates a child GameObject under parent with zero local position, identity rotation and unit
    /// scale, and returns a T on it.
    /// </summary>
    public static T add_child<T>(this UnityEngine.MonoBehaviour parent, string child_name) where T : UnityEngine.Component
    {
        var child = new UnityEngine.GameObject(child_name);
        child.transform.parent = parent.transform;
        child.transform.reset_locals();

        // Every GameObject already has a Transform and cannot get a second one, so the existing
        // one is returned.
        if (typeof(T) == typeof(UnityEngine.Transform))
        {
            return child.transform as T;
        }
        else
        {
            return child.AddComponent<T>();
        }
    }

    /// <summary>
    /// Instantiates the component's whole GameObject and returns the matching component on the
    /// copy.
    /// </summary>
    public static T clone<T>(this T comp, bool in_place = true) where T : UnityEngine.Component
    {
        var new_obj = UnityEngine.Object.Instantiate(comp.gameObject);
        if (new_obj == null)
        {
            return null;
        }

        // In place, the copy gets the original's parent and locals; otherwise it is left as
        // Instantiate placed it, with no parent.
        if (in_place)
        {
            new_obj.transform.parent = comp.transform.parent;
            new_obj.transform.localPosition = comp.transform.localPosition;
            new_obj.transform.localRotation = comp.transform.localRotation;
            new_obj.transform.localScale = comp.transform.localScale;
        }

        return new_obj.GetComponent<T>();
    }

    /// <summary>
    /// Runs action once after the delay and/or end of frame; returns null without scheduling
    /// anything when the object is inactive in the hierarchy, since Unity cannot start a coroutine
    /// there.
    /// </summary>
    public static UnityEngine.Coroutine wait_to_call(this UnityEngine.MonoBehaviour script, System.Action action, float delay = 0.0f, bool end_of_frame = false)
    {
        if (!script.gameObject.activeInHierarchy)
        {
            return null;
        }

        return script.StartCoroutine(wait_routine(action, delay, end_of_frame));
    }

    /// <summary>
    /// Stops the coroutine held in coroutine, if any, and keeps the new one there.
    /// </summary>
    public static void wait_to_call(this UnityEngine.MonoBehaviour script, System.Action action, ref UnityEngine.Coroutine coroutine, float delay = 0.0f, bool end_of_frame = false)
    {
        if (coroutine != null)
        {
            script.StopCoroutine(coroutine);
        }

        // If the object is inactive, the old coroutine is still stopped and the ref is set to
        // null.
        coroutine = wait_to_call(script, action, delay, end_of_frame);
    }

    /// <summary>
    /// With a delay, waits that many seconds and then, if asked, for the end of that frame; without
    /// one, waits for end of frame or else for the next frame, so the action never runs in the
    /// calling frame.
    /// </summary>
    private static System.Collections.IEnumerator wait_routine(System.Action action, float delay, bool end_of_frame)
    {
        if (delay > 0.0f)
        {
            yield return new UnityEngine.WaitForSeconds(delay);

            if (end_of_frame)
            {
                yield return WAIT_FOR_END_OF_FRAME;
            }
        }
        else if (end_of_frame)
        {
            yield return GameHelper.WAIT_FOR_END_OF_FRAME;
        }
        else
        {
            yield return null;
        }

        action.Invoke();
    }

    public enum CompareType
    {
        Equal,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
    }

    /// <summary>
    /// Tests value against target with the chosen operator; compare(3, 5, LessThan) is true and
    /// compare(5, 5, GreaterThan) is false.
    /// </summary>
    public static bool compare(int value, int target, GameHelper.CompareType search_type)
    {
        switch (search_type)
        {
            case GameHelper.CompareType.Equal:
                {
                    if (value != target)
                        return false;
                }
                break;
            case GameHelper.CompareType.GreaterThan:
                {
                    if (value <= target)
                        return false;
                }
                break;
            case GameHelper.CompareType.GreaterThanOrEqual:
                {
                    if (value < target)
                        return false;
                }
                break;
            case GameHelper.CompareType.LessThan:
                {
                    if (value >= target)
                        return false;
                }
                break;
            case GameHelper.CompareType.LessThanOrEqual:
                {
                    if (value > target)
                        return false;
                }
                break;
            // An enum value outside the listed cases always fails.
            default:
                return false;
        }

        return true;
    }

    /// <summary>
    /// Moves target's local position from start to end over duration seconds of unpaused game time,
    /// stopping early if target is destroyed or inactive; a null target or a duration of zero or
    /// less ends at once without moving.
    /// </summary>
    public static System.Collections.IEnumerator lerp_position_coroutine(UnityEngine.Transform target, UnityEngine.Vector3 start_position, UnityEngine.Vector3 end_position, float duration)
    {
        if (target == null || duration <= 0.0f)
        {
            yield break;
        }

        float time = 0.0f;
        float t = 0.0f;
        while (t < 1.0f)
        {
            // While paused, time does not grow but the loop still yields each frame, so the move
            // continues from the same spot once unpaused.
            if (GameHelper.IsWorldPaused == false)
            {
                if (target == null || !target.gameObject.activeInHierarchy)
                {
                    // Killswitch
                    yield break;
                }

                // The value set uses t from before adding this frame's time, so end_position is
                // applied after the loop finishes.
                target.localPosition = UnityEngine.Vector3.Lerp(start_position, end_position, t);

                time += UnityEngine.Time.deltaTime;
                t = time / duration;
            }

            // Steps at the end of each frame, using Time.deltaTime as the frame's time.
            yield return GameHelper.WAIT_FOR_END_OF_FRAME;
        }

        // Snaps exactly to end_position because the last lerp step may stop short of t = 1.
        if (target != null)
        {
            target.localPosition = end_position;
        }
    }

    /// <summary>
    /// A Behaviour counts as active only when it is enabled and its GameObject is active all the
    /// way up the hierarchy.
    /// </summary>
    public static bool is_active(UnityEngine.Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    public static bool is_active(UnityEngine.GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>
    /// Serializable two-value holder; the private fields carry SerializeField so Unity stores them
    /// while the properties expose them.
    /// </summary>
    [Serializable]
    public class Pair<T, U>
    {
        [UnityEngine.SerializeField] private T first;
        [UnityEngine.SerializeField] private U second;

        public T First
        {
            get { return first; }
            set { first = value; }
        }

        public U Second
        {
            get { return second; }
            set { second = value; }
        }

        public Pair() { }

        public Pair(T t, U u)
        {
            set(t, u);
        }

        public void set(T t, U u)
        {
            this.First = t;
            this.Second = u;
        }
    }
}
