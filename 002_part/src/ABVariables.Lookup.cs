/*
 * Name-based accessors over the variable registry. Each looks up a name and casts it to one exact
 * variable class, returning the variable's Value on success and the fallback otherwise.
 */
using System.Collections.Generic;
using UnityEngine;



public partial class ABVariables
{
    public static void initialize()
    {
        // Repeated calls return early; only the first sets the flag.
        if (ABVariables.s_initialize_called) return;
        ABVariables.s_initialize_called = true;
    }

    public static ABVariableBase find(string name)
    {
        return ABVariableBase.find(name);
    }

    public static bool get_bool(string name, bool? on_fail_value = null)
    {
        var abvar = ABVariableBase.find(name) as ABVariableBool;
        // A missing name or a variable of another type yields the fallback, and a null fallback
        // yields false; get_int and get_float likewise yield 0. Example: get_int on a name
        // registered as ABVariableFloat returns 0.
        return (abvar != null) ? abvar.Value : on_fail_value.GetValueOrDefault();
    }
    public static int get_int(string name, int? on_fail_value = null)
    {
        var abvar = ABVariableBase.find(name) as ABVariableInt;
        return (abvar != null) ? abvar.Value : on_fail_value.GetValueOrDefault();
    }
    public static float get_float(string name, float? on_fail_value = null)
    {
        var abvar = ABVariableBase.find(name) as ABVariableFloat;
        return (abvar != null) ? abvar.Value : on_fail_value.GetValueOrDefault();
    }
    public static string get_string(string name, string on_fail_value = null)
    {
        var abvar = ABVariableBase.find(name) as ABVariableString;
        // Reference-type fallbacks are returned as given, so a miss with no fallback yields null.
        return (abvar != null) ? abvar.Value : on_fail_value;
    }


    public static string[] get_string_array(string name, string[] on_fail_value = null)
    {
        var abvar = ABVariableBase.find(name) as ABVariableArrayString;
        return (abvar != null) ? abvar.Value : on_fail_value;
    }

    public static int[] get_int_array(string name, int[] on_fail_value = null)
    {
        var abvar = ABVariableBase.find(name) as ABVariableArrayInt;
        return (abvar != null) ? abvar.Value : on_fail_value;
    }

    public static float[] get_float_array(string name, float[] on_fail_value = null)
    {
        var abvar = ABVariableBase.find(name) as ABVariableArrayFloat;
        return (abvar != null) ? abvar.Value : on_fail_value;
    }

    public static bool[] get_bool_array(string name, bool[] on_fail_value = null)
    {
        var abvar = ABVariableBase.find(name) as ABVariableArrayBool;
        return (abvar != null) ? abvar.Value : on_fail_value;
    }

}
