using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports each frame's touches (the mouse's left button where there is no touch screen) to the
/// game. One must be on an object in the loading scene that is kept across scenes.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static event Action<List<TouchResult>> OnTouchResultEvent;

    private List<TouchResult> m_touch_results = new List<TouchResult>();

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        m_touch_results.Clear();

        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            m_touch_results.Add(new TouchResult(touch.position, touch.phase));
        }

        if (m_touch_results.Count == 0)
        {
            if (Input.GetMouseButtonDown(0))
                m_touch_results.Add(new TouchResult(Input.mousePosition, TouchPhase.Began));
            else if (Input.GetMouseButtonUp(0))
                m_touch_results.Add(new TouchResult(Input.mousePosition, TouchPhase.Ended));
            else if (Input.GetMouseButton(0))
                m_touch_results.Add(new TouchResult(Input.mousePosition, TouchPhase.Moved));
        }

        if (m_touch_results.Count > 0 && OnTouchResultEvent != null)
        {
            OnTouchResultEvent(m_touch_results);
        }
    }
}
