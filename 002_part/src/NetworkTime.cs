using System;
using UnityEngine;

namespace CoreTech
{
    /// <summary>
    /// The current date as the network gives it; here it is taken from this machine's clock.
    /// </summary>
    public static class NetworkTime
    {
        private static DateTime s_date;
        private static bool s_is_initialized = false;

        public static void initialize()
        {
            s_date = DateTime.MinValue;
            s_is_initialized = true;
        }

        /// <summary>
        /// Takes the clock's date; a date not after the last one is kept out and reported.
        /// </summary>
        public static void update_network_date()
        {
            if (!s_is_initialized)
            {
                return;
            }

            DateTime date = DateTime.UtcNow;

            if (date <= s_date)
            {
                Debug.LogWarning("NetworkTime: new date from server is <= last stored datetime.");
                return;
            }

            s_date = date;
        }
    }
}
