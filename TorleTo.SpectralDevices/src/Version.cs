/*
 * Reads version numbers from the given interop Utility once, in the constructor, and serves them
 * through read-only properties.
 */
namespace TorleTo.SpectralDevices
{
    using System;
    using TorleTo.Interop.Arc;
    using TorleTo.SpectralDevices.Core.Device;

    internal class Version
    {
        private TorleTo.Interop.Arc.Utility MonoUtility;
        private Int32 major, minor, build;

        public Version(TorleTo.Interop.Arc.Utility MonoUtility)
        {
            this.MonoUtility = MonoUtility;

			ExecuteRequest();
        }

        /// <summary>
        /// Any exception from the interop call is rethrown unchanged, so a failure escapes the
        /// constructor; the constructor discards the Boolean result.
        /// </summary>
        private Boolean ExecuteRequest()
        {
            try
            {
                return MonoUtility.Version(out major, out minor, out build);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public Int32 Major
        {
            get
            {
                return major;
            }
        }

        public Int32 Minor
        {
            get
            {
                return minor;
            }
        }

        public Int32 Build
        {
            get
            {
                return build;
            }
        }

    }
}
