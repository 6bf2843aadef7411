using TorleTo.SupportServices.Threading;
using TorleTo.Interop.Arc.ExternalFilterWheel;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Collection, returning external filter behaviors
    /// </summary>
    internal class FilterInfor : Tag
    {
        // ----------------------------------------------------------------------
        /// <summary>
        /// Filter Information Constructor. Internal since you shouldn't be
        /// accesssing the external filter information directly
        /// </summary>
        /// <param name="max">maximum position</param>
        /// <param name="min">minimum position</param>
        /// <param name="curPos">current position</param>
        /// <param name="tag">tag</param>
        // ----------------------------------------------------------------------
        public FilterInfor(int max, int min, int curPos,Tag tag):base(tag.ModelName,tag.SerialNumber,tag.PortName,tag.MonoEnum)
        {
            // Copies the tag's identity into this object, so it stands as a Tag for the same
            // device.
            this.MinimumFilterPosition = min;
            this.MaximumFilterPosition = max;
            this.CurrentFilterPosition = curPos;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// External Filter Maximum Postion
        /// </summary>
        /// <returns> returns Maximum position in integer</returns>
        // ----------------------------------------------------------------------
        public int MaximumFilterPosition
        {
            get;
            set;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// External Filter Minimum Postion
        /// </summary>
        /// <returns> returns Minimum position in integer</returns>
        // ----------------------------------------------------------------------
        public int MinimumFilterPosition
        {
            get;
            set;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// External Filter Current Postion
        /// </summary>
        /// <returns> returns current position in integer</returns>
        // ----------------------------------------------------------------------
        public int CurrentFilterPosition
        {
            get;
            set;
        }
    }
}
