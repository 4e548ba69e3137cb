/// <summary>
/// An action that grants an amount each time the offer is bought (as opposed to an entitlement,
/// which is owned once).
/// </summary>
public abstract class IAPOfferActionConsumable : IAPOfferAction {

	public abstract int get_num_consumables();
}
