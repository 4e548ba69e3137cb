/*
 * Runs once per frame as a singleton. It reduces the mouse or first touch to one InputState,
 * tracks that input's world position, counts idle time and raises events for state changes and
 * several keys. Key checks run only on Android or in the editor. The state comes from
 * fetch_editor_input in the editor and fetch_device_input elsewhere, or is forced to None while
 * paused. WorldPoint is refreshed only when the state is not None, and on_input_changed_event
 * fires only on frames where the state differs from the previous frame.
 */
using System;
using UnityEngine;

public class InputHandler : MonoBehaviourSingletonTycoon<InputHandler>
{
    /// <summary>
    /// Compared against a distance in world units, since both points come from ScreenToWorldPoint.
    /// </summary>
    private const float DRAG_THRESHOLD = 0.018f;
    private const float SWIPE_THRESHOLD = 0.054f;
    private const float SWIPE_BLEED_PER_SEC = 160f;
    private static InputState s_previous_state = InputState.None;

    public static Vector2 WorldPoint { get; private set; }
    public static InputState InputState { get; private set; }
    public static float IdleTime { get; private set; }

    public static event Action on_android_back_button_event;
    public static event Action on_android_menu_button_event;
    public static event Action on_enter_button_event;
    public static event Action<InputState, InputState> on_input_changed_event;

    public override void editor_validate()
    {
        // Nothing
    }

    private InputState fetch_editor_input()
    {
        if (Input.GetMouseButtonDown(0))
            return InputState.NewTouch;
        else if (Input.GetMouseButtonUp(0))
            return InputState.Release;
        else if (Input.GetMouseButton(0))
        {
            // This compares against last frame's stored WorldPoint. On editor mouse input,
            // get_world_point reads the mouse position when no touch exists.
            Vector2 delta = (Vector2)get_world_point() - WorldPoint;
            return delta.magnitude >= DRAG_THRESHOLD ? InputState.Drag : InputState.Hold;
        }
        else
        {
            return InputState.None;
        }
    }

    private InputState fetch_device_input()
    {
        if (Input.touchCount == 0)
            return InputState.None;

        // Only the first touch is read; other fingers do not affect the state.
        switch (Input.GetTouch(0).phase)
        {
            case TouchPhase.Began:      return InputState.NewTouch;
            case TouchPhase.Ended:      return InputState.Release;
            case TouchPhase.Moved:      return InputState.Drag;
            case TouchPhase.Stationary: return InputState.Hold;
            default:                    return InputState.None;
        }
    }

    private Vector3 get_world_point()
    {
        return Main.Camera.ScreenToWorldPoint(Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition);
    }

    private void Update()
    {
        if (Application.platform == RuntimePlatform.Android || Application.isEditor)
        {
            // Android back button clicked
            if (InputHandler.on_android_back_button_event != null)
            {
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    InputHandler.on_android_back_button_event();
                }
            }

            // Android menu button clicked
            if (InputHandler.on_android_menu_button_event != null)
            {
                if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.RightControl))
                {
                    InputHandler.on_android_menu_button_event();
                }
            }

            // Enter button clicked
            if (InputHandler.on_enter_button_event != null)
            {
                if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
                {
                    InputHandler.on_enter_button_event();
                }
            }

            // Screenshot button clicked
            if (Input.GetKeyUp(KeyCode.F12))
            {
                ScreenCapture.CaptureScreenshot("Screenshot.png", 4);
            }

            // Debug build
            if (DebugManager.IsDebugBuild && Application.isEditor)
            {
                // Both GetKeyDown calls must be true in the same frame, so control and P have to
                // go down together on one frame.
                if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
                {
                    if (Input.GetKeyDown(KeyCode.P))
                    {
                        Debug.Break();
                    }
                }
            }
        }

        // Update input state
        s_previous_state = InputState;

        // Check for pause
        if (Main.IsPaused)
        {
            // Forcing None while paused means a pause during a touch raises a change to None and
            // lets IdleTime grow.
            InputState = InputState.None;
        }
        else
        {
            InputState = Application.isEditor ? fetch_editor_input() : fetch_device_input();
        }

        // IdleTime resets on any frame with input and otherwise adds Time.deltaTime, including on
        // paused frames.
        if (InputState == InputState.None)
            IdleTime += Time.deltaTime;
        else
            IdleTime = 0.0f;

        // Skipping the update on None keeps the last position, which fetch_editor_input compares
        // against on the next held frame.
        if (InputState != InputState.None)
            WorldPoint = get_world_point();

        // Check for state transition event
        if (s_previous_state == InputState)
            return;

        if (InputHandler.on_input_changed_event != null)
            InputHandler.on_input_changed_event(s_previous_state, InputState);
    }
}
