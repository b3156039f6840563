// Stand-in for the maker's Melsabex.Common library, which can't be had here: only the member that
// src/ calls.
using System;

namespace Melsabex.Common
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Converts a value (int?, long, decimal?, DateTime?, a string key and the like) to T; null or
        /// DBNull gives default(T).
        /// </summary>
        public static T To<T>(this object value)
        {
            if (value == null || value is DBNull)
            {
                return default(T);
            }
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}
