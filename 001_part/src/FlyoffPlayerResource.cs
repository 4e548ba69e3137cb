/*
 * Base for flyoffs tied to a player resource. Two serialized fields say which resource a flyoff
 * type stands for and whether it is a bonus, and register() reports both to FlyoffManager under
 * the concrete runtime type. The manager uses that mapping to find the destination widget and the
 * per-resource counter, and the bonus flag to choose bonus text with its extra delay.
 */
using UnityEngine;

/*==========================================================================*\
|* FlyoffPlayerResource
\*==========================================================================*/
public abstract class FlyoffPlayerResource : FlyoffBase
{
#region Implementation
/*==========================================================================*\
|* Data Members
\*==========================================================================*/
//---------------------------------------------------------------------------
// Public
//---------------------------------------------------------------------------
//---------------------------------------------------------------------------
// Protected
//---------------------------------------------------------------------------
    [SerializeField]    protected bool m_is_bonus;
    /// <summary>
    /// The Invalid default skips resource registration, so FlyoffManager cannot map such a type and
    /// its generic burst returns -1.
    /// </summary>
    [SerializeField]    protected PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;
#endregion


#region Properties
/*==========================================================================*\
|* Properties
\*==========================================================================*/
#region API
    public PlayerResourceType PlayerResourceType { get { return m_player_resource_type; } }
#endregion
#endregion


#region Methods
/*==========================================================================*\
|* Methods
\*==========================================================================*/
    #region Overrides
    protected override void register()
    {
        base.register();

        if (m_player_resource_type != PlayerResourceType.Invalid)
        {
            // GetType gives the concrete subclass, matching the typeof(T) keys FlyoffManager looks
            // up.
            FlyoffManager.register_resource(this.GetType(), m_player_resource_type);
        }

        if (m_is_bonus)
        {
            // Adds this type to the bonus list, which switches its amount text to the bonus
            // string.
            FlyoffManager.register_bonus(this.GetType());
        }
    }
    #endregion Overrides
#endregion
}
