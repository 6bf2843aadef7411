using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using FTD2XX_NET;

namespace MeldaRia
{
    /// <summary>
    /// The camera: serial commands of SerCmdConstants go out over the UART channel (A), frames come in
    /// over the FIFO channel (B).
    /// </summary>
    public class Device
    {
        /// <summary>Channel A of the 2232H: serial commands.</summary>
        public FTDI.FT_DEVICE_INFO_NODE FtdiUARTDevice { get; set; }

        /// <summary>Channel B of the 2232H: image data.</summary>
        public FTDI.FT_DEVICE_INFO_NODE FtdiFIFODevice { get; set; }

        public CamInfo CameraInfo { get; set; } = new CamInfo();

        /// <summary>The last failure; null after a command that succeeded.</summary>
        public Error LastError { get; private set; }

        private readonly FTDI uart = new FTDI();
        private readonly FTDI fifo = new FTDI();
        private long exposureMilliseconds = 0;
        private volatile bool abort = false;

        /// <summary>
        /// Frames a command string of SerCmdConstants: its hex bytes, with each "XX" replaced by the
        /// next value in turn, e.g. "53 E0 02 F9 XX 50" with 3 gives 53 E0 02 F9 03 50.
        /// </summary>
        public static byte[] FormatCommand(string command, params byte[] values)
        {
            string[] parts = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] bytes = new byte[parts.Length];
            int next = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] != "XX")
                    bytes[i] = byte.Parse(parts[i], NumberStyles.HexNumber);
                else if (next < values.Length)
                    bytes[i] = values[next++];
                else
                    throw new ArgumentException("Missing value for " + command);
            }
            if (next != values.Length)
                throw new ArgumentException("Too many values for " + command);
            return bytes;
        }

        /// <summary>The camera's reply to a command: ETX when it was taken, else the error it names.</summary>
        public static Error GetReplyError(int reply)
        {
            switch (reply)
            {
                case Constants.ETX: return null;
                case Constants.ETX_SER_TIMEOUT: return new Error("Serial timeout", "The camera timed out receiving the command.");
                case Constants.ETX_CK_SUM_ERR: return new Error("Serial checksum error", "The camera received a corrupted command.");
                case Constants.ETX_I2C_ERR: return new Error("I2C error", "The camera could not pass the command on.");
                case Constants.ETX_UNKNOWN_CMD: return new Error("Unrecognised command", "The camera does not know the command.");
                case Constants.ETX_DONE_LOW: return new Error("Done low error", "The camera was not ready.");
                case Constants.NackRxd: return new Error("Not received", "The camera did not receive the command.");
                case Constants.RxTimeout: return new Error("Receive timeout", "The camera did not reply.");
                default: return new Error("Invalid reply", "The camera replied 0x" + reply.ToString("X2") + ".");
            }
        }

        public bool Open()
        {
            if (uart.OpenBySerialNumber(FtdiUARTDevice.SerialNumber) != FTDI.FT_STATUS.FT_OK)
                return Fail(new Error("Open failed", "UART channel " + FtdiUARTDevice.SerialNumber + " does not open."));
            if (fifo.OpenBySerialNumber(FtdiFIFODevice.SerialNumber) != FTDI.FT_STATUS.FT_OK)
            {
                uart.Close();
                return Fail(new Error("Open failed", "FIFO channel " + FtdiFIFODevice.SerialNumber + " does not open."));
            }
            uart.SetTimeouts(1000, 1000);
            // The board id is the number in the serial of the pair, e.g. "FT12345A" gives 12345.
            int.TryParse(new string(FtdiUARTDevice.SerialNumber.TrimEnd('A').Where(char.IsDigit).ToArray()), out int id);
            CameraInfo.Serialnumber = id;
            LastError = null;
            return true;
        }

        public void Close()
        {
            uart.Close();
            fifo.Close();
        }

        /// <summary>Empties the receive buffer and resets the memory controller, dropping stored frames.</summary>
        public bool ClearDeviceBuffer()
        {
            fifo.Purge(FTDI.FT_PURGE.FT_PURGE_RX);
            return SendCommand(SerCmdConstants.MEMCTRLR_RST_EN) && SendCommand(SerCmdConstants.MEMCTRLR_RST_DIS);
        }

        /// <summary>The command set holds no exposure register: the time only sets how long AcquireFrame waits.</summary>
        public void SetExposureMilliseconds(long milliseconds)
        {
            exposureMilliseconds = milliseconds;
        }

        public bool SetHighPreAmpGainMode(GainMode mode)
        {
            return Fail(new Error("Not supported", "The command set holds no gain command (" + mode + ")."));
        }

        /// <summary>Columns from start; the frame is count / bin pixels wide.</summary>
        public bool SetROIX(int start, int count, int bin)
        {
            CameraInfo.XDim = count;
            CameraInfo.XBin = bin;
            return true;
        }

        /// <summary>Rows from start; bin 128 bins the whole chip into one row (FVB).</summary>
        public bool SetROIY(int start, int count, int bin)
        {
            CameraInfo.YDim = count;
            CameraInfo.YBin = bin;
            return SendCommand(bin == (int)RoiYBinnings.FVB ? SerCmdConstants.FVB_EN : SerCmdConstants.FVB_DIS);
        }

        public bool SetNumberOfFramesToCapture(int frames)
        {
            return SendCommand(SerCmdConstants.USB_CAPTURE_NO_MSB, (byte)(frames >> 8)) && SendCommand(SerCmdConstants.USB_CAPTURE_NO_LSB, (byte)frames);
        }

        public bool SetNumberOfFramesToReadout(int frames)
        {
            return SendCommand(SerCmdConstants.USB_READOUT_NO_MSB, (byte)(frames >> 8)) && SendCommand(SerCmdConstants.USB_READOUT_NO_LSB, (byte)frames);
        }

        public bool SetCaptureTriggerMode(CaptureTriggerModes mode)
        {
            switch (mode)
            {
                case CaptureTriggerModes.Internal: return SendCommand(SerCmdConstants.CAM_INT_TRIG_MODE);
                case CaptureTriggerModes.None: return SendCommand(SerCmdConstants.CAM_IDLE_MODE);
                default: return Fail(new Error("Not supported", "The command set holds no command for " + mode + "."));
            }
        }

        public bool SetReadoutTriggerMode(ReadoutTriggerMode mode)
        {
            switch (mode)
            {
                case ReadoutTriggerMode.Sequence: return SendCommand(SerCmdConstants.USB_TRIG_SEQ_EN);
                case ReadoutTriggerMode.Snapshot: return SendCommand(SerCmdConstants.USB_TRIG_SNAP_EN);
                default: return SendCommand(SerCmdConstants.USB_TRIG_SEQ_DIS);
            }
        }

        /// <summary>Stops a running AcquireFrame and puts the camera into idle mode.</summary>
        public bool Abort()
        {
            abort = true;
            return SendCommand(SerCmdConstants.CAM_IDLE_MODE);
        }

        /// <summary>
        /// Reads one frame of CameraInfo's size, 16 bits a pixel, low byte first, from the FIFO channel.
        /// Null when Abort stops it or no frame arrives within the exposure and readout time plus a second.
        /// </summary>
        public Frame AcquireFrame()
        {
            abort = false;
            int pixels = CameraInfo.GetArraySize();
            if (pixels <= 0)
            {
                Fail(new Error("No region", "The region of interest is empty."));
                return null;
            }
            byte[] data = new byte[pixels * 2];
            int received = 0;
            DateTime end = DateTime.Now.AddMilliseconds(exposureMilliseconds + pixels * Constants.READOUT_PERIOD * 1000 + 1000);
            while (received < data.Length)
            {
                if (abort || DateTime.Now > end)
                {
                    Fail(new Error(abort ? "Aborted" : "Receive timeout", "The frame was not received."));
                    return null;
                }
                byte[] chunk = new byte[data.Length - received];
                uint read = 0;
                if (fifo.Read(chunk, (uint)chunk.Length, ref read) != FTDI.FT_STATUS.FT_OK)
                {
                    Fail(new Error("Read failed", "FIFO channel " + FtdiFIFODevice.SerialNumber + " does not read."));
                    return null;
                }
                Array.Copy(chunk, 0, data, received, (int)read);
                received += (int)read;
                if (read == 0) Thread.Sleep(1);
            }

            Frame frame = new Frame() { xDim = CameraInfo.Width, yDim = CameraInfo.Height, Data = new UInt16[pixels] };
            for (int i = 0; i < pixels; i++)
                frame.Data[i] = (UInt16)(data[2 * i] | (data[2 * i + 1] << 8));
            LastError = null;
            return frame;
        }

        /// <summary>The command set holds no temperature register: NaN.</summary>
        public double GetCCDTemperature()
        {
            Fail(new Error("Not supported", "The command set holds no temperature command."));
            return double.NaN;
        }

        public bool SetTemperature(double temperature)
        {
            return Fail(new Error("Not supported", "The command set holds no temperature command."));
        }

        /// <summary>Sends the command over the UART channel and reads the camera's one-byte reply.</summary>
        private bool SendCommand(string command, params byte[] values)
        {
            byte[] bytes = FormatCommand(command, values);
            uint written = 0;
            if (uart.Write(bytes, bytes.Length, ref written) != FTDI.FT_STATUS.FT_OK || written != bytes.Length)
                return Fail(new Error("Write failed", "UART channel does not take " + command + "."));
            byte[] reply = new byte[1];
            uint read = 0;
            if (uart.Read(reply, 1, ref read) != FTDI.FT_STATUS.FT_OK || read != 1)
                reply[0] = (byte)Constants.RxTimeout;
            LastError = GetReplyError(reply[0]);
            return LastError == null;
        }

        private bool Fail(Error error)
        {
            LastError = error;
            return false;
        }
    }
}
