// Stands in for the device-plugin bridge: AndroidJavaObject, whose calls go to a plain C# stand-in of the Java plug-in (methods named as in Java); the rest are recorded and answer default values.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		// The calls received, "method(arg, ...)", for tests to read.
		public readonly List<string> Calls = new List<string>();
		readonly object m_plugin;

		internal AndroidJavaObject(object plugin)
		{
			m_plugin = plugin;
		}

		public void Call(string methodName, params object[] args)
		{
			invoke(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return invoke(methodName, args) is T value ? value : default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			invoke(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return invoke(methodName, args) is T value ? value : default(T);
		}

		public void Dispose()
		{
		}

		protected virtual object invoke(string method_name, object[] args)
		{
			Calls.Add(method_name + "(" + string.Join(", ", args) + ")");
			MethodInfo method = m_plugin == null ? null : m_plugin.GetType().GetMethod(method_name, BindingFlags.Public | BindingFlags.Instance);
			if (method == null || method.GetParameters().Length != args.Length)
			{
				return null;
			}
			return method.Invoke(m_plugin, args);
		}
	}
}
