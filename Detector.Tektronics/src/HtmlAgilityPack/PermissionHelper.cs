using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Security.Permissions;

namespace HtmlAgilityPack
{
    /// <summary>
    /// Checks which permissions are granted
    /// </summary>
    public class PermissionHelper : IPermissionHelper
    {
        /// <summary>
        /// Checks whether the registry may be accessed.
        /// </summary>
        public bool GetIsRegistryAvailable()
        {
            // Unrestricted means access to every key, so a partial registry grant reports false.
            return SecurityManager.IsGranted(new RegistryPermission(PermissionState.Unrestricted));
        }

        /// <summary>
        /// Checks whether DNS may be used.
        /// </summary>
        public bool GetIsDnsAvailable()
        {
            // Unrestricted DNS permission is required; any narrower grant reports false.
            return SecurityManager.IsGranted(new DnsPermission(PermissionState.Unrestricted));
        }
    }

    /// <summary>
    /// Exception of the web access
    /// </summary>
    public class HtmlWebException : Exception
    {
        public HtmlWebException(string message) : base(message)
        {
        }
    }

    internal static class Utilities
    {
        /// <summary>
        /// Gets the value of the key, or the default value if the key is missing.
        /// </summary>
        public static TValue GetDictionaryValueOrNull<TKey, TValue>(Dictionary<TKey, TValue> dict, TKey key) where TKey : class
        {
            // Returns default(TValue) for a missing key, null for reference types and zero for
            // value types; a null key makes ContainsKey throw.
            if (!dict.ContainsKey(key)) return default(TValue);
            return dict[key];
        }
    }
}
