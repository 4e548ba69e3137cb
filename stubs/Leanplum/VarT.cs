// Stands in for the Leanplum SDK's typed variable: holds its default and any value set (a test plays the server by setting Value).
using System;

namespace LeanplumSDK
{
	public class Var<T> : Var
	{
		T m_value;

		public event Action ValueChanged;

		public T Value
		{
			get { return m_value; }
			set
			{
				m_value = value;
				if (ValueChanged != null)
				{
					ValueChanged();
				}
			}
		}

		internal Var(T default_value)
		{
			m_value = default_value;
		}
	}
}
