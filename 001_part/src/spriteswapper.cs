/*
 * Swaps groups of sprites by type. Awake indexes the serialized Swap entries by SpriteSwapType,
 * and perform_swap looks one up and assigns its replacement sprites to its renderers pair by pair.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteSwapper : MonoBehaviour
{
    [SerializeField]
    private Swap[] m_swaps;
    private Dictionary<SpriteSwapType, Swap> m_swaps_dictionary;

    public void perform_swap(SpriteSwapType type)
    {
        // Builds the lookup on demand in case a swap is requested before Awake has run.
        if (m_swaps_dictionary == null)
        {
            build_dictionary();
        }

        Swap swap;
        m_swaps_dictionary.TryGetValue(type, out swap);

        // A type with no configured entry does nothing.
        if (swap == null)
        {
            return;
        }

        // Pairs by index up to the shorter array. For example, 3 renderers and 2 replacements
        // leave the third renderer untouched.
        for (int index = 0; index < swap.Renderers.Length && index < swap.Replacements.Length; index++)
        {
            swap.Renderers[index].sprite = swap.Replacements[index];
        }
    }

    private void build_dictionary()
    {
        m_swaps_dictionary = new Dictionary<SpriteSwapType, Swap>();
        if (m_swaps == null)
        {
            return;
        }

        for (int index = 0, swap_count = m_swaps.Length; index < swap_count; ++index)
        {
            // Indexer assignment means a repeated type replaces the earlier entry instead of
            // throwing.
            m_swaps_dictionary[m_swaps[index].Type] = m_swaps[index];
        }
    }

    private void Awake()
    {
        build_dictionary();
    }
    
    //==========================================
    // exposed nested types
    //==========================================
    [System.Serializable]
    public class Swap
    {
        [SerializeField]
        private SpriteSwapType m_type;
        [SerializeField]
        private SpriteRenderer[] m_sprite_renderers;
        [SerializeField]
        private Sprite[] m_replacements;

        public SpriteSwapType Type
        {
            get { return m_type; }
        }

        public SpriteRenderer[] Renderers
        {
            get { return m_sprite_renderers; }
        }

        public Sprite[] Replacements
        {
            get { return m_replacements;  }
        }
    }
}
