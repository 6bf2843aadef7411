namespace PeldaRa
{
    /// <summary>
    /// A frame as the TCP text server sends and receives it in JSON (acq.getframe, doc.getframe,
    /// doc.setframe).
    /// </summary>
    public class frame
    {
        public double[] data;
        public int xDim;
        public int yDim;
        public string xCalibLabel;
        public double[] xCalibValues;
        public string yCalibLabel;
        public double yCalibMinValue;
        public double yCalibMaxValue;
    }

    /// <summary>
    /// The document information of doc.getinfo in JSON.
    /// </summary>
    public class docinfo
    {
        public int zDim;
    }
}
