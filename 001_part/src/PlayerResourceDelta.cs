/*
 * Pairs a resource type with a change amount that is capped at 1e308 and can be saved to and
 * loaded from SaveSystem under "<key>::Type" and "<key>::Amount". The arithmetic operators each
 * return a new instance that keeps the left operand's type and ignores the right operand's type.
 * IsValid accepts only a positive amount on a type other than Invalid.
 */
using System;
using UnityEngine;


[Serializable]
public class PlayerResourceDelta {
	
	[SerializeField] private double m_change_amount;
    [SerializeField] private PlayerResourceType m_type = PlayerResourceType.Invalid;

	
	/// <summary>
	/// Loads from the save; the amount's fallback is the field's current value, 0.
	/// </summary>
	public PlayerResourceDelta(string save_key) { load(save_key); }
	public PlayerResourceDelta(PlayerResourceType player_resource_type, double change_amount) {
        PlayerResourceType = player_resource_type;
        Amount = change_amount;
    }


    public double Amount {
        get { return m_change_amount; }
        // Caps only from above; negative amounts are stored as given.
        private set { m_change_amount = Math.Min(value, 1e308); }
    }
    public bool IsValid {
        get { return (m_change_amount > 0 && m_type != PlayerResourceType.Invalid); }
    }
    public PlayerResourceType PlayerResourceType {
        get { return m_type; }
		private set { m_type = value; }
    }


    /// <summary>
    /// Keeps the left type, so (Gold, 10) + (Premium, 5) gives (Gold, 15).
    /// </summary>
    public static PlayerResourceDelta operator+ (PlayerResourceDelta left_side, double right_side)			        { return new PlayerResourceDelta(left_side.PlayerResourceType, left_side.Amount + right_side); }
    public static PlayerResourceDelta operator+ (PlayerResourceDelta left_side, PlayerResourceDelta right_side) 	{ return new PlayerResourceDelta(left_side.PlayerResourceType, left_side.Amount + right_side.Amount); }
    public static PlayerResourceDelta operator- (PlayerResourceDelta left_side, double right_side)			        { return new PlayerResourceDelta(left_side.PlayerResourceType, left_side.Amount - right_side); }
    public static PlayerResourceDelta operator- (PlayerResourceDelta left_side, PlayerResourceDelta right_side)	{ return new PlayerResourceDelta(left_side.PlayerResourceType, left_side.Amount - right_side.Amount); }
    public static PlayerResourceDelta operator* (PlayerResourceDelta left_side, double right_side)			        { return new PlayerResourceDelta(left_side.PlayerResourceType, left_side.Amount * right_side); }
    public static PlayerResourceDelta operator* (PlayerResourceDelta left_side, PlayerResourceDelta right_side)	{ return new PlayerResourceDelta(left_side.PlayerResourceType, left_side.Amount * right_side.Amount); }
    /// <summary>
    /// Dividing a positive amount by zero gives infinity, which the Amount setter caps to 1e308.
    /// </summary>
    public static PlayerResourceDelta operator/ (PlayerResourceDelta left_side, double right_side)			        { return new PlayerResourceDelta(left_side.PlayerResourceType, left_side.Amount / right_side); }
    public static PlayerResourceDelta operator/ (PlayerResourceDelta left_side, PlayerResourceDelta right_side) 	{ return new PlayerResourceDelta(left_side.PlayerResourceType, left_side.Amount / right_side.Amount); }

    public void set(PlayerResourceType player_resource_type, double change_amount) {
        PlayerResourceType = player_resource_type;
        Amount = change_amount;
    }

    public void save(string save_key)
    {
        SaveSystem.set_enum(get_type_save_key(save_key), PlayerResourceType);
        SaveSystem.set_double(get_change_amount_save_key(save_key), Amount);
    }
    public void load(string save_key)
    {
        PlayerResourceType = SaveSystem.get_enum<PlayerResourceType>(get_type_save_key(save_key), PlayerResourceType.Invalid);
        // A missing amount key keeps the current Amount, while a missing type key sets the type to
        // Invalid.
        Amount = SaveSystem.get_double(get_change_amount_save_key(save_key), Amount);
    }
    public void copy(PlayerResourceDelta other) {
        PlayerResourceType = other.PlayerResourceType;
        Amount = other.Amount;
    }
    public string get_type_save_key(string save_key) {
        return save_key + "::Type";
    }
    public string get_change_amount_save_key(string save_key) {
        return save_key + "::Amount";
    }

    /// <summary>
    /// Rounds this instance in place and returns the new amount.
    /// </summary>
    public double round_to_multiple(int multiple)
    {
        Amount = MathHelperTycoon.round_to_multiple(Amount, multiple);
        return Amount;
    }

}
