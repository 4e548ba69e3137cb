/*
 * Turns one operand of a comparison into a typed value source, and compares two such operands. The
 * constructor first splits off an optional bracketed parameter. It then tries, in order, a named
 * function call, an event data object or one of its properties, an enum name, a statistic and
 * finally a literal constant. Each parser returns at once if IsValid is already set, so the first
 * parser that succeeds fixes QueryType and where the value comes from. At evaluation, exec
 * dispatches on the shared type to a typed comparison, which reads both sides through the get_
 * methods. Those methods return null when no value can be produced, and any null makes the
 * comparison false.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
 
public class FunctionalQuery
{
    #region White Box
    /// <summary>
    /// Set only for event objects that are not themselves int, double, bool, string or enum. It
    /// reads the property named by the bracket parameter from the data value.
    /// </summary>
    PropertyInfo m_property_info;
    string m_function_call;
    string m_param;
    /// <summary>
    /// The key under which the event data dictionary holds this operand's value. It is the trimmed
    /// operand text with the bracket parameter removed.
    /// </summary>
    string m_object_key;
    int m_functional_test_id;

    string m_const_string;
    double m_const_double;
    int m_const_int;
    bool m_const_bool;
    /// <summary>
    /// True for literals and enum names, whose value is fixed at parse time and needs no data.
    /// </summary>
    bool m_is_const;

    QueryType m_query_type = QueryType.Invalid;
    LineageType m_lineage_type = LineageType.Invalid;
    StatisticType m_statistic_type = StatisticType.Invalid;
    #endregion

    #region Constructors
    public FunctionalQuery(int functional_test_id, string raw_event, string raw_query)
    {
        m_functional_test_id = functional_test_id;
        // RawQuery keeps the full text, bracket included, and match_type later re-reads it to
        // parse an integer literal.
        RawQuery = raw_query;

        if (string.IsNullOrEmpty(raw_query))
            return;

        // A bracket holds a parameter. For example, "Hero[Level]" gives m_param "Level" and leaves
        // "Hero" to parse: start 4 and length 11 give Substring(5, 5). The length assumes that ']'
        // is the last character.
        int param_start_index = raw_query.IndexOf("[");
        if (param_start_index != -1)
        {
            // A missing ']' makes IndexOf return -1, so that case also lands here and the query
            // stays invalid.
            if (raw_query.IndexOf("]") < param_start_index)
                return;

            m_param = raw_query.Substring(param_start_index + 1, raw_query.Length - param_start_index - 2);
            raw_query = raw_query.Substring(0, param_start_index);
        }

        // Order matters, because the first parser to set IsValid wins. A name listed as a function
        // or as an object type is never read as an enum, statistic or constant, and text that
        // parses as a member of any type in TestConst.ENUM_LIST is never read as a statistic.
        parse_function_info(raw_event, raw_query);
        parse_object_info(raw_event, raw_query);
        parse_enum(raw_query);
        parse_statistic(raw_query);
        parse_const_value(raw_query);
    }
    #endregion

    #region Accessors/Mutators
    public string RawQuery { get; private set; }
    public bool IsValid { get; private set; }
    public QueryType QueryType { get { return m_query_type; } }
    #endregion

    #region Public Methods
    public bool exec(FunctionalQuery query_rhs, OperatorType operator_type, Dictionary<string, object> data = null)
    {
        // Both operands must be valid and share one type. FunctionalExpression calls match_type
        // before this point to align integer literals.
        if (!IsValid || query_rhs == null || query_rhs.QueryType != QueryType || !query_rhs.IsValid)
            return false;

        switch (QueryType)
        {
            case QueryType.Bool:
                return exec_bool(query_rhs, data, operator_type);
            case QueryType.Double:
                return exec_double(query_rhs, data, operator_type);
            case QueryType.Int:
                return exec_int(query_rhs, data, operator_type);
            case QueryType.String:
                return exec_string(query_rhs, data, operator_type);
        }

        // Reached only when QueryType is Invalid.
        return false;
    }
    bool exec_bool(FunctionalQuery query_rhs, Dictionary<string, object> data, OperatorType operator_type)
    {
        // If either side yields null, for example from a missing data key or a source that has no
        // value, the result is false rather than an error.
        bool? value_lhs = get_bool(data);
        if (value_lhs == null || !value_lhs.HasValue)
            return false;

        bool? value_rhs = query_rhs.get_bool(data);
        if (value_rhs == null || !value_rhs.HasValue)
            return false;

        // Only And, Or, Equals and NotEquals apply to booleans, and the ordering operators fall
        // through to false.
        switch (operator_type)
        {
            case OperatorType.And:
                return value_lhs.Value && value_rhs.Value;
            case OperatorType.Equals:
                return value_lhs.Value == value_rhs.Value;
            case OperatorType.NotEquals:
                return value_lhs.Value != value_rhs.Value;
            case OperatorType.Or:
                return value_lhs.Value || value_rhs.Value;
        }

        return false;
    }
    bool exec_double(FunctionalQuery query_rhs, Dictionary<string, object> data, OperatorType operator_type)
    {
        double? value_lhs = get_double(data);
        if (value_lhs == null)
            return false;

        double? value_rhs = query_rhs.get_double(data);
        if (value_rhs == null)
            return false;

        switch (operator_type)
        {
            case OperatorType.Equals:
                // Equality is tested with a tolerance of 0.1 passed to MathHelper.approximately.
                // NotEquals below is the exact negation of this test, so the two always disagree.
                return MathHelper.approximately(value_lhs.Value, value_rhs.Value, 0.1);
            case OperatorType.GreaterThan:
                // Both values are non-null here, so the lifted comparison acts as a plain double
                // comparison.
                return value_lhs > value_rhs;
            case OperatorType.GreaterThanEqual:
                return value_lhs >= value_rhs;
            case OperatorType.LessThan:
                return value_lhs < value_rhs;
            case OperatorType.LessThanEqual:
                return value_lhs <= value_rhs;
            case OperatorType.NotEquals:
                return !MathHelper.approximately(value_lhs.Value, value_rhs.Value, 0.1);
        }

        return false;
    }
    bool exec_int(FunctionalQuery query_rhs, Dictionary<string, object> data, OperatorType operator_type)
    {
        int? value_lhs = get_int(data);
        if (value_lhs == null || !value_lhs.HasValue)
            return false;

        int? value_rhs = query_rhs.get_int(data);
        if (value_rhs == null || !value_rhs.HasValue)
            return false;

        switch (operator_type)
        {
            case OperatorType.Equals:
                // Both values are non-null by this point, so the HasValue term is always true and
                // this is exact integer equality.
                return (value_lhs.GetValueOrDefault() == value_rhs.GetValueOrDefault()) && (value_lhs.HasValue == value_rhs.HasValue);
            case OperatorType.GreaterThan:
                return value_lhs > value_rhs;
            case OperatorType.GreaterThanEqual:
                return value_lhs >= value_rhs;
            case OperatorType.LessThan:
                return value_lhs < value_rhs;
            case OperatorType.LessThanEqual:
                return value_lhs <= value_rhs;
            case OperatorType.NotEquals:
                return (value_lhs.GetValueOrDefault() != value_rhs.GetValueOrDefault()) || !(value_lhs.HasValue == value_rhs.HasValue);
        }

        return false;
    }
    bool exec_string(FunctionalQuery query_rhs, Dictionary<string, object> data, OperatorType operator_type)
    {
        string value_lhs = get_string(data);
        if (value_lhs == null)
            return false;

        string value_rhs = query_rhs.get_string(data);
        if (value_rhs == null)
            return false;

        switch (operator_type)
        {
            case OperatorType.Equals:
                // String == compares ordinally and case-sensitively. Enum constants were set to
                // their declared spelling in parse_enum, so they match an enum data value's
                // ToString. Ordering operators return false for strings.
                return value_lhs == value_rhs;
            case OperatorType.NotEquals:
                return value_lhs != value_rhs;
        }

        return false;
    }

    public bool? get_bool(Dictionary<string, object> data = null)
    {
        // Each getter answers only for its own type, so a call for the wrong type returns null
        // instead of converting.
        if (QueryType != QueryType.Bool)
            return null;

        if (m_is_const)
            return m_const_bool;

        // Statistics always parse as Double, so a Bool query that has a statistic yields no value.
        if (m_statistic_type != StatisticType.Invalid)
            return null;

        if (!string.IsNullOrEmpty(m_function_call))
        {
            bool func_call_result = false;
            // A function query is evaluated again on each call, through
            // FunctionalTestManager.exec_function_call with the bracket parameter. If that call
            // returns false, the query yields no value.
            if (FunctionalTestManager.exec_function_call(m_function_call, m_param, out func_call_result))
                return func_call_result;
            return null;
        }

        if (data == null)
            return null;

        object data_value = null;
        // The dictionary is keyed by the operand name that TestConst.EVENT_PARAMS lists for this
        // event, and a missing key gives null.
        if (!data.TryGetValue(m_object_key, out data_value))
            return null;

        // A plain bool is used as it is. Otherwise the reflected property of the stored object is
        // read.
        if (data_value is bool)
            return (bool)data_value;

        if (m_property_info == null)
            return null;

        // parse_object_info accepted this property only when its declared type is bool, so the
        // unboxing cast matches that type.
        return (bool)m_property_info.GetValue(data_value, null);
    }
    public double? get_double(Dictionary<string, object> data = null)
    {
        if (QueryType != QueryType.Double)
            return null;

        if (m_is_const)
            return m_const_double;

        if (m_statistic_type != StatisticType.Invalid)
        {
            // Without a lineage, a statistic that Statistics supports globally is read globally,
            // and any other statistic is read for KingdomManager.ActiveLineage.
            if (m_lineage_type == LineageType.Invalid)
                return (Statistics.is_statistic_supported_globaly(m_statistic_type) ? 
                    Statistics.get_statistic(m_statistic_type) : Statistics.get_statistic(KingdomManager.ActiveLineage, m_statistic_type));
            // With a lineage, the per-lineage value is used when that pair is supported, and the
            // global value is used otherwise. parse_statistic already required support for this
            // pair.
            return (Statistics.is_statistic_supported(m_lineage_type, m_statistic_type) ? 
                Statistics.get_statistic(m_lineage_type, m_statistic_type) : Statistics.get_statistic(m_statistic_type));
        }

        if (data == null)
            return null;

        object data_value = null;
        if (!data.TryGetValue(m_object_key, out data_value))
            return null;

        if (data_value is double)
            return (double)data_value;

        if (m_property_info == null)
            return null;

        return (double)m_property_info.GetValue(data_value, null);
    }
    public int? get_int(Dictionary<string, object> data = null)
    {
        if (QueryType != QueryType.Int)
            return null;

        if (m_is_const)
            return m_const_int;

        // Only Double queries carry statistics, so an Int query that has one yields no value.
        if (m_statistic_type != StatisticType.Invalid)
            return null;

        if (data == null)
            return null;

        object data_value = null;
        if (!data.TryGetValue(m_object_key, out data_value))
            return null;

        if (data_value is int)
            return (int)data_value;

        if (m_property_info == null)
            return null;

        return (int)m_property_info.GetValue(data_value, null);
    }
    public string get_string(Dictionary<string, object> data = null)
    {
        if (QueryType != QueryType.String)
            return null;

        if (m_is_const)
            return m_const_string;

        if (m_statistic_type != StatisticType.Invalid)
            return null;

        if (data == null)
            return null;

        object data_value = null;
        if (!data.TryGetValue(m_object_key, out data_value))
            return null;

        // Enum values are returned by name, so they compare with string constants and with enum
        // constants from parse_enum.
        if (data_value is string || data_value is Enum)
            return data_value.ToString();

        if (m_property_info == null)
            return null;

        object property_value = m_property_info.GetValue(data_value, null);
        // A null property value yields null, which makes the comparison false.
        return property_value == null ? null : property_value.ToString();
    }

    /// <summary>
    /// An integer constant, parsed as Double, takes the Int type of the query it is compared with.
    /// </summary>
    public void match_type(FunctionalQuery query_other)
    {
        // The trimmed full text must parse as int, so " 5 " converts to Int, while "5.0" fails
        // int.TryParse and stays Double.
        if (m_is_const && QueryType == QueryType.Double && query_other.QueryType == QueryType.Int && int.TryParse(RawQuery.Trim(), out m_const_int))
            m_query_type = QueryType.Int;
    }
    #endregion

    #region Query Parsing
    void parse_const_value(string raw_query)
    {
        // This parser runs last, so literal forms are the fallback once no named source has
        // matched.
        if (IsValid)
            return;

        if (string.IsNullOrEmpty(raw_query))
            return;

        raw_query = raw_query.Trim();
        // A quoted value becomes a string constant with every double quote removed; for example,
        // "\"abc\"" gives abc.
        if (raw_query.StartsWith("\"") && raw_query.EndsWith("\""))
        {
            m_query_type = QueryType.String;
            m_const_string = raw_query.Replace("\"", string.Empty);
            m_is_const = true;
            IsValid = true;
            return;
        }

        // More than one dot rejects the text, as with "1.2.3".
        if (raw_query.IndexOf(".") != raw_query.LastIndexOf("."))
            return;

        foreach (char raw_char in raw_query)
        {
            // Only letters, digits and one dot are allowed. Signed values such as "-3", and text
            // with spaces or underscores, do not become constants.
            if (!char.IsLetterOrDigit(raw_char) && raw_char != '.')
                return;
        }

        // Double is tried first, so an integer literal like "5" becomes Double. Both sides of a
        // comparison must share a type, so match_type turns it to Int against an Int query.
        if (double.TryParse(raw_query, out m_const_double))
            m_query_type = QueryType.Double;
        else if (int.TryParse(raw_query, out m_const_int))
            m_query_type = QueryType.Int;
        else if (bool.TryParse(raw_query, out m_const_bool))
            m_query_type = QueryType.Bool;
        else
        {
            // An unquoted word that is neither a number nor a bool, such as "abc", becomes a
            // string constant.
            m_const_string = raw_query;
            m_query_type = QueryType.String;
        }

        m_is_const = true;
        IsValid = true;
    }
    void parse_enum(string raw_query)
    {
        if (IsValid)
            return;

        raw_query = raw_query.Trim();

        int raw_int = -1;
        // Enum.Parse also accepts numeric text, so integer literals are skipped here and left to
        // parse_const_value.
        if (int.TryParse(raw_query, out raw_int))
            return;

        string enum_value = null;
        // Matching ignores case, and the first type in TestConst.ENUM_LIST that accepts the name
        // wins. A failed parse throws, and the loop then tries the next type.
        foreach (Type enum_type in TestConst.ENUM_LIST)
        {
            try
            {
                // ToString on the parsed value gives the declared spelling, so "abc" and "ABC"
                // give the same constant if either one names a member.
                enum_value = Enum.Parse(enum_type, raw_query, true).ToString();
                break;
            }
            catch { }
        }

        if (string.IsNullOrEmpty(enum_value))
            return;

        m_query_type = QueryType.String;
        m_const_string = enum_value;
        m_is_const = true;
        IsValid = true;
    }
    void parse_function_info(string raw_event, string raw_query)
    {
        if (IsValid)
            return;

        // Function calls require a bracket parameter. Without one, the text may still match an
        // object, enum, statistic or constant.
        if (string.IsNullOrEmpty(m_param))
            return;

        raw_event = raw_event.Trim();
        raw_query = raw_query.Trim();
        Type function_type = null;
        // TestConst.FUNCTION_CALLS maps a function name to its return type, and that type sets
        // QueryType; an enum return type counts as String.
        if (!TestConst.FUNCTION_CALLS.TryGetValue(raw_query, out function_type))
            return;

        if (function_type == typeof(int))
            m_query_type = QueryType.Int;
        else if (function_type == typeof(double))
            m_query_type = QueryType.Double;
        else if (function_type == typeof(bool))
            m_query_type = QueryType.Bool;
        else if (function_type == typeof(string) || function_type.BaseType == typeof(Enum))
            m_query_type = QueryType.String;
        else
            return;

        // The parameter must resolve as a type name through Type.GetType, or this reading is
        // rejected.
        Type param_type = Type.GetType(m_param);
        if (param_type == null)
            return;

        m_function_call = raw_query;
        IsValid = true;
    }
    void parse_object_info(string raw_event, string raw_query)
    {
        if (IsValid)
            return;

        raw_event = raw_event.Trim();
        raw_query = raw_query.Trim();

        Type object_type = null;
        // The operand name must be a known object type, and it must also be listed among the
        // parameters that TestConst.EVENT_PARAMS gives for this event.
        if (!TestConst.OBJECT_TYPES.TryGetValue(raw_query, out object_type))
            return;

        List<string> param_list = null;
        if (!TestConst.EVENT_PARAMS.TryGetValue(raw_event, out param_list))
            return;

        if (!param_list.Contains(raw_query))
            return;

        if (object_type == typeof(int))
            m_query_type = QueryType.Int;
        else if (object_type == typeof(double))
            m_query_type = QueryType.Double;
        else if (object_type == typeof(bool))
            m_query_type = QueryType.Bool;
        else if (object_type == typeof(string) || object_type.BaseType == typeof(Enum))
            m_query_type = QueryType.String;
        else
        {
            // A compound object needs a property name in brackets, and the property's own type
            // then sets QueryType.
            if (string.IsNullOrEmpty(m_param))
                return;

            m_property_info = object_type.GetProperty(m_param);
            if (m_property_info == null)
                return;

            if (m_property_info.PropertyType == typeof(int))
                m_query_type = QueryType.Int;
            else if (m_property_info.PropertyType == typeof(double))
                m_query_type = QueryType.Double;
            else if (m_property_info.PropertyType == typeof(bool))
                m_query_type = QueryType.Bool;
            else if (m_property_info.PropertyType == typeof(string) || m_property_info.PropertyType.BaseType == typeof(Enum))
                m_query_type = QueryType.String;
            else
                return;
        }

        // The key is the name without its bracket, so "Hero[Level]" reads data["Hero"] and then
        // that object's Level property.
        m_object_key = raw_query;
        IsValid = true;
    }
    void parse_statistic(string raw_query)
    {
        if (IsValid)
            return;
        
        raw_query = raw_query.Trim();

        int raw_int = -1;
        // Numeric text is skipped because Enum.Parse would accept it as an underlying value.
        if (int.TryParse(raw_query, out raw_int))
            return;

        LineageType lineage_type = LineageType.Invalid;
        StatisticType statistic_type = StatisticType.Invalid;
        try
        {
            // Matching ignores case. A name that is not a StatisticType member throws, and the
            // text is then left for the constant parser.
            statistic_type = (StatisticType)Enum.Parse(typeof(StatisticType), raw_query, true);
        }
        catch
        {
            return;
        }

        if (statistic_type == StatisticType.Invalid)
            return;

        //Lineage type is optional
        if (!string.IsNullOrEmpty(m_param))
        {
            // Here the bracket parameter is a lineage name. A name that
            // KingdomManager.get_lineage_type does not recognize rejects the statistic reading
            // rather than falling back to a global one.
            lineage_type = KingdomManager.get_lineage_type(m_param);
            if (lineage_type == LineageType.Invalid)
                return;
        }

        // A named lineage must support the statistic. With no lineage, support is checked at read
        // time in get_double.
        if (lineage_type != LineageType.Invalid && !Statistics.is_statistic_supported(lineage_type, statistic_type))
            return;

        // Statistics are always read as doubles.
        m_query_type = QueryType.Double;
        m_lineage_type = lineage_type;
        m_statistic_type = statistic_type;
        IsValid = true;
    }
    #endregion
}
