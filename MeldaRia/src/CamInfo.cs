/*
 * Holds a camera's identity fields and its readout geometry. Assigning CamType fills in the pixel
 * size and detector size, and resets the readout dimensions and binning to the full, unbinned
 * detector. Width and Height divide those dimensions by the binning, and GetArraySize multiplies
 * them to get the number of values per frame.
 */
using System;

namespace MeldaRia
{
    public class CamInfo
    {
        // upper scope variables
        public int Serialnumber { get; set; }                     // board id
        public String Type { get; set; }                          // literal name of camera
        public String BuildDate { get; set; }                     // build date of camera
        public String BuildCode { get; set; }                     // build code of camera
        public String FPGAVersion { get; set; }                   // FPGA version
        public String MSPVersion { get; set; }                    // MSP version
        public int PixelSize { get; set; }                        // row direction pixel size
        public int XSize { get; set; }                            // x-axis detector size
        public int YSize { get; set; }                            // y-axis detector size

        // lower scope variables
        public int XDim { get; set; }
        public int YDim { get; set; }
        public int XBin { get; set; }
        public int YBin { get; set; }

        /// <summary>
        /// Starts as None, so the geometry fields stay zero until CamType is set. Zero binning then
        /// makes Width, Height and GetArraySize all return 0.
        /// </summary>
        private CamType camType = CamType.None;

        public CamInfo()
        {
        }
        public CamType CamType
        {
            get => camType;
            set
            {
                camType = value;
                // Values not handled by a case leave every geometry field as it was. Only camType
                // changes.
                switch (camType)
                {
                    case CamType.OE:
                        PixelSize = 26;
                        XSize = 1024; 
                        YSize = 256;
                        XDim = XSize;
                        YDim = YSize;
                        XBin = 1;
                        YBin = 1; // arbitrary
                        break;

                    case CamType.TOU:
                    // TOU and BOA share one geometry. For example, 2048 x 264 unbinned gives an
                    // array size of 540672, against 262144 for OE.
                    case CamType.BOA:
                        PixelSize = 15;
                        XSize = 2048;
                        YSize = 264; // fixed
                        XDim = XSize;
                        YDim = YSize;
                        XBin = 1;
                        YBin = 1; // arbitrary
                        break;

                    default:
                        break;
                }
            }
        }
        public int Width
        {
            get
            {
                // Guards against dividing by zero when binning was never set.
                if (XBin == 0)
                    return 0;
                // Integer division truncates. For example, XDim 1024 with XBin 3 gives 341.
                return XDim / XBin;
            }
        }
        public int Height
        {                                                           
            get
            {
                // When YBin matches the FVB value, the whole Y dimension collapses to a single
                // row.
                if (YBin == 0)
                    return 0;
                else if (YBin == (int)RoiYBinnings.FVB)
                    return 1;
                else
                    return YDim / YBin;
            }
        }

        // methods
        public int GetArraySize()
        {
            return Width * Height;
        }
    }
}
