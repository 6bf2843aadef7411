using System;

namespace MeldaRia
{
    internal static class Constants
    {
        /// <summary>
        /// Exposure time scale factor: read as microseconds, scale up to 40 MHz clock.
        /// </summary>
        public const Int32 ExpScale = 40000;

        /// <summary>
        /// Exposure time scale factor: read as seconds, scale up to 40 MHz clock.
        /// </summary>
        public const Int32 ExpScaleSecs = 40000000;

        /// <summary>
        /// Length of the receive buffer (reset after use).
        /// </summary>
        public const Int32 RxBufLen = 128;

        /// <summary>
        /// Invalid command value.
        /// </summary>
        public const Int32 InvalidCmd = 255;

        /// <summary>
        /// Acknowledgement byte: string successfully received.
        /// </summary>
        public const Int32 AckRxd = 0x50;

        /// <summary>
        /// Acknowledgement byte: string not successfully received.
        /// </summary>
        public const Int32 NackRxd = 0xFE;

        /// <summary>
        /// Acknowledgement byte: receive timeout.
        /// </summary>
        public const Int32 RxTimeout = 0xFD;

        /// <summary>
        /// Byte value for ASCII 'P'
        /// </summary>
        public const Int32 ETX = 0x50;

        /// <summary>
        /// Status value for Serial Timeout
        /// </summary>
        public const Int32 ETX_SER_TIMEOUT = 0x51;

        /// <summary>
        /// Status value for Serial Checksum Error
        /// </summary>
        public const Int32 ETX_CK_SUM_ERR = 0x52;

        /// <summary>
        /// Status value for I2C Error
        /// </summary>
        public const Int32 ETX_I2C_ERR = 0x53;

        /// <summary>
        /// Status value for Unrecognised Command
        /// </summary>
        public const Int32 ETX_UNKNOWN_CMD = 0x54;

        /// <summary>
        /// Status value for Done Low Error
        /// </summary>
        public const Int32 ETX_DONE_LOW = 0x55;

        /// <summary>
        /// Error code for failed command.
        /// </summary>
        public const Int32 CL_ERR_TIMEOUT = -10004;

        /// <summary>
        /// Readout speed of the camera.
        /// </summary>
        public const Double READOUT_RATE = 500000;

        /// <summary>
        /// Readout period of the camera.
        /// </summary>
        public const Double READOUT_PERIOD = 2 * 0.000001;

        /// <summary>
        /// 16-bit depth.
        /// </summary>
        public const Int32 BIT_DEPTH_16_BIT = 0x010000;

        /// <summary>
        /// Maximum counts of the camera (16-bit).
        /// </summary>
        public const Int32 MAX_CNTS = 0xFFFF;

        /// <summary>
        /// Low Setpoint
        /// </summary>
        public const Int32 DAC_SP0 = 1578;

        /// <summary>
        /// High Setpoint
        /// </summary>
        public const Int32 DAC_SP1 = 1779;

        /// <summary>
        /// Default directory for automatically named files.
        /// </summary>
        public const String FILENAME_DIR = @"C:\USB_CAMERA_IMAGE\";

        /// <summary>
        /// Default file extension for text files.
        /// </summary>
        public const String FILENAME_EXT = ".data";
        /// <summary>
        /// Default directory for saved plot files.
        /// </summary>
        public const String PLOT_DIR = @"C:\USB_CAMERA_IMAGE\";

        /// <summary>
        /// Default file extension for plot files.
        /// </summary>
        public const String PLOT_EXT = ".tiff";

        /// <summary>
        /// Default directory for saved picture files.
        /// </summary>
        public const String PICT_DIR = @"C:\USB_CAMERA_IMAGE\";

        /// <summary>
        /// Default file extension for picture formatted file.
        /// </summary>
        public const String PICT_EXT = ".tiff";
        /// <summary>
        /// These pixel values set where the pixel peek labels sit and how far apart they are.
        /// </summary>
        public const Int32 PIX_PEEK_XSTART = 10;
        public const Int32 PIX_PEEK_YSTART = 95;
        public const Int32 PIX_PEEK_LBL_WIDTH = 38;
        public const Int32 PIX_PEEK_LBL_HEIGHT = 15;
        public const Int32 PIX_PEEK_LBL_XGAP = 40;
        public const Int32 PIX_PEEK_LBL_YGAP = 25;

        /// <summary>
        /// Plain numbers whose units are not stated here.
        /// </summary>
        public const Int32 H_CLK_SPEED = 500;
        public const Int32 V_CLK_SPEED = 32;
        public const Int32 USB_SPEED = 8;
        public const Int32 DARK_SMPL_CNT = 3048;
    }
}
