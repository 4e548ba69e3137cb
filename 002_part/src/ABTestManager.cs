/*
 * Wraps the Leanplum SDK for remote A/B configuration. The constructor installs the Android SDK
 * implementation, and initialize sets the device id, app keys and core user attributes before
 * starting the SDK; most later calls do nothing until it has run. When the SDK reports changed
 * variables with no downloads pending, the comma-separated disabled-events variable is merged into
 * a local set that is_event_enabled consults, and the static OnDownloadsFinished event fires. A
 * reflection pass over the static fields of ABVariables gathers each variable's names and values,
 * which are packed into size-limited JSON chunks and tracked as metric events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using LeanplumSDK;


public class ABTestManager : Singleton<ABTestManager>
{
    /// <summary>
    /// Static so that subscribers can attach before the singleton exists. It is raised after each
    /// SDK report of changed variables with no downloads pending, once the disabled-event set has
    /// been refreshed.
    /// </summary>
    public static event Action OnDownloadsFinished
    {
        add { ABTestManager.s_on_downloads_finished += value; }
        remove { ABTestManager.s_on_downloads_finished -= value; }
    }
    /// <summary>
    /// Set only at the very end of initialize, so a failure partway through leaves it false and a
    /// retry runs the whole setup again.
    /// </summary>
    public bool Initialized { get; private set; }

    private const string PLATFORM_ATTRIBUTE_KEY = "platform";
    private const string CURRENT_VERSION_ATTRIBUTE_KEY = "current_version";
    private const string FIRST_RUN_VERSION_ATTRIBUTE_KEY = "first_run_version";
    private const string AD_TRACKING_ATTRIBUTE_KEY = "ad_tracking_enabled";
    /// <summary>
    /// PlayerPrefs key that holds the version of the first launch; this class writes it only once.
    /// </summary>
    private const string FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY = "CT.Leanplum.FirstRunVersion";
    
    /// <summary>
    /// Names of events switched off remotely. check_for_disabled_events only adds to this set, so a
    /// name stays disabled for the life of this instance even if the remote list later drops it.
    /// </summary>
    private HashSet<string> m_disabled_event_names = new HashSet<string>();
    private static Action s_on_downloads_finished = null;
    
    /// <summary>
    /// Runs when the singleton is created, so the SDK implementation is in place before any
    /// Leanplum call in initialize.
    /// </summary>
    public ABTestManager()
    {
        set_leanplum_sdk();
    }

    /// <summary>
    /// Configures and starts the SDK once; a second call returns immediately. App version, device
    /// id, sender id and app keys are all set before Start, and the listeners are attached only
    /// after Start.
    /// </summary>
    public void initialize(string advertiser_id, Dictionary<string, object> attributes = null)
    {
        if (this.Initialized) return;
        
        ABVariables.initialize();
        Leanplum.SetAppVersion(AppInfo.Instance.Version.ToString());
        // With ad tracking enabled, the advertiser id becomes the device id; otherwise the
        // system's unique device identifier is used.
        string default_id = DeviceUtilities.IsAdTrackingEnabled ? advertiser_id : DeviceUtilities.get_system_info_device_unique_identifier();
        Leanplum.SetDeviceId(default_id);

        Leanplum.SetGcmSenderId(AppIDs.GCMSenderID);
        // Debug builds use the development key and release builds use the production key, both for
        // the same app id.
        if (Debug.isDebugBuild)
        {
            Leanplum.SetAppIdForDevelopmentMode(AppIDs.LeanPlumID, AppIDs.LeanPlumDevelopmentKey);
        }
        else
        {
            Leanplum.SetAppIdForProductionMode(AppIDs.LeanPlumID, AppIDs.LeanPlumProductionKey);
        }
        // A caller's dictionary, when given, is filled in place, and that same instance is passed
        // to Start.
        attributes = setup_core_user_attributes(attributes);
        // Under automation, advertiser_id is also passed to Start as its first argument; otherwise
        // only the attributes are sent.
        if (Singleton<Automation>.Instance.IsEnabled) 
            Leanplum.Start(advertiser_id, attributes);
        else
            Leanplum.Start(attributes);
                
        Leanplum.VariablesChangedAndNoDownloadsPending += on_variables_changed_and_no_downloads_pending_listener;
        Leanplum.VariablesChanged += on_variables_changed_listener;
        Leanplum.Started += on_started_listener;
        this.Initialized = true;
    }
    
    private void set_leanplum_sdk()
    {        
        // Leaves an SDK implementation and socket utilities that are already installed untouched.
        if (LeanplumSDK.LeanplumFactory.SDK != null) return;
        LeanplumSDK.LeanplumFactory.SDK = new LeanplumSDK.LeanplumAndroid();
        SocketUtilsFactory.Utils = new SocketUtils();
    }
    
    /// <summary>
    /// Adds the four core attributes, overwriting any caller values under the same keys. Example: a
    /// first launch on version 1.2 stores 1.2; after an update to 1.3 the attributes carry
    /// first_run_version 1.2 and current_version 1.3.
    /// </summary>
    private Dictionary<string, object> setup_core_user_attributes(Dictionary<string, object> attributes)
    {
        if (attributes == null) attributes = new Dictionary<string, object>();

        // Written only when missing, so later launches keep reporting the first launch's version.
        if (!PlayerPrefs.HasKey(FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY))
        {
            PlayerPrefs.SetFloat(FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY, AppInfo.Instance.Version);
            PlayerPrefs.Save();
        }

        attributes[FIRST_RUN_VERSION_ATTRIBUTE_KEY] = PlayerPrefs.GetFloat(FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY);
        attributes[CURRENT_VERSION_ATTRIBUTE_KEY] = AppInfo.Instance.Version;
        attributes[PLATFORM_ATTRIBUTE_KEY] = get_platform_attribute();
        attributes[AD_TRACKING_ATTRIBUTE_KEY] = DeviceUtilities.IsAdTrackingEnabled;
        
        return attributes;
    }

    public void set_user_attributes(Dictionary<string, object> attributes)
    {
        // Silently ignored before initialize has finished.
        if (!this.Initialized) return;
        Leanplum.SetUserAttributes(attributes);
    }
    
    /// <summary>
    /// Not gated on Initialized. After changing the user id, it asks the SDK to refresh content for
    /// that user.
    /// </summary>
    public void set_user_id(string user_id)
    {
        Leanplum.SetUserId(user_id);
        Leanplum.ForceContentUpdate();
    }
    
    public void set_network_timeout(int start_timeout_seconds, int download_timeout_seconds)
    {     
        Leanplum.SetNetworkTimeout(start_timeout_seconds, download_timeout_seconds);
    }
    
    /// <summary>
    /// Editor runs report Standalone whatever the build target. Android is split by store into
    /// Amazon or GooglePlay, and any other platform reports its enum name.
    /// </summary>
    private string get_platform_attribute()
    {
        if (Application.isEditor) return "Standalone";
        
        if (Platforms.platform == Platform.Android)
        {
            return Platforms.IsAmazon ? "Amazon" : "GooglePlay";                
        }
        return Platforms.platform.ToString();
    }

    /// <summary>
    /// Refreshes the disabled-event set before notifying subscribers, so their handlers already see
    /// the new list through is_event_enabled.
    /// </summary>
    private void on_variables_changed_and_no_downloads_pending_listener()
    {   
        check_for_disabled_events();
        if (ABTestManager.s_on_downloads_finished != null) ABTestManager.s_on_downloads_finished();            
    }
    
    /// <summary>
    /// Events named in the comma separated list are disabled immediately
    /// </summary>
    private void check_for_disabled_events()
    {
        string var_val = ABVariables.LEANPLUM_DISABLED_EVENTS.Value;
        if (!string.IsNullOrEmpty(var_val))
        {
            // Empty pieces are skipped but spaces are kept: "a,,b" yields a and b, while "a, b"
            // yields a and " b".
            string[] lines = var_val.Split(new char[] { ',' });
            foreach (string name in lines)
            {
                if (string.IsNullOrEmpty(name)) continue;
                this.m_disabled_event_names.Add(name);
            }
        }
    }

    private void on_variables_changed_listener()
    {
        // Tracking of variable values waits for the metrics initialization event; this handler is
        // attached on every variables change.
        Metrics.OnInitializedEvent += metrics_on_initialized_listener;
    }
    
    private void metrics_on_initialized_listener()
    {       
        // Dashboard values are packed into JSON objects of at most 1400 characters each, and each
        // object is sent as its own Vital metric event.
        List<string> ab_variables = get_all_variables_as_json(1400, VariableValueType.Dashboard);
        // Track ab variables as separate events
        for (int i = 0; i < ab_variables.Count; i++)
        {
            Metrics.track_event(new MetricEventData("Variables", "ABTest", new Dictionary<string, string> { { "AdditionalData", ab_variables[i] } }), MetricsLevel.Vital);
        }
    }
   
    //Returns false if the event is banned
	public bool is_event_enabled(string event_name)
	{
        // The lookup is exact and case-sensitive, using the set's default string comparer.
        if (m_disabled_event_names != null)
            return !m_disabled_event_names.Contains(event_name);
		return true;
	}
    

    private void on_started_listener(bool success)
    {
    }

    /// <summary>
    /// Specifies the targeting state for remote configuration.
    /// </summary>
    /// <param name="state_name">The advance state name for regular remote configuration.</param>
    public void advance_to_state(string state_name = null)
    {
        // Like the other state calls below, this does nothing until initialize has run; a null
        // state name is passed on as is.
        if (!this.Initialized) return;        
        Leanplum.AdvanceTo(state_name);
    }
    
    /// <summary>
    /// Specifies the targeting state for remote configuration.
    /// </summary>
    public void advance_to_state(string state_name, Dictionary<string, object> parameters)
    {
        if (!this.Initialized) return;        
        Leanplum.AdvanceTo(state_name, parameters);
    }
    
    /// <summary>
    /// Specifies the targeting state for remote configuration.
    /// </summary>
    /// <param name="info">The advance string info for server side A/B test experiment.</param>
    public void advance_to_state(string state_name, string info)
    {
        if (!this.Initialized) return;        
        Leanplum.AdvanceTo(state_name, info);
    }
    
    /// <summary>
    /// Specifies the targeting state for remote configuration.
    /// </summary>
    /// <param name="info">The advance string info for server side A/B test experiment.</param>
    public void advance_to_state(string state_name, string info, Dictionary<string, object> parameters)
    {
        if (!this.Initialized) return;        
        Leanplum.AdvanceTo(state_name, info, parameters);
    }
    
    /// <summary>
    /// Pauses the current state.
    /// </summary>
    public void begin_pause_state()
    {
        if (!this.Initialized) return;        
        Leanplum.PauseState();
    }
    
    /// <summary>
    /// Resumes the paused state.
    /// </summary>
    public void end_pause_state()
    {
        if (!this.Initialized) return;        
        Leanplum.ResumeState();
    }

    /// <summary>
    /// Collects name and value data for the A/B variables found by reflecting over every static
    /// field of ABVariables, public or not. A field may hold a single variable, an array variable,
    /// or a collection of them (for a dictionary, its values are used); null fields are skipped.
    /// </summary>
    public static List<ABVariableData> get_all_ab_variable_data()
    {
        var all_ab_variables = new List<ABVariableData>();
        // Any exception during the scan ends it, and the entries gathered up to that point are
        // returned.
        try
        {
            FieldInfo[] field_info = typeof(ABVariables).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            for (int i = 0; i < field_info.Length; ++i)
            {
                var field_value = field_info[i].GetValue(null);
                if (field_value == null) continue;
                
                // Checked before the single-variable case. A string field also matches here as
                // IEnumerable<char>, but its characters match no variable type, so it adds
                // nothing.
                if (is_assignable_to_generic_type(field_info[i].FieldType, typeof(IEnumerable<>)))
                {
                    var field_enumerable = field_value as IEnumerable;
                    if (field_enumerable != null)
                    {
                        var field_dict = field_value as IDictionary;
                        if (field_dict != null)
                        {
                            field_enumerable = field_dict.Values;
                        }

                        foreach (var value in field_enumerable)
                        {
                            // Array variables are passed with is_array set, so their unparsed
                            // comma-joined strings are read instead of the typed arrays.
                            if (is_assignable_to_generic_type(value.GetType(), typeof(ABVariableArray<>)))
                            {
                                parse_ab_variable_info(value, field_info[i].Name, all_ab_variables, true);
                            }
                            else
                            {
                                var ab_var = value as ABVariableBase;
                                if (ab_var != null)
                                {
                                    parse_ab_variable_info(ab_var, field_info[i].Name, all_ab_variables);
                                }
                            }
                        }
                    }
                }
                else if (is_assignable_to_generic_type(field_info[i].FieldType, typeof(ABVariable<>)))
                {
                    parse_ab_variable_info(field_value, field_info[i].Name, all_ab_variables);
                }
                else if (is_assignable_to_generic_type(field_info[i].FieldType, typeof(ABVariableArray<>)))
                {
                    parse_ab_variable_info(field_value, field_info[i].Name, all_ab_variables, true);
                }
            }
        }
        catch (Exception)
        {
        }

        return all_ab_variables;
    }

    /// <summary>
    /// Reads an instance property, public or not, through its getter. Returns null when the
    /// property or getter is missing or the value is null. Reading Value this way runs that
    /// getter's caching and logging.
    /// </summary>
    private static object get_property_value(object ab_variable_obj, string field_name, string property_name)
    {
        var property = ab_variable_obj.GetType().GetProperty(property_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (property == null) return null;
        
        object name_value = null;
        var getter_method = property.GetGetMethod(true);
        if (getter_method != null)
        {
            name_value = getter_method.Invoke(ab_variable_obj, null);
        }
        
        if (name_value == null) return null;
        
        return name_value;
    }
    
    /// <summary>
    /// Builds one entry and adds it only when Name is non-empty and DefaultValue, Value and
    /// RawValue all read as non-null; otherwise the variable is dropped without notice.
    /// </summary>
    static void parse_ab_variable_info(object ab_variable_obj, string field_name, List<ABVariableData> all_variable_data, bool is_array = false)
    {        
        var data = new ABVariableData(field_name);
        data.LeanplumName = get_property_value(ab_variable_obj, field_name, "Name") as string;
        if (string.IsNullOrEmpty(data.LeanplumName)) return;
        
        // The unparsed properties are protected, which is why get_property_value also looks up
        // non-public members.
        data.DefaultValue = get_property_value(ab_variable_obj, field_name, is_array ? "UnparsedDefaultValue" : "DefaultValue");
        if (data.DefaultValue == null) return;

        data.Value = get_property_value(ab_variable_obj, field_name, is_array ? "UnparsedValue" : "Value");
        if (data.Value == null) return;
        
        data.RawValue = get_property_value(ab_variable_obj, field_name, "RawValue");
        if (data.RawValue == null) return;

        all_variable_data.Add(data);
    }
    
    /// <summary>
    /// Helper function to build a listing of all A/B variable local names, leanplum names and values.
    /// </summary>
    public static void debug_log_variable_values()
    {
        var sb = new StringBuilder();

        var all_ab_variables = get_all_ab_variable_data();

        foreach (var ab_var in all_ab_variables)
        {
            sb.Append(ab_var.LocalName + " = " + ab_var.LeanplumName + ": " + Metrics.object_to_formatted_json_string(ab_var.Value, string.Empty) + "\n");
        }
    }
    
    /// <summary>
    /// Returns list of parameters JSONs
    /// </summary>
    public static List<string> get_all_variables_as_json(int character_limit = int.MaxValue, VariableValueType value_type = VariableValueType.Dashboard)
    {                    
        // Packs name:value pairs into JSON object strings no longer than character_limit, in field
        // order. Example with a limit of 20 and 5-character pairs: each pair costs 8, the first
        // three fill the builder to 18, and the fourth would reach 26. So a 19-character object
        // holding the first three is emitted, and the fourth pair starts a new object.
        var all_variables = get_all_ab_variable_data();
        var json_strings = new List<string>();
        var sb = new StringBuilder();
        for (var i = 0; i < all_variables.Count; i++)
        {
            var this_var_name_part = JSONUtility.encode_json(all_variables[i].LeanplumName);
            string this_value;
            if (value_type == VariableValueType.Dashboard)
            {
                this_value = JSONUtility.encode_json(all_variables[i].RawValue);
            }
            else if (value_type == VariableValueType.Local)
            {
                this_value = JSONUtility.encode_json(all_variables[i].Value);
            }
            else if (value_type == VariableValueType.CodeDefault)
            {
                this_value = JSONUtility.encode_json(all_variables[i].DefaultValue);
            }
            else
            {
                this_value = string.Empty;
            }
            var this_string = string.Format("{0}:{1}", this_var_name_part, this_value);
            // Reserves room for the enclosing braces and a trailing comma on top of the pair
            // itself.
            var total_length = this_string.Length + "{}".Length + ",".Length;
            
            // Example: an 18-character pair costs 21 and is dropped under a limit of 20, instead
            // of producing an oversized object.
            if (total_length > character_limit)
            {
                // Skip entries that exceed the character limit on their own
                continue;
            }
            else if (sb.Length + total_length <= character_limit)
            {
                // Append new json string              
                sb.Append(this_string);
                sb.Append(",");
            }
            else
            {
                // End current json string and instantiate a new one
                if (sb.Length > 0)
                {
                    sb.Length -= 1; // Remove the last comma ','
                }
                json_strings.Add("{" + sb.ToString() + "}");
                sb.Length = 0;
                
                // Start appending to a new string builder
                sb.Append(this_string);
                sb.Append(",");
            }
        }

        // Last string may not be full
        if (sb.Length > 0) 
        {
            sb.Length -= 1; // Remove the last comma ','                        
            json_strings.Add("{" + sb.ToString() + "}");
        }
        
        return json_strings;
    }

    /// <summary>
    /// Selects which reading of each variable is serialized: Dashboard uses the RawValue from the
    /// SDK, Local uses the effective Value including overrides, and CodeDefault uses the default
    /// given in code.
    /// </summary>
    public enum VariableValueType
    {
        Dashboard,
        Local,
        CodeDefault,
    }
    
    /// <summary>
    /// Snapshot of one variable. LocalName is the ABVariables field name, LeanplumName is the
    /// variable's Name, and the three values are as read at collection time.
    /// </summary>
    public class ABVariableData
    {
        public string LeanplumName = string.Empty;
        public string LocalName = string.Empty;
        public object DefaultValue;
        public object Value;
        public object RawValue;

        public ABVariableData(string local_name)
        {
            this.LocalName = local_name;
        }
        
        public override string ToString()
        {
            return string.Format("LocalName: {0}, LeanplumName: {1}, Value: {2}, RawValue: {3}", this.LocalName, this.LeanplumName, this.Value, this.RawValue);
        }
    }

    /// <summary>
    /// True when given_type, any interface it implements, or any of its base classes is a
    /// constructed form of the open generic_type. Example: ABVariableBool fails its own check, but
    /// its base ABVariable&lt;bool&gt; has the definition ABVariable&lt;&gt;, so it matches.
    /// </summary>
    public static bool is_assignable_to_generic_type(Type given_type, Type generic_type)
    {
        var interface_types = given_type.GetInterfaces();

        foreach (var it in interface_types)
        {
            if (it.IsGenericType && it.GetGenericTypeDefinition() == generic_type)
                return true;
        }

        if (given_type.IsGenericType && given_type.GetGenericTypeDefinition() == generic_type)
            return true;

        Type base_type = given_type.BaseType;
        if (base_type == null)
            return false;
        
        return is_assignable_to_generic_type(base_type, generic_type);
    }

    /// <summary>
    /// Walks from type up through its base classes and returns the first non-public field with that
    /// name, or null. Public is never added to flags, so public fields are found only if the caller
    /// passes it.
    /// </summary>
    public static FieldInfo get_private_field_in_hierarchy(System.Type type, string field_name, BindingFlags flags = BindingFlags.Instance)
    {
        FieldInfo rval_field = null;
        while (type != null)
        {
            rval_field = type.GetField(field_name, flags | BindingFlags.NonPublic);
            if (rval_field != null)
            {
                break;
            }

            type = type.BaseType;
        }

        return rval_field;
    }
}
