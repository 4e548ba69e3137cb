/*
 * Parses the comma-joined value into ints. A null or empty string returns the DefaultValue array
 * itself, and entries that fail to parse or overflow int become 0, so "7,x,99999999999" gives {7,
 * 0, 0}.
 */
using System;


public class ABVariableArrayInt : ABVariableArray<int>
{    
    public ABVariableArrayInt(string name, int[] default_value) : base(name, default_value)
    {}

    protected override int[] parse_values()
    {
        var unparsed_value = this.UnparsedValue;

        var rval = this.DefaultValue;
        
        if (!string.IsNullOrEmpty(unparsed_value))
        {
            var string_vals = unparsed_value.Split(new char[] { ',' });
            rval = new int[string_vals.Length];
            for (int i = 0; i < string_vals.Length; ++i)
            {
                if (!int.TryParse(string_vals[i], out rval[i]))
                {
                }
            }
        }

        return rval;
    }
}
