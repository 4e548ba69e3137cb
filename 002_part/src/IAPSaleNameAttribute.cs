/*
 * Defines a class-only attribute that stores a sale name given at construction and exposes it
 * through SaleName.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class IAPSaleNameAttribute : Attribute {

	private string m_sale_name = string.Empty;
	public string SaleName {
		get {
			return m_sale_name;
		}
	}

	public IAPSaleNameAttribute(string name)
	{
		m_sale_name = name;
	}

}
