/*
 * Defines a float A/B variable through the Leanplum Var API and lets a parseable entry in the
 * override file replace its value, both at construction and when the override file finishes
 * loading later.
 */
using System;
using LeanplumSDK;


public class ABVariableFloat : ABVariable<float>
{    
    public ABVariableFloat(string name, float default_value) : base(name, default_value)
    {
        // Any exception in these steps is caught and dropped, which skips the steps after it,
        // including the ValueChanged hookup.
        try
        {
            m_internal_variable = Var.Define(name, default_value);

            // A value from the override file wins over remote values.
            var val = Singleton<ABVariableFileOverrides>.Instance.get_float_variable_override(name);
            // Parsing uses the invariant culture: "1.5" gives 1.5, while "1,5" fails and leaves no
            // override.
            if (val != null) 
            {
                this.OverrideEnabled = true;
                m_value = val.Value;
            }

            m_internal_variable.ValueChanged += var_value_changed_listener;
        }
        catch (Exception ) {}
    }

    protected override void on_override_file_loaded_listener()
    {
        ABVariableFileOverrides.on_override_file_loaded_event -= on_override_file_loaded_listener;

        var val = Singleton<ABVariableFileOverrides>.Instance.get_float_variable_override(this.Name);
        if (val != null) 
        {
            this.OverrideEnabled = true;
            m_value = val.Value;
        }        
    }
}
