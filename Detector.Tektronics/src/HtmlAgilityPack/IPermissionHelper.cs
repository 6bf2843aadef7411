/*
 * Reports whether registry access and DNS lookups are available.
 */
namespace HtmlAgilityPack {
    public interface IPermissionHelper {
        bool GetIsRegistryAvailable();
        bool GetIsDnsAvailable();
    }
}
