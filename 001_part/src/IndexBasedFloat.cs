/*
 * Builds a table from integer index to float in Awake, from hand-set values plus ranges where each
 * index is the previous index's value times a multiplier, and returns 0 for any index not in the
 * table.
 */
using System.Collections.Generic;
using UnityEngine;

public class IndexBasedFloat : MonoBehaviour
{
    [SerializeField] private List<DefinitionManual> m_manual_definitions;
    [SerializeField] private List<DefinitionMultiplier> m_multiplier_definitions;
    private Dictionary<int, float> m_table = null;

    [System.Serializable]
    private class DefinitionManual
    {
        [SerializeField] private int m_index;
        [SerializeField] private float m_value;

        public int Index { get { return m_index; } }
        public float Value { get { return m_value; } }
    }

    [System.Serializable]
    private class DefinitionMultiplier
    {
        [SerializeField] private int m_start;
        [SerializeField] private int m_end;
        [SerializeField] private float m_multiplier;

        public int Start { get { return m_start; } }
        public int End { get { return m_end; } }
        public float Multiplier { get { return m_multiplier; } }
    }

    public float get_value(int index)
    {
        float ret = 0.0f;
        // TryGetValue leaves ret at 0 on a miss, so unknown indices read as 0; m_table is null
        // until setup has run.
        if (!m_table.TryGetValue(index, out ret))
        {
            return ret;
        }

        return ret;
    }

    public void setup()
    {
        // Sorting by Start lets a range that begins right after an earlier range chain off that
        // range's last value.
        m_multiplier_definitions.Sort(delegate (DefinitionMultiplier x, DefinitionMultiplier y)
        {
            return x.Start.CompareTo(y.Start); ;
        });

        m_table = new Dictionary<int, float>();

        // First we apply the manual ones, as there should be no overlap
        foreach (var def in m_manual_definitions)
        {
            // With duplicate manual indices, the first entry wins.
            if (m_table.ContainsKey(def.Index))
                continue;

            m_table[def.Index] = def.Value;
        }

        // Now apply the multipliers
        foreach (var def in m_multiplier_definitions)
        {
            // Each index needs index - 1 already filled. Manual index 1 = 10 with range 2..4 and
            // multiplier 2 gives 20, 40, 80. Without index 1 the whole range stays empty, and a
            // manual value inside a range is kept and continues the chain.
            for (int i = def.Start; i <= def.End; ++i)
            {
                if (m_table.ContainsKey(i))
                    continue;

                float prev_value = 0;
                if (!m_table.TryGetValue(i - 1, out prev_value))
                    continue;

                m_table[i] = prev_value * def.Multiplier;
            }
        }
    }

    private void Awake()
    {
        setup();
    }
}
