/*
 * Looks up the UI, Map and MapSelected layer indices by name on first access and caches them in
 * static fields, with -1 marking a value not yet looked up.
 */
using UnityEngine;

public static class LayerDefinitions
{
    private static int s_layer_map = -1;
    private static int s_layer_map_selected = -1;
    private static int s_layer_ui = -1;

    public static int UI
    {
        get
        {
            // NameToLayer also returns -1 for an undefined name, in which case the lookup repeats
            // on every access and -1 is returned.
            if (s_layer_ui == -1)
                s_layer_ui = LayerMask.NameToLayer("UI");

            return s_layer_ui;
        }
    }

    public static int Map
    {
        get
        {
            if (s_layer_map == -1)
                s_layer_map = LayerMask.NameToLayer("Map");

            return s_layer_map;
        }
    }

    public static int MapSelected
    {
        get
        {
            if (s_layer_map_selected == -1)
                s_layer_map_selected = LayerMask.NameToLayer("MapSelected");

            return s_layer_map_selected;
        }
    }
}
