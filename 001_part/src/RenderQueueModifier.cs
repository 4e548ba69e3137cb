/*
 * Keeps the renderers under this object drawn just in front of, just behind, or at the same render
 * queue as a target. Each Update reads the target's queue and shifts it by one according to
 * m_type. The queue comes from the target's UIWidget draw call, or else is the highest queue among
 * the target's child renderers. The result is written to every renderer cached in Awake. Writing
 * is skipped while the value equals the last one applied, and OnEnable resets that value. Outside
 * play mode it runs only while PreviewInEditor is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RenderQueueModifier : MonoBehaviour
{
    public enum QueuePosition
    {
        Back,
        Front,
        Equal
    }

    [SerializeField]
    GameObject m_target;

    [SerializeField] 
    bool m_use_instance_material;

    [SerializeField]
    QueuePosition m_type = QueuePosition.Front;

    Renderer[] m_renderers;
    Renderer[] m_targets;
    UIWidget m_ui_widget;
    int m_last_queue;

    public static bool PreviewInEditor { get; set; }

    void Update()
    {
        if (m_target == null)
        {
            return;
        }

        if (!Application.isPlaying && !PreviewInEditor)
        {
            return;
        }

        var queue = get_target_render_queue();

        if (queue < 0)
        {
            return;
        }

        if (m_type != QueuePosition.Equal)
        {
            // Front adds one and Back subtracts one, so a target at queue 3000 gives 3001 or 2999.
            queue += m_type == QueuePosition.Front ? 1 : -1;
        }

        if (m_last_queue == queue)
        {
            return;
        }

        var count = m_renderers.Length;

        for (var i = 0; i < count; ++i)
        {
            var renderer = m_renderers[i];

            if (renderer == null)
            {
                continue;
            }

            // Reading renderer.material gives this renderer its own material instance, so the
            // change stays off other objects sharing the material; it is also the fallback when
            // there is no shared material.
            if (m_use_instance_material || renderer.sharedMaterial == null)
            {
                renderer.material.renderQueue = queue;
            }
            else
            {
                renderer.sharedMaterial.renderQueue = queue;
            }
        }

        m_last_queue = queue;
    }

    int get_target_render_queue()
    {
        if (m_ui_widget != null)
        {
            if (m_ui_widget.drawCall == null)
            {
                // -1 tells Update to leave the queues unchanged until the widget has a draw call.
                return -1;
            }

            return m_ui_widget.drawCall.renderQueue;
        }
        else
        {
            // Starting at -1 means a target with no non-null renderers also yields -1, which
            // Update ignores.
            var result = -1;
            var count = m_targets.Length;

            for (var i = 0; i < count; ++i)
            {
                var renderer = m_targets[i];

                if (renderer == null)
                {
                    continue;
                }

                if (m_use_instance_material)
                {
                    result = Mathf.Max(result, renderer.material.renderQueue);
                }
                else
                {
                    result = Mathf.Max(result, renderer.sharedMaterial != null ? renderer.sharedMaterial.renderQueue : renderer.material.renderQueue);
                }
            }

            return result;
        }
    }

    void OnEnable()
    {
        m_last_queue = 0;
    }

    void Awake()
    {
        if (m_target == null)
        {
            return;
        }

        m_renderers = GetComponentsInChildren<Renderer>(true);
        m_ui_widget = m_target.GetComponent<UIWidget>();

        if (m_ui_widget == null)
        {
            m_targets = m_target.GetComponentsInChildren<Renderer>(true);
        }
    }
}
