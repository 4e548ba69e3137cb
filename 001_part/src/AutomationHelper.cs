/*
 * Reads fields and properties, writes properties and calls methods on an object by name through
 * reflection, including non-public instance members. Every public entry point passes through
 * try_access_non_public_member, with a MemberAccessType that selects the lookup; the wrappers
 * differ only in which access they request and whether they expose the result. When the member is
 * not found or its result cannot be cast to T, the failure is sent to Automation.log as an
 * "AutomationError" event and the method returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public static class AutomationHelper
{
    /// <summary>
    /// Selects which lookup and operation try_access_non_public_member performs; GetProperty and
    /// SetProperty share the same property lookup.
    /// </summary>
    public enum MemberAccessType
    {
        Field,
        GetProperty,
        SetProperty,
        Method
    }

    /// <summary>
    /// Supplies the word placed before "Info" in the lookup failure message, so Field gives
    /// "FieldInfo" and both property accesses give "PropertyInfo".
    /// </summary>
    static readonly Dictionary<MemberAccessType, string> MEMBER_TYPE = new Dictionary<MemberAccessType, string>
    {
        { MemberAccessType.Field, "Field" },
        { MemberAccessType.GetProperty, "Property" },
        { MemberAccessType.SetProperty, "Property" },
        { MemberAccessType.Method, "Method" }
    };
    static readonly string AUTOMATION_ERROR = "AutomationError";
    static readonly string LOG_ERROR_FORMAT_REFLECTION = "Failed to get {0}Info for {1}::{2}";
    static readonly string LOG_ERROR_FORMAT_TYPE_MISMATCH = "{0}::{1} return type did not match {2}";
    static readonly string MESSAGE = "Message";

    public static bool try_get_non_public_field<T>(Type declaring_type, object obj, string field_name, out T result)
    {
        return try_access_non_public_member(declaring_type, obj, field_name, MemberAccessType.Field, out result);
    }

    public static bool try_get_non_public_property<T>(Type declaring_type, object obj, string property_name, out T result)
    {
        return try_access_non_public_member(declaring_type, obj, property_name, MemberAccessType.GetProperty, out result);
    }

    /// <summary>
    /// The out value is discarded; after the setter runs, the null return value casts to object
    /// without error.
    /// </summary>
    public static bool try_set_non_public_property<T>(Type declaring_type, object obj, string property_name, T value)
    {
        object result;
        return try_access_non_public_member(declaring_type, obj, property_name, MemberAccessType.SetProperty, out result, value);
    }

    public static bool try_invoke_non_public_method<T>(Type declaring_type, object obj, string method_name, out T result, params object[] args)
    {
        return try_access_non_public_member(declaring_type, obj, method_name, MemberAccessType.Method, out result, args);
    }

    /// <summary>
    /// Calls a method and ignores its return value, if it has one.
    /// </summary>
    public static bool try_invoke_non_public_method(Type declaring_type, object obj, string method_name, params object[] args)
    {
        object result;
        return try_access_non_public_member(declaring_type, obj, method_name, MemberAccessType.Method, out result, args);
    }

    /// <summary>
    /// Looks up member_name on declaring_type itself, because private members of a base class are
    /// not returned from a lookup on a derived type. The lookup is by name only: args go to
    /// SetValue or Invoke but play no part in finding the member. Exceptions thrown by the member
    /// itself are not caught here.
    /// </summary>
    public static bool try_access_non_public_member<T>(Type declaring_type, object obj, string member_name, MemberAccessType member_access_type, out T result, params object[] args)
    {
        result = default(T);
        // Public is included so public members are reached too; Static is absent, so static
        // members are never found.
        BindingFlags binding_flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        MethodInfo method_info;
        FieldInfo field_info;
        PropertyInfo property_info;
        object return_value = null;
        switch (member_access_type)
        {
            case MemberAccessType.Field:
                field_info = declaring_type.GetField(member_name, binding_flags);
                if (field_info == null)
                {
                    log_error_reflection(declaring_type, member_name, member_access_type);
                    return false;
                }
                return_value = field_info.GetValue(obj);
                break;
            case MemberAccessType.GetProperty:
                property_info = declaring_type.GetProperty(member_name, binding_flags);
                if (property_info == null)
                {
                    log_error_reflection(declaring_type, member_name, member_access_type);
                    return false;
                }
                return_value = property_info.GetValue(obj, null);
                break;
            case MemberAccessType.SetProperty:
                property_info = declaring_type.GetProperty(member_name, binding_flags);
                if (property_info == null)
                {
                    log_error_reflection(declaring_type, member_name, member_access_type);
                    return false;
                }
                // The value to assign arrives as the first element of args, as passed by
                // try_set_non_public_property.
                property_info.SetValue(obj, args[0], null);
                break;
            case MemberAccessType.Method:
                method_info = declaring_type.GetMethod(member_name, binding_flags);
                if (method_info == null)
                {
                    log_error_reflection(declaring_type, member_name, member_access_type);
                    return false;
                }
                return_value = method_info.Invoke(obj, args);
                break;
        }

        try
        {
            // This is a cast, not a conversion, so reading a boxed int as long fails and is logged
            // as, for example, "Foo::count return type did not match Int64".
            result = (T)return_value;
        }
        catch (InvalidCastException)
        {
            log_error(LOG_ERROR_FORMAT_TYPE_MISMATCH, declaring_type.Name, member_name, typeof(T).Name);
            return false;
        }

        return true;
    }

    private static void log_error_reflection(Type type, string member_name, MemberAccessType member_access_type)
    {
        // Produces messages such as "Failed to get MethodInfo for Foo::bar".
        log_error(LOG_ERROR_FORMAT_REFLECTION, MEMBER_TYPE[member_access_type], type.Name, member_name);
    }

    /// <summary>
    /// Puts the formatted text under the "Message" key and sends it to Automation.log tagged
    /// "AutomationError".
    /// </summary>
    private static void log_error(string format, params object[] args)
    {
        Dictionary<string, object> error_dict = new Dictionary<string, object>
        {
            { MESSAGE, string.Format(format, args) }
        };

        Automation.log(AUTOMATION_ERROR, error_dict);
    }
}
