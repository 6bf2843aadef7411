using System;

namespace MeldaRia
{
    // This structure contains the status of the memory controller
    public class MemCtrlrStatus
    {
        /// <summary>
        /// Both flags default to false until a status is read.
        /// </summary>
        public Boolean MemoryControlEnable = false;
        public Boolean LBuffEn = false;
    }
}
