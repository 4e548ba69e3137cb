/*
 * Offer action that grants premium currency: initialize parses the configured amount, and
 * get_num_consumables reports it.
 */
using System;
using UnityEngine;

[IAPOfferActionName("CurrencyPremium")]
public class IAPOfferActionCurrencyPremium : IAPOfferActionConsumable
{
    [SerializeField]
    private int m_amount;

	public IAPOfferActionCurrencyPremium()
    {
    }

    public override bool initialize(string val)
    {
        int amount = 0;
        // Rejects text that is not an integer and amounts of zero or below, such as "abc" or "-5",
        // and leaves m_amount unchanged.
        if(!Int32.TryParse(val, out amount) || amount <= 0)
        {
            Debug.LogWarning(name + " was given an invalid value: " + val);
            return false;
        }
        
        m_amount = amount;
        return true;
    }

    public override void unlock_from_purchase()
    {
        if(m_amount <= 0)
        {
            return;
        }
    }

    public override int get_num_consumables()
    {
        return m_amount;
    }
}
