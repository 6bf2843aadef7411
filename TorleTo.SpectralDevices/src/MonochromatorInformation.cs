/*
 * Pairs a monochromator tag, fixed at construction and read back through MonoTag, with three
 * settable geometry values that stay zero until assigned.
 */
using TorleTo.SupportServices.Logging;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Default Monochromator class
    /// </summary>
    internal class MonochromatorInformation
    {
        private Tag tag;

        // ----------------------------------------------------------------------
        /// <summary>
        /// Monochromator Constructor
        /// </summary>
        /// <param name="tag">input tag</param>
        // ----------------------------------------------------------------------
        public MonochromatorInformation(Tag tag)
        {
            this.tag = tag;
        }

        /// <summary>
        /// No range check is made here, so any double, including negative values or NaN, is stored
        /// as given.
        /// </summary>
        public double DetectorAngle { get; set; }
        public double HalfAngle { get; set; }
        public double FocalLength { get; set; }
        public Tag MonoTag { get { return tag; } }
    }
}
