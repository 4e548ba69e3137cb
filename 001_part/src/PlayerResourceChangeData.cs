/*
 * Holds a resource type and a double amount as one change value, which can be saved through
 * SaveSystem under two keys built from a caller's base key, loaded back, copied, rounded and
 * combined with arithmetic operators. Every write to the amount goes through the Amount setter, so
 * its cap on large values applies to constructors, set, load, copy, rounding and operator results
 * alike. The string constructor reads straight from saved data, while the other constructor and
 * set assign both fields directly.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerResourceChangeData
{
    [SerializeField]
    private double m_change_amount;
    public PlayerResourceType PlayerResourceType
    {
        get
        {
            return (m_type);
        }
        private set
        {
            m_type = value;
        }
    }

    [SerializeField]
    private PlayerResourceType m_type = PlayerResourceType.Invalid;
    public double Amount
    {
        get
        {
            return (m_change_amount);
        }
        private set
        {
            // Only an upper bound is applied: an overflowed result such as 1e308 * 10, which is
            // positive infinity, is stored as 1e+308, while negative values and negative infinity
            // pass through unchanged.
            m_change_amount = Math.Min(value, 1e+308);
        }
    }

    /**
     * @function PlayerResourceChangeData
     **/
    public PlayerResourceChangeData(string save_key)
    {
        // The amount field still holds its default 0 here, and load passes the current Amount as
        // the second argument of the amount read.
        load(save_key);
    }


    /**
     * @function PlayerResourceChangeData
     **/
    public PlayerResourceChangeData(PlayerResourceType player_resource_type, double change_amount)
    {
        PlayerResourceType = player_resource_type;
        Amount = change_amount;
    }

    /**
     * @function set
     **/
    public void set(PlayerResourceType player_resource_type, double change_amount)
    {
        PlayerResourceType = player_resource_type;
        Amount = change_amount;
    }

    /**
     * @function save
     **/
    public void save(string save_key)
    {
        SaveSystem.set_enum<PlayerResourceType>(get_type_save_key(save_key), PlayerResourceType);
        SaveSystem.set_double(get_change_amount_save_key(save_key), Amount);
    }

    /**
     * @function load
     **/
    public void load(string save_key)
    {
        PlayerResourceType = SaveSystem.get_enum<PlayerResourceType>(get_type_save_key(save_key), PlayerResourceType.Invalid);
        // The type read is given the fixed Invalid as its second argument, whereas the amount read
        // is given the current Amount rather than a fixed value.
        Amount = SaveSystem.get_double(get_change_amount_save_key(save_key), Amount);
    }

    /**
     * @function copy
     **/
    public void copy(PlayerResourceChangeData other)
    {
        PlayerResourceType = other.PlayerResourceType;
        Amount = other.Amount;
    }

    /**
     * @function get_type_save_key
     **/
    public string get_type_save_key(string save_key)
    {
        // For a base key "Reward" this yields "Reward::Type"; save and load must be given the same
        // base key for the two values to pair up.
        return (save_key + "::Type");
    }

    /**
     * @function get_change_amount_save_key
     **/
    public string get_change_amount_save_key(string save_key)
    {
        return (save_key + "::Amount");
    }

    public double round_to_multiple(int multiple)
    {
        // Rounds in place through MathHelperTycoon, so this instance changes, and then returns the
        // stored, capped value.
        Amount = MathHelperTycoon.round_to_multiple(Amount, multiple);
        return (Amount);
    }

    /// <summary>
    /// Every operator builds a new instance and leaves both operands untouched; the result always
    /// takes the left operand's type, so the right operand's type is ignored even when it differs.
    /// </summary>
    public static PlayerResourceChangeData operator +(PlayerResourceChangeData left_side, double right_side)
    {
        return (new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount + right_side));
    }

    public static PlayerResourceChangeData operator +(PlayerResourceChangeData left_side, PlayerResourceChangeData right_side)
    {
        return (new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount + right_side.Amount));
    }

    public static PlayerResourceChangeData operator -(PlayerResourceChangeData left_side, double right_side)
    {
        return (new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount - right_side));
    }

    public static PlayerResourceChangeData operator -(PlayerResourceChangeData left_side, PlayerResourceChangeData right_side)
    {
        return (new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount - right_side.Amount));
    }

    public static PlayerResourceChangeData operator *(PlayerResourceChangeData left_side, double right_side)
    {
        return (new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount * right_side));
    }

    public static PlayerResourceChangeData operator *(PlayerResourceChangeData left_side, PlayerResourceChangeData right_side)
    {
        return (new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount * right_side.Amount));
    }

    public static PlayerResourceChangeData operator /(PlayerResourceChangeData left_side, double right_side)
    {
        // Dividing a positive Amount by zero gives positive infinity, which the Amount setter then
        // stores as 1e+308.
        return (new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount / right_side));
    }

    public static PlayerResourceChangeData operator /(PlayerResourceChangeData left_side, PlayerResourceChangeData right_side)
    {
        return (new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount / right_side.Amount));
    }
}
