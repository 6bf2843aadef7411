using System;

namespace MeldaRia
{
    /// <summary>
    /// Serial command strings.
    /// </summary>
    internal static class SerCmdConstants
    {
        /// <summary>
        /// Memory controller is available.
        /// </summary>
        public const string MEMCTRLR_AVAIL = "53 E0 02 D3 80 50";

        /// <summary>
        /// Memory controller is not available.
        /// </summary>
        public const string MEMCTRLR_UNAVAIL = "53 E0 02 D3 00 50";

        /// <summary>
        /// Enable the memory controller manual reset.
        /// </summary>
        public const string MEMCTRLR_RST_EN = "53 E0 02 D2 3A 50";

        /// <summary>
        /// Disable the memory controller manual reset.
        /// </summary>
        public const string MEMCTRLR_RST_DIS = "53 E0 02 D2 32 50";

        /// <summary>
        /// Test pattern enabled.
        /// </summary>
        public const string MEMCTRLR_TEST_PATT_EN = "53 E0 02 D3 81 50";

        /// <summary>
        /// Test pattern disabled.
        /// </summary>
        public const string MEMCTRLR_TEST_PATT_DIS = "53 E0 02 D3 80 50";

        /// <summary>
        /// Frame size 23:16
        /// </summary>
        public const string MEMCTRLR_FRM_SIZE_23_16 = "53 E0 01 72 50";

        /// <summary>
        /// Frame size 15:8
        /// </summary>
        public const string MEMCTRLR_FRM_SIZE_15_8 = "53 E0 01 73 50";

        /// <summary>
        /// Frame size 7:0
        /// </summary>
        public const string MEMCTRLR_FRM_SIZE_7_0 = "53 E0 01 74 50";

        /// <summary>
        /// Write address 31:24:
        /// </summary>
        public const string MEMCTRLR_WR_ADDR_31_24 = "53 E0 01 75 50";

        /// <summary>
        /// Write address 23:16.
        /// </summary>
        public const string MEMCTRLR_WR_ADDR_23_16 = "53 E0 01 76 50";

        /// <summary>
        /// Write address 15:8.
        /// </summary>
        public const string MEMCTRLR_WR_ADDR_15_8 = "53 E0 01 77 50";

        /// <summary>
        /// Write address 7:0.
        /// </summary>
        public const string MEMCTRLR_WR_ADDR_7_0 = "53 E0 01 78 50";

        /// <summary>
        /// Read address 31:24.
        /// </summary>
        public const string MEMCTRLR_RD_ADDR_31_24 = "53 E0 01 79 50";

        /// <summary>
        /// Read address 23:16.
        /// </summary>
        public const string MEMCTRLR_RD_ADDR_23_16 = "53 E0 01 7A 50";

        /// <summary>
        /// Read address 15:8.
        /// </summary>
        public const string MEMCTRLR_RD_ADDR_15_8 = "53 E0 01 7B 50";

        /// <summary>
        /// Read address 7:0.
        /// </summary>
        public const string MEMCTRLR_RD_ADDR_7_0 = "53 E0 01 7C 50";
        
        /// <summary>
        /// Memory controller status.
        /// </summary>
        public const string MEMCTRLR_STATUS = "53 E0 01 7D 50";
        
        /// <summary>
        /// Idle mode.
        /// </summary>
        public const string CAM_IDLE_MODE = "53 E0 02 D4 80 50";
        
        /// <summary>
        /// Internal Trig mode.
        /// </summary>
        public const string CAM_INT_TRIG_MODE = "53 E0 02 D4 84 50";

        /// <summary>
        /// Snapshot mode.
        /// </summary>
        public const string CAM_SNAP_MODE = "53 E0 02 D4 81 50";
        
        /// <summary>
        /// Trigger sequence enable.
        /// </summary>
        public const string USB_TRIG_SEQ_EN = "53 E0 02 F2 02 50";
        
        /// <summary>
        /// Trigger sequence disable.
        /// </summary>
        public const string USB_TRIG_SEQ_DIS = "53 E0 02 F2 00 50";

        /// <summary>
        /// Trigger snapshot enable.
        /// </summary>
        public const string USB_TRIG_SNAP_EN = "53 E0 02 F2 01 50";

        /// <summary>
        /// Sequence length: MSB.
        /// </summary>
        public const string USB_CAPTURE_NO_MSB = "53 E0 02 F9 XX 50";

        /// <summary>
        /// Sequence length: LSB.
        /// </summary>
        public const string USB_CAPTURE_NO_LSB = "53 E0 02 F8 XX 50";

        /// <summary>
        /// Readout mode: MSB.
        /// </summary>
        public const string USB_READOUT_NO_MSB = "53 E0 02 FB XX 50";

        /// <summary>
        /// Readout mode: LSB.
        /// </summary>
        public const string USB_READOUT_NO_LSB = "53 E0 02 FA XX 50";

        /// <summary>
        /// Set FVB mode: ON.
        /// </summary>
        public const string FVB_EN = "53 E0 02 A2 80 50";

        /// <summary>
        /// Set FVB mode: OFF.
        /// </summary>
        public const string FVB_DIS = "53 E0 02 A2 00 50";

        /// <summary>
        /// Readout mode: i3 clock 5V.
        /// </summary>
        public const string I3_CLK_READOUT_5V = "53 E0 02 C7 00 50";

        /// <summary>
        /// Readout mode: i3 clock 0V.
        /// </summary>
        public const string I3_CLK_READOUT_0V = "53 E0 02 C7 01 50";

        //I2C set register to read
        public const string I2C_REG_TO_READ = "53 E0 01 XX 50";

        // I2C read register
        public const string I2C_READ_REG = "53 E1 01 50";
    }
}
