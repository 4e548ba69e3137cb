/*
 * Parses the comma-joined value into floats. A null or empty string returns the DefaultValue array
 * itself, and any entry that fails to parse becomes 0, so "x,y" gives {0, 0}.
 */
using System;


public class ABVariableArrayFloat : ABVariableArray<float>
{    
    public ABVariableArrayFloat(string name, float[] default_value) : base(name, default_value)
    {}

    protected override float[] parse_values()
    {
        var unparsed_value = this.UnparsedValue;

        var rval = this.DefaultValue;
        if (!string.IsNullOrEmpty(unparsed_value))
        {
            var string_vals = unparsed_value.Split(new char[] { ',' });
            rval = new float[string_vals.Length];
            for (int i = 0; i < string_vals.Length; ++i)
            {
                if (!float.TryParse(string_vals[i], out rval[i]))
                {
                }
            }
        }

        return rval;
    }
}
