/*
 * Keeps one process-wide registry of A/B variables keyed by Name. Each variable adds itself on
 * construction, a second variable with the same name throws, and find returns null for unknown
 * names.
 */
using System.Collections.Generic;


public abstract class ABVariableBase
{
    private static Dictionary<string, ABVariableBase> s_registry = new Dictionary<string, ABVariableBase>();
    public string Name { get; protected set; }
    
    protected ABVariableBase()
    {}

    public static void add(ABVariableBase variable)
    {
    	s_registry.Add( variable.Name, variable );
    }
    
    public static ABVariableBase find(string name)
    {
        ABVariableBase rval;
        s_registry.TryGetValue( name, out rval );
        return rval;
    }
}
