// Stands in for the engine's API: ScriptableObject (a data asset; Awake and OnEnable run when it is made or loaded).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			awaken(o);
			return o;
		}

		internal static void awaken(ScriptableObject o)
		{
			EngineLoop.invoke(o, "Awake", null);
			EngineLoop.invoke(o, "OnEnable", null);
		}
	}
}
