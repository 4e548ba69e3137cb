/*
 * Holds a mutable pair of integers that Unity can serialize, with a copying constructor and a
 * component-wise equality check.
 */
using System;
using UnityEngine;

[Serializable]
public class IntVector2
{
    [SerializeField] private int m_x;
    [SerializeField] private int m_y;

    public int X
    {
        get { return m_x; }
        set { m_x = value; }
    }

    public int Y
    {
        get { return m_y; }
        set { m_y = value; }
    }

    public IntVector2(int x, int y)
    {
        m_x = x;
        m_y = y;
    }

    public IntVector2(IntVector2 other)
    {
        m_x = other.X;
        m_y = other.Y;
    }

    public bool Equals(IntVector2 other)
    {
        // Returns false for null and true only when both X and Y match, so two separate instances
        // with equal values compare equal.
        if (other == null)
            return false;

        if (X != other.X)
            return false;

        if (Y != other.Y)
            return false;

        return true;
    }
}
