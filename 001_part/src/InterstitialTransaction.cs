/*
 * Records timed steps of an interstitial ad attempt. A transaction opens with a Start item naming
 * its placement and collects further items in order through add_item. It counts as complete once
 * an End item is added.
 */
using System.Collections.Generic;

public class InterstitialTransactionItem
{
    public InterstitialTransactionItem(InterstitialTransactionItemType item_type, string description, double time)
    {
        ItemType = item_type;
        Description = description;
        Time = time;
    }

    public string Description { get; private set; }
    public InterstitialTransactionItemType ItemType { get; private set; }
    public double Time { get; private set; }
}

public class InterstitialTransaction
{
    public InterstitialTransaction(InterstitialPlacement placement, double time)
    {
        Items = new List<InterstitialTransactionItem>();
        Placement = placement;
        // The Start description is "Attempting " followed by the placement's cached name.
        add_item(InterstitialTransactionItemType.Start, "Attempting " + EnumCache.INTERSTITIAL_PLACEMENT[placement], time);
    }

    public List<InterstitialTransactionItem> Items { get; private set; }
    public InterstitialPlacement Placement { get; private set; }

    public bool IsComplete { get; private set; }

    public void add_item(InterstitialTransactionItemType item_type, string description, double time)
    {
        Items.Add(new InterstitialTransactionItem(item_type, description, time));
        if(item_type == InterstitialTransactionItemType.End)
        {
            // Nothing ever sets IsComplete back to false, so items added after End leave it true.
            IsComplete = true;
        }
    }
}
