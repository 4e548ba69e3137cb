using System;

namespace UnitTest
{
	/// <summary>
	/// Checks inside a test; a failed check throws, which ends the test as failed.
	/// </summary>
	public static class Assert
	{
		public static void isTrue(bool condition)
		{
			if(!condition)
			{
				throw new Exception("Assert.isTrue failed");
			}
		}

		public static void isFalse(bool condition)
		{
			if(condition)
			{
				throw new Exception("Assert.isFalse failed");
			}
		}

		public static void isNull(object value)
		{
			if(value != null)
			{
				throw new Exception("Assert.isNull failed: " + value);
			}
		}

		public static void isEqual(object expected, object actual)
		{
			if(!Equals(expected, actual))
			{
				throw new Exception(string.Format("Assert.isEqual failed: expected {0}, got {1}", expected, actual));
			}
		}
	}
}
