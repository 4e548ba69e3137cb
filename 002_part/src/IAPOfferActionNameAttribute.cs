using System;

/// <summary>
/// The name an offer's action list uses for this action type, e.g. "CurrencyPremium=100".
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class IAPOfferActionNameAttribute : Attribute {

	private string m_action_name = string.Empty;
	public string ActionName {
		get {
			return m_action_name;
		}
	}

	public IAPOfferActionNameAttribute(string name)
	{
		m_action_name = name;
	}
}
