/*
 * Builds lists of Frame objects: deep copies through Frame.Clone (null in gives null out), blank
 * lists of zDim frames sized xDim by yDim, and one-item wrappers.
 */
using System.Collections.Generic;

namespace PeldaRa.Document
{
    public class Data
    {
        public static List<Frame> CloneFrames(List<Frame> source)
        {
            if (source == null) return null;
            List<Frame> aFrameList = new List<Frame>();
            foreach (Frame aFrame in source) aFrameList.Add(aFrame.Clone());

            return aFrameList;
        }

        public static List<Frame> GenerateFrames(int xDim, int yDim = 1, int zDim = 1)
        {
            List<Frame> aArray = new List<Frame>(zDim);
            for (int i = 0; i < zDim; i++) aArray.Add(new Frame(xDim, yDim));

            return aArray;
        }

        /// <summary>
        /// Wraps the given frame without copying it, so changes made through the list affect the
        /// caller's frame.
        /// </summary>
        public static List<Frame> GenerateFramesFromSingleFrame(Frame frame)
        {
            List<Frame> aArray = new List<Frame>(1);
            aArray.Add(frame);
            return aArray;
        }
    }
}
