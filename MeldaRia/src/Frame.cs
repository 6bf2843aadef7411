using System;

namespace MeldaRia
{
    // This structure contains the attributes of a Frame
    public class Frame
    {
        /// <summary>
        /// Data stays null until a frame is filled. xDim and yDim give its width and height.
        /// </summary>
        public UInt16[] Data = null;
        public int      xDim = 0;
        public int      yDim = 0;
    }
}
