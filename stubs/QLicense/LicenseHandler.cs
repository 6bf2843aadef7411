// Stand-in for the QLicense signed-licence reader: it verifies no licence and always refuses.
using System;

namespace QLicense
{
    public enum LicenseStatus
    {
        Error,
        Valid
    }

    public static class LicenseHandler
    {
        /// <summary>
        /// Always refuses: returns null with LicenseStatus.Error, whatever the licence text and certificate.
        /// </summary>
        public static object ParseLicenseFromBASE64String(Type licenseType, string licenseString, byte[] certificateData, out LicenseStatus status, out string validationMessage)
        {
            status = LicenseStatus.Error;
            validationMessage = "Licence check unavailable: this build verifies no licence.";
            return null;
        }
    }
}

namespace QLicenseClient
{
    // The application imports this namespace but uses none of its members.
    internal static class NamespaceAnchor { }
}
