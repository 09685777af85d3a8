using System;
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// The top bar of the menu.
    /// </summary>
    public class StaticBar : MonoBehaviour
    {
        public static class DateTimeHelpers
        {
            /// <summary>
            /// Milliseconds since 1970-01-01 UTC; a date of unspecified kind is taken as local
            /// time.
            /// </summary>
            public static long ToMillisecondsSinceUnixEpoch(DateTime date)
            {
                return new DateTimeOffset(date).ToUnixTimeMilliseconds();
            }
        }
    }
}
