/*
 * Abstract base for an A/B variable holding an array, which the SDK and override files keep as one
 * comma-joined string. Two dirty flags split the work: m_value_is_dirty makes UnparsedValue reload
 * the string from the SDK, and m_parse_is_dirty makes Value call the subclass's parse_values. The
 * parsed result is cached until the next change. An active override keeps its own string, and SDK
 * updates never replace it.
 */
using System;
using System.Linq;
using System.Diagnostics;
using LeanplumSDK;


public abstract class ABVariableArray<T> : ABVariableBase
{
    public event Action OnValueChanged
    {
        add { m_on_value_changed += value; }
        remove { m_on_value_changed -= value; }
    }

    public T[] DefaultValue { get; private set; }
    public bool OverrideEnabled { get; protected set; }

    public T[] Value
    {
        get
        {
            // A null cache also forces parsing, so the first read always parses.
            if (m_parse_is_dirty || m_value_array == null)
            {
                m_parse_is_dirty = false;
                m_value_array = parse_values();
            }
            
            ABVariableFileOverrides.internal_log( string.Format("ABVariableArray<{0}>: {1} value request returning parsed value of: {2}, override enabled: {3}", typeof(T).ToString(), this.Name, this.UnparsedValue, OverrideEnabled), true );
            return m_value_array;
        }
    }

    protected string UnparsedDefaultValue { get { return m_unparsed_default_value; } }

    protected string UnparsedValue
    {
        get
        {
            // While an override is active, the stored override string is returned even if the SDK
            // value has changed.
            if (OverrideEnabled == false && m_value_is_dirty)
            {
                m_unparsed_value = RawValue;
                m_value_is_dirty = false;
            }

            return m_unparsed_value;
        }
    }
    
    protected string RawValue
    {
        get
        {
            if (m_internal_variable != null)
            {
                try
                {                    
                    return m_internal_variable.Value;
                }
                catch (Exception ) {}
            }
            return m_unparsed_default_value;
        }
    }    
    
    protected Var<string> m_internal_variable;
    protected bool m_parse_is_dirty = true;
    protected bool m_value_is_dirty = true;
    protected T[] m_value_array;
    protected string m_unparsed_value;
    protected string m_unparsed_default_value;
    protected Action m_on_value_changed;
    
    public ABVariableArray(string name, T[] default_value)
    {
        if (Singleton<ABVariableFileOverrides>.Instance.Loaded == false)
        {
            ABVariableFileOverrides.on_override_file_loaded_event += on_override_file_loaded_listener;
        }

        Singleton<ABTestManager>.instantiate();
        this.Name = name;
        this.DefaultValue = default_value;   
        // Example: an int default of {1,2,3} becomes "1,2,3", which is also the default given to
        // the SDK.
        m_unparsed_default_value = string.Join(",", default_value.Select(x => x.ToString()).ToArray());
        m_parse_is_dirty = true;
        m_value_is_dirty = true;
        
        try
        {
            // An exception here leaves the variable on its joined default and skips both the file
            // override and the change subscription; the variable is still registered below.
            m_internal_variable = Var.Define(name, m_unparsed_default_value);

            var val = Singleton<ABVariableFileOverrides>.Instance.get_string_variable_override(name);
            if (val != null) 
            {
                this.OverrideEnabled = true;
                m_unparsed_value = val;
            }

            m_internal_variable.ValueChanged += var_value_changed_listener;
        }
        catch (Exception ) {}
                
        ABVariableBase.add(this);
    }   
    
    protected void var_value_changed_listener()
    {
        m_value_is_dirty = true;
        // Under an override the parsed array is kept, and the string reload waits until the
        // override is cleared.
        if (!this.OverrideEnabled) m_parse_is_dirty = true;

        if (m_on_value_changed != null) m_on_value_changed();
    }
    
    /// <summary>
    /// Override the latest downloaded A/B test value with the specified local value
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public void debug_set_value(object[] vals)
    {
        OverrideEnabled = true;
        // Elements are joined in their ToString form, so an element containing a comma splits into
        // extra entries when parsed.
        m_unparsed_value = string.Join(",", vals.Select(x => x.ToString()).ToArray());
        m_parse_is_dirty = true;
    }
    
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public void debug_clear_set_value()
    {
        OverrideEnabled = false;
        m_value_is_dirty = true;
        m_parse_is_dirty = true;
    }


    protected void on_override_file_loaded_listener()
    {
        // Unsubscribes itself first, so it runs at most once per variable.
        ABVariableFileOverrides.on_override_file_loaded_event -= on_override_file_loaded_listener;;

        var val = Singleton<ABVariableFileOverrides>.Instance.get_string_variable_override(this.Name);
        if (val != null) 
        {
            this.OverrideEnabled = true;
            m_unparsed_value = val;
            m_value_is_dirty = true;
            m_parse_is_dirty = true;
            
            //NOTE: don't parse values yet, parse them when asked.
        }        
    }

    protected abstract T[] parse_values();
}
