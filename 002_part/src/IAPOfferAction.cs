using System;
using UnityEngine;

/// <summary>
/// What buying an offer does. Each type is named by an IAPOfferActionName attribute and set up from
/// the text after the '=' in the offer's action entry.
/// </summary>
public abstract class IAPOfferAction : ScriptableObject {

	/// <summary>
	/// Takes the configured value; false when it cannot be used.
	/// </summary>
	public abstract bool initialize(string val);

	/// <summary>
	/// Runs once the purchase is validated.
	/// </summary>
	public abstract void unlock_from_purchase();

	/// <summary>
	/// The action type carrying the attribute with this name, or null.
	/// </summary>
	public static Type find_type(string action_name)
	{
		foreach (Type type in typeof(IAPOfferAction).Assembly.GetTypes()) {
			if (type.IsAbstract || !type.IsSubclassOf(typeof(IAPOfferAction)))
				continue;
			IAPOfferActionNameAttribute attribute = (IAPOfferActionNameAttribute)Attribute.GetCustomAttribute(type, typeof(IAPOfferActionNameAttribute));
			if (attribute != null && attribute.ActionName == action_name)
				return type;
		}
		return null;
	}
}
