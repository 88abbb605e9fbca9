/*
 * Reads a named value from serialization data as type T, or returns the caller's default when the
 * read or the cast fails.
 */
using System;
using System.Runtime.Serialization;

namespace DockingManager.ProfileManager
{
    internal static class Extensions
    {
        internal static T TryGetValue<T>(this SerializationInfo info, string propertyName, T defaultValue)
        {
            try
            {
                 return (T)info.GetValue(propertyName, typeof(T));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
