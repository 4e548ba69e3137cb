/*
 * Splits the value on commas without trimming and keeps empty entries: "a,,b" gives {"a", "",
 * "b"}. A null or empty string returns the DefaultValue array.
 */
using System;


public class ABVariableArrayString : ABVariableArray<string>
{    
    public ABVariableArrayString(string name, string[] default_value) : base(name, default_value)
    {}

    protected override string[] parse_values()
    {
        var unparsed_value = this.UnparsedValue;

        var rval = this.DefaultValue;
        
        if (!string.IsNullOrEmpty(unparsed_value))
        {
            rval = unparsed_value.Split(new char[] { ',' });
        }

        return rval;
    }
}
