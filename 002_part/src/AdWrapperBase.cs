using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every ad network adapter. The mediation adds one as a component of its ad object for
/// each provider its profile names, and reaches its ad types through IBanner, IInterstitial and
/// IIncentivized.
/// </summary>
public abstract class AdWrapperBase : MonoBehaviour
{
    /// <summary>
    /// The provider name the network reports back with each callback.
    /// </summary>
    public abstract string get_identity();

    /// <summary>
    /// callback_handler names the object the network's callbacks are sent to.
    /// </summary>
    public abstract void initialize(string callback_handler);

    public abstract void shutdown();

    public abstract void enable_test_mode();

    public abstract void create_platform_banner(Dictionary<string, object> value_table);

    public abstract void create_platform_interstitial(Dictionary<string, object> value_table);

    public virtual void create_platform_incentivized(Dictionary<string, object> value_table)
    {
    }
}
