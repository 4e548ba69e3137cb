/*
 * Parses the comma-joined value into bools. A null or empty string returns the DefaultValue array
 * itself, and any entry that fails to parse becomes false, so "true,x" gives {true, false}.
 */
using System;


public class ABVariableArrayBool : ABVariableArray<bool>
{    
    public ABVariableArrayBool(string name, bool[] default_value) : base(name, default_value)
    {}

    protected override bool[] parse_values()
    {
        var unparsed_value = this.UnparsedValue;

        var rval = this.DefaultValue;

        if (!string.IsNullOrEmpty(unparsed_value))
        {
            var string_vals = unparsed_value.Split(new char[] { ',' });
            rval = new bool[string_vals.Length];
            for (int i = 0; i < string_vals.Length; ++i)
            {
                if (!bool.TryParse(string_vals[i], out rval[i]))
                {
                }
            }
        }

        return rval;
    }
}
