using System;

namespace UnitTest
{
	/// <summary>
	/// Marks a public method of a TestCase as a test to run.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class UnitTestMethodAttribute : Attribute
	{
	}
}
