/// <summary>
/// A sale that, while active, swaps which offers the store shows. IAPManager keeps at most one
/// active.
/// </summary>
public interface IIAPSale {

	string SaleName { get; }

	bool should_activate();

	void activate();

	void deactivate();
}
