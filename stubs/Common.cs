// Stand-in for the maker's Melsabex.Common library, which can't be had here.
using System;

namespace Melsabex.Common
{
    public static class ObjectExtensions
    {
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
