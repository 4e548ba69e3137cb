// Stands in for the Leanplum SDK's variable: Define gives one variable per name (the same one when defined again).
using System.Collections.Generic;

namespace LeanplumSDK
{
	public abstract class Var
	{
		static readonly Dictionary<string, Var> s_vars = new Dictionary<string, Var>();

		public static Var<T> Define<T>(string name, T default_value)
		{
			if (s_vars.TryGetValue(name, out Var existing) && existing is Var<T> defined)
			{
				return defined;
			}
			var created = new Var<T>(default_value);
			s_vars[name] = created;
			return created;
		}
	}
}
