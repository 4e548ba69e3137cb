using System;
using System.Reflection;
using UnityEngine;

namespace UnitTest
{
	/// <summary>
	/// A set of tests: the public methods marked [UnitTestMethod]. run calls each one and logs
	/// whether it passed.
	/// </summary>
	public class TestCase
	{
		public TestCase()
		{
		}

		/// <summary>
		/// Runs every test method; true when none failed.
		/// </summary>
		public bool run()
		{
			int num_failed = 0;

			foreach(MethodInfo method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if(method.GetCustomAttribute<UnitTestMethodAttribute>() == null)
				{
					continue;
				}

				try
				{
					method.Invoke(this, null);
					Debug.Log(string.Format("{0}.{1}: passed", GetType().Name, method.Name));
				}
				catch(TargetInvocationException e)
				{
					num_failed++;
					Debug.LogError(string.Format("{0}.{1}: failed: {2}", GetType().Name, method.Name, e.InnerException.Message));
				}
			}

			return num_failed == 0;
		}
	}
}
