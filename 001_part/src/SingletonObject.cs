/*
 * Holds one instance of a component type and looks it up in the scene again whenever the stored
 * reference is null or destroyed.
 */
using System;

using UnityEngine;

public class SingletonObject<T> where T : MonoBehaviour
{
    private T m_instance;

	public T Instance
    {
        get
        {
            if (m_instance == null || m_instance.gameObject == null)
            {
                m_instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
            }
            return m_instance;
        }
        set
        {
            m_instance = value;
        }
    }
}
