/*
 * Runs a construction site's animations in order: begin, random idle, end, completed idle, then
 * activate. Each step first stops every controller and then plays its own. Steps that have a
 * callback chain into the next step when their clip finishes, or at once when their controller is
 * missing. The idle step hides the linked building, and activation shows it again and deactivates
 * this site when its clip ends.
 */
using UnityEngine;



public class WorldObjectConstruction : WorldObjectBase
{
    [SerializeField]private AnimationRandom m_anim_construction_idle;
    [SerializeField]private AnimationControllerSimple m_anim_construction_begin;
    [SerializeField]private AnimationControllerSimple m_anim_construction_end;
    [SerializeField]private AnimationControllerSimple m_anim_complete_idle;
    [SerializeField]private AnimationControllerSimple m_anim_activate;


    public WorldObjectBuilding Building {get; set;}


    public void play_construction_start_animation()
    {
        stop_animations();
        if (m_anim_construction_begin != null)
        {
            // A duration of -1 keeps the clip's own length.
            m_anim_construction_begin.play_animation(Animation, -1f, 0f, 
                play_construction_idle_animation);
        }
        else play_construction_idle_animation();
    }


    public void play_construction_idle_animation()
    {
        stop_animations();
        if (Building != null) Building.gameObject.SetActive(false);
        // The random idle keeps rescheduling itself until stop_animations is called.
        if (m_anim_construction_idle != null) m_anim_construction_idle.play_random_animation();
    }


    public void play_construction_end_animation()
    {
        stop_animations();
        if (m_anim_construction_end != null)
        {
            m_anim_construction_end.play_animation(Animation, -1f, 0f, 
                play_complete_idle_animation);
        }
        else play_complete_idle_animation();
    }


    public void play_complete_idle_animation()
    {
        stop_animations();
        // Completed idle has no follow-up step and stays until another step is called.
        if (m_anim_complete_idle != null) m_anim_complete_idle.play_animation(Animation);
    }


    public void play_activate_animation()
    {
        stop_animations();
        if (Building != null) Building.gameObject.SetActive(true);
        if (m_anim_activate != null)
        {
            m_anim_activate.play_animation(Animation, -1f, 0f, () => gameObject.SetActive(false));
        }
        else gameObject.SetActive(false);
    }


    private void stop_animations()
    {
        // Stopping every controller first keeps clips from an earlier step from playing under the
        // new one.
        StopAllCoroutines();
        if (m_anim_construction_idle != null) m_anim_construction_idle.stop();
        if (m_anim_construction_begin != null) m_anim_construction_begin.stop_animation(Animation);
        if (m_anim_construction_end != null) m_anim_construction_end.stop_animation(Animation);
        if (m_anim_complete_idle != null) m_anim_complete_idle.stop_animation(Animation);
        if (m_anim_activate != null) m_anim_activate.stop_animation(Animation);
    }


    protected override void Awake()
    {
        base.Awake();
        m_mesh_animated = GetComponent<MeshAnimated>();
    }
}
