/*
 * Abstract base for a single-value A/B variable of type T. A subclass creates the SDK variable in
 * m_internal_variable, and Value serves a cached copy that is refreshed from the SDK only while no
 * override is active. SDK change notifications mark the cache dirty and raise OnValueChanged;
 * overrides come from the override file or from debug calls.
 */
using System;
using System.Diagnostics;
using LeanplumSDK;


public abstract class ABVariable<T> : ABVariableBase
{
    public event Action OnValueChanged
    {
        add { m_on_value_changed += value; }
        remove { m_on_value_changed -= value; }
    }

    public T DefaultValue { get; private set; }
    public bool OverrideEnabled { get; protected set; }
    
    public virtual T Value
    {
        get
        {
            // An active override pins m_value. Otherwise, a dirty cache is refilled once from
            // RawValue and reused until the next change.
            if (OverrideEnabled == false && m_value_is_dirty)
            {
                m_value = RawValue;
                m_value_is_dirty = false;
            }

            
            ABVariableFileOverrides.internal_log( string.Format("ABVariable<{0}>: {1} value request returning value: {2}, override enabled: {3}", typeof(T).ToString(), this.Name, m_value, OverrideEnabled), true );
            return m_value;
        }
    }
    
    protected T RawValue
    {
        get
        {
            // Falls back to DefaultValue when no SDK variable exists or reading it throws.
            if (m_internal_variable != null)
            {
                try
                {                    
                    return m_internal_variable.Value;
                }
                catch (Exception ) {}
            }

            return DefaultValue;
        }
    }
    
    protected Var<T> m_internal_variable;
    protected T m_value = default(T);
    protected bool m_value_is_dirty = true;
    protected Action m_on_value_changed;


    /// <summary>
    /// Runs before the subclass constructor body, so the variable is registered under its name
    /// before its SDK variable is defined. A duplicate name makes the registry's Add throw.
    /// </summary>
    protected ABVariable(string name, T default_value)
    {
        if (Singleton<ABVariableFileOverrides>.Instance.Loaded == false)
        {
            ABVariableFileOverrides.on_override_file_loaded_event += on_override_file_loaded_listener;
        }

        Singleton<ABTestManager>.instantiate();
        this.Name = name;
        this.DefaultValue = default_value;
        m_value_is_dirty = true;
        ABVariableBase.add(this);
    }
    
    protected virtual void var_value_changed_listener()
    {
        m_value_is_dirty = true;
        if (m_on_value_changed != null) m_on_value_changed();
    }

    public override string ToString()
    {
        return string.Format("ABVariable: {0}\nType: <{1}>\nValue: {2}\nInternal: {3}\nDefault: {4}", this.Name, typeof(T).ToString(), this.Value, m_internal_variable != null ? this.RawValue.ToString() : "(null)", this.DefaultValue);
    }

    /// <summary>
    /// Clear the local override so the latest downloaded A/B test value is used again
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public virtual void debug_clear_set_value()
    {
        OverrideEnabled = false;
        m_value_is_dirty = true;
    }

    protected abstract void on_override_file_loaded_listener();
}
