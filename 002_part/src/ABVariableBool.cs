/*
 * Single bool A/B variable. After the base constructor registers it, the body defines the SDK
 * variable with the default, applies a bool override from the override file if it is already
 * loaded, and subscribes to SDK changes. If the file loads later, the listener applies it once and
 * unsubscribes. Any exception during setup is swallowed.
 */
using System;
using System.Diagnostics;
using LeanplumSDK;


public class ABVariableBool : ABVariable<bool>
{    
    public ABVariableBool(string name, bool default_value) : base(name, default_value)
    {
        try
        {
            m_internal_variable = Var.Define(name, default_value);

            var val = Singleton<ABVariableFileOverrides>.Instance.get_bool_variable_override(name);
            if (val != null) 
            {
                this.OverrideEnabled = true;
                m_value = val.Value;
            }

            m_internal_variable.ValueChanged += var_value_changed_listener;
        }
        catch (Exception ) {}
    }
    
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public void debug_set_value(bool val)
    {
        OverrideEnabled = true;
        m_value = val;
    }


    protected override void on_override_file_loaded_listener()
    {
        ABVariableFileOverrides.on_override_file_loaded_event -= on_override_file_loaded_listener;

        var val = Singleton<ABVariableFileOverrides>.Instance.get_bool_variable_override(this.Name);
        if (val != null) 
        {
            this.OverrideEnabled = true;
            m_value = val.Value;
        }        
    }
}
