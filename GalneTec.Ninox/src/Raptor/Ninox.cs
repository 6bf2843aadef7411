/*
 * Wraps a native image-capture library (XCLIBW64.DLL) and a byte-level serial protocol that runs
 * over that library's serial port. The DllImport declarations expose capture, rendering and
 * pixel-read entry points plus four serial calls. SerialSendReceive builds on pxd_serialWrite and
 * pxd_serialRead, and every Serial* getter and setter sends one or more framed commands through
 * it. Register writes use the frame 'S',0x00,0x03,0x01,address,value,'P' and reads use
 * 'S',0x01,0x03,0x01,0x05,address,'P', with the reply's data byte followed by 'P'. The TEC and
 * sensor-temperature conversions first fetch calibration through SerialGetManufacturersData.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO.Ports;

namespace Raptor
{
    /// <summary>
    /// Static holder for all bindings and commands. It keeps no state of its own, so each call
    /// depends only on its arguments and on the device state earlier calls have changed.
    /// </summary>
    public static class Ninox
    {
        

        /// <summary>
        /// Each extern binds to the named XCLIBW64.DLL entry point. String parameters marshal with
        /// the default ANSI character set, and unitmap arguments are passed through unchanged.
        /// </summary>
        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_PIXCIopen")]
        public static extern int Pxd_PIXCIopen(string c_driverparms, string c_formatname, string c_formatfile);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_PIXCIclose")]
        public static extern int Pxd_PIXCIclose();

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_mesgFault")]
        public static extern int Pxd_mesgFault(int c_unitmap);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_doSnap")]
        public static extern int Pxd_doSnap(int c_unitmap, int c_buffer, int c_timeout);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_goSnap")]
        public static extern int Pxd_goSnap(int c_unitmap, int c_buffer);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_goLive")]
        public static extern int Pxd_goLive(int c_unitmap, int c_buffer);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_goUnLive")]
        public static extern int Pxd_goUnLive(int c_unitmap);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_goAbortLive")]
        public static extern int Pxd_goAbortLive(int c_unitmap);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_imageXdim")]
        public static extern int Pxd_imageXdim();

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_imageYdim")]
        public static extern int Pxd_imageYdim();

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_imageAspectRatio")]
        public static extern double Pxd_imageAspectRatio();

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_capturedFieldCount")]
        public static extern int Pxd_capturedFieldCount(int c_unitmap);
        
        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_renderStretchDIBits")]
        public static extern int Pxd_renderStretchDIBits(int unitmap, int buf, int ulx, int uly, int lrx,
            int lry, int options, IntPtr hDC, int nX, int nY, int nWidth, int nHeight, int winoptions);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_saveBmp")]
        public static extern int Pxd_saveBmp(int unitmap, string pathname, int buf, int ulx, int uly,
            int lrx, int lry, int savemode, int options);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_readuchar")]
        public static extern int Pxd_readuchar(int unitmap, int framebuf, int ulx, int uly, int lrx, int lry,
            byte[] membuf, long cnt, string colorspace);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_readushort")]
        public static extern int Pxd_readushort(int unitmap, int framebuf, int ulx, int uly, int lrx, int lry,
            UInt16[] membuf, long cnt, string colorspace);

        [DllImport("XCLIBW64.DLL", EntryPoint = "pxd_defineImage")]
        public static extern IntPtr Pxd_defineImage(int unitmap, int framebuf, int ulx, int uly, int lrx, int lry,
            string colorspace);

        /// <summary>
        /// Declared without EntryPoint, so the method name itself must match the exported symbol.
        /// SerialConfigure wraps it and fills the reserved arguments.
        /// </summary>
        [DllImport("XCLIBW64.DLL")]
        public static extern Int32 pxd_serialConfigure(Int32 unitmap, Int32 rsvd0, double baud, Int32 bits,
            Int32 parity, Int32 stopbits, Int32 rsvd1, Int32 rsvd2, Int32 rsvd3);

        /// <summary>
        /// Flush serial port's transmit and receive buffers.
        /// </summary>
        [DllImport("XCLIBW64.DLL")]
        public static extern Int32 pxd_serialFlush(Int32 unitmap, Int32 rsvd0, Int32 read, Int32 write);

        /// <summary>
        /// Reads count characters from the serial port that unitmap is open.
        /// </summary>
        [DllImport("XCLIBW64.DLL")]
        public static extern Int32 pxd_serialRead(Int32 unitmap, Int32 rsvd0, byte[] buf, Int32 cnt);

        /// <summary>
        /// Writes count characters to the serial port used to open unitmap.
        /// </summary>
        [DllImport("XCLIBW64.DLL")]
        public static extern Int32 pxd_serialWrite(Int32 unitmap, Int32 rsvd0, byte[] buf, Int32 cnt);

        #region High level Ninox serial commands
        /// <summary>
        /// Writes 0x08 to trigger register 0xF2 through the raw-byte overload of
        /// SerialSetTriggerMode. That value has none of the bits the flag overload sets. The bool
        /// returned by that overload is not examined, and the overload catches its own exceptions,
        /// so this returns true whenever the call returns.
        /// </summary>
        public static bool Abort(Int32 unitmap)
        {
            try
            {
                var a = Ninox.SerialSetTriggerMode(unitmap, (byte)0x08);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Reserved arguments rsvd0 through rsvd3 are passed as zero, and the native return code
        /// comes back unchanged.
        /// </summary>
        public static int SerialConfigure(Int32 unitmap, double baud, int bits, int parity, int stopbits)
        {
            return pxd_serialConfigure(unitmap, 0, baud, bits, parity, stopbits, 0, 0, 0);
        }
        /// <summary>
        /// Calibration block filled by SerialGetManufacturersData. The numeric calibration fields
        /// hold 16-bit register values stored as float. BuildCode is never assigned there, so it
        /// stays null.
        /// </summary>
        public struct ManufacturersData
        {
            public Int32 Serialnumber;
            public DateTime BuildDate;
            public String BuildCode;
            public float ADCcal0Point;
            public float ADCcal40Point;
            public float DACcal0Point;
            public float DACcal40Point;
            public float VDetCom;
        }
        /// <summary>
        /// Status flags decoded from the 'I' reply by SerialGetSystemState. The bits read back
        /// differ from the ones SerialSetSystemState writes.
        /// </summary>
        public struct SystemState
        {
            public Boolean FPGA_IsHeldInReset;
            public Boolean FPGA_BootedSuccessfully;
            public Boolean CommandAckEnabled;
            public Boolean CheckSumModeEnabled;
        }
        /// <summary>
        /// None is what SerialGetGainMode returns for an unrecognised register value or a failed
        /// exchange. Passed to SerialSetGainMode, it writes the Low value.
        /// </summary>
        public enum eGainMode
        {
            High,
            Low,
            None,           //Incorrect/Unknown state
        }
        /// <summary>
        /// None is only the initial out value of SerialGetTriggerMode. As a setter argument it
        /// behaves like Falling and leaves bit 0x80 clear.
        /// </summary>
        public enum eTriggerEdge
        {
            Rising,
            Falling,
            None,
        }
        #region Serial comms low level function

        /// <summary>
        /// Performs one write-then-read exchange. A non-zero write result returns null at once.
        /// Otherwise it waits, reads once into a 1024-byte buffer and returns just the bytes read,
        /// and a read count of zero or less also returns null. Callers inside try blocks rely on
        /// indexing a null reply throwing NullReferenceException, which their catch turns into a
        /// failure value.
        /// </summary>
        public static byte[] SerialSendReceive(Int32 unitmap, byte[] command)
        {
            Int32 result = pxd_serialWrite(unitmap, 0, command, command.Length);
            if (result == 0)
            {
                // Fixed pause before the single read. Bytes that have not arrived by then are not
                // part of the returned array.
                System.Threading.Thread.Sleep(10);
                byte[] response = new byte[1024];
                result = pxd_serialRead(unitmap, 0, response, response.Length);
                if (result > 0)
                {
                    return response.Take(result).ToArray();
                }
            }
            return null;
        }
        /// <summary>
        /// Packs the three flags into bits 0x01, 0x08 and 0x20 of an 'O' command. The reply is not
        /// inspected, so true only means no exception was thrown; a null reply from
        /// SerialSendReceive still yields true.
        /// </summary>
        public static bool SerialSetSystemState(Int32 unitmap, bool Hold_FPGA_Reset, bool EnableCommandACK, bool EnableCheckSum)
        {
            try
            {
                byte b = 0;
                if (Hold_FPGA_Reset) b |= 0x01;
                if (EnableCommandACK) b |= 0x08;
                if (EnableCheckSum) b |= 0x20;

                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'O', b, (byte)'P' });
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Sends a fixed six-byte 'U' sequence and ignores the reply. As with SerialSetSystemState,
        /// the result is true unless an exception occurs.
        /// </summary>
        public static bool SerialMicroReset(Int32 unitmap)
        {
            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'U', (byte)0x99, (byte)0x66, (byte)0x11, (byte)'P', (byte)0xEB });
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Writes register 0x00 with the TEC in bit 0x01 and the fan in bit 0x04, so disabling both
        /// writes 0. Success requires the first reply byte to be 'P'; a null reply throws inside
        /// the try and returns false.
        /// </summary>
        public static bool SerialSetControlReg0(Int32 unitmap, bool EnableTEC, bool EnableFan)
        {
            try
            {
                byte b = 0;
                if (EnableTEC) b |= 0x01;
                if (EnableFan) b |= 0x04;
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x00, (byte)0x03, (byte)0x01, (byte)0x00, b, (byte)'P' });
                return (response[0] == (byte)'P');
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Scales milliseconds by 72000 into an integer count and writes its low five bytes to
        /// registers 0xED through 0xF1, most significant first. Example: 10 ms gives 720000 =
        /// 0x0AFC80. On little-endian hosts BitConverter yields the bytes low first, so i = 0..4
        /// sends dltarray[4..0] = 0x00, 0x00, 0x0A, 0xFC, 0x80 to 0xED..0xF1. The ulong cast drops
        /// fractions, and counts wider than five bytes lose their upper bytes.
        /// </summary>
        public static bool SerialSetExposure(Int32 unitmap, double expTimeMillis)
        {
            try
            {
                double d = expTimeMillis * 72000;
                ulong dlt = (ulong)d;
                byte[] dltarray = BitConverter.GetBytes(dlt);       // convert to a byte array
                for (int i = 0; i < 5; i++)
                {
                    byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x00, (byte)0x03, (byte)0x01, (byte)(0xed + i), (byte)dltarray[4 - i], (byte)'P' });
                    // A rejected reply mid-loop returns false with the earlier registers already
                    // holding their new bytes.
                    if (response[0] != (byte)'P') throw new System.Exception();
                }
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Same five-byte encoding as SerialSetExposure, value times 72000, written to registers
        /// 0xDC through 0xE0. SerialGetFrameRate reverses it.
        /// </summary>
        public static bool SerialSetFrameRate(Int32 unitmap, double value)
        {
            try
            {
                double d = (value) * 72000;
                ulong dlt = (ulong)d;
                byte[] dltarray = BitConverter.GetBytes(dlt);
                for (int i = 0; i < 5; i++)
                {
                    byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x00, (byte)0x03, (byte)0x01, (byte)(0xdc + i), (byte)dltarray[4 - i], (byte)'P' });
                    if (response[0] != (byte)'P') throw new System.Exception();
                }
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        public static bool SerialSetTecPoint(Int32 unitmap, double tecPoint)
        {
            try
            {
                // Calibration is read through the same unitmap the caller passed.
                ManufacturersData? md = SerialGetManufacturersData(unitmap);
                // Missing calibration throws into the catch and returns false before any register
                // is written.
                if (!md.HasValue) throw new System.Exception();
                double cal0p = md.Value.DACcal0Point;
                double cal40p = md.Value.DACcal40Point;
                // Maps the set point linearly between the DAC calibration values for 0 and 40.
                // Example: cal0 1000 and cal40 3000 give m = 50, so 20 becomes 2000 = 0x07D0. That
                // sends MSB 0x07 to register 0xFB and LSB 0xD0 to 0xFA. The value is truncated to
                // int and only its low 16 bits are sent.
                double m = (cal40p - cal0p) / 40;
                double DAC_val = tecPoint * m + cal0p;
                byte MSB = (byte)((int)DAC_val >> 8);
                byte LSB = (byte)((int)DAC_val & 0xFF);

                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x00, (byte)0x03, (byte)0x01, (byte)0xfb, (byte)MSB, (byte)'P' });
                if (response[0] != (byte)'P') throw new System.Exception();
                // If the MSB write was accepted but this one fails, register 0xFB already holds
                // the new high byte.
                response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x00, (byte)0x03, (byte)0x01, (byte)0xfa, (byte)LSB, (byte)'P' });
                if (response[0] != (byte)'P') throw new System.Exception();

                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Register 0xD7 takes 0x6D for High and 0xED for every other mode, including None.
        /// </summary>
        public static bool SerialSetGainMode(Int32 unitmap, eGainMode mode)
        {
            try
            {
                byte b = 0xed;             //237
                if (mode == eGainMode.High) b = 0x6d;      //109
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x00, (byte)0x03, (byte)0x01, (byte)0xd7, (byte)b, (byte)'P' });
                if (response[0] != (byte)'P') throw new System.Exception();
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Integer form: 0 selects Low, and every other value, negatives included, selects High.
        /// </summary>
        public static bool SerialSetGainMode(Int32 unitmap, Int32 mode)
        {
            if (mode == 0)
                return SerialSetGainMode(unitmap, eGainMode.Low);
            else
                return SerialSetGainMode(unitmap, eGainMode.High);

        }
        /// <summary>
        /// Register 0xF9 gets 0x30 when enabled and 0x00 otherwise. SerialGetNucState treats only
        /// an exact 0x30 as enabled.
        /// </summary>
        public static bool SerialSetNucState(Int32 unitmap, bool enable)
        {
            try
            {
                byte b;
                b = enable ? (byte)0x30 : (byte)0x00;

                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x00, (byte)0x03, (byte)0x01, (byte)0xf9, (byte)b, (byte)'P' });
                if (response[0] != (byte)'P') throw new System.Exception();
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Builds the register 0xF2 byte from the flags: 0x01 snapshot, 0x02 fixed frame, 0x04
        /// continuous, 0x40 external trigger and 0x80 rising edge. Example: continuous with
        /// external trigger on a rising edge gives 0x04 | 0x40 | 0x80 = 0xC4.
        /// </summary>
        public static bool SerialSetTriggerMode(Int32 unitmap, bool snapshotTrigger, bool fixedFrameTrigger,
            bool continuousTrigger, bool enableExtTrigger, eTriggerEdge edge)
        {
            try
            {
                byte b = 0;
                if (snapshotTrigger) b |= 0x01;
                if (fixedFrameTrigger) b |= 0x02;
                if (continuousTrigger) b |= 0x04;
                if (enableExtTrigger) b |= 0x40;
                if (edge == eTriggerEdge.Rising) b |= 0x80;
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x00, (byte)0x03, (byte)0x01, (byte)0xf2, (byte)b, (byte)'P' });
                if (response[0] != (byte)'P') throw new System.Exception();
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Writes a caller-supplied raw byte to register 0xF2, bypassing the flag encoding. Abort
        /// uses it with 0x08.
        /// </summary>
        public static bool SerialSetTriggerMode(Int32 unitmap, byte value)
        {
            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x00, (byte)0x03, (byte)0x01, (byte)0xf2, (byte)value, (byte)'P' });
                if (response[0] != (byte)'P') throw new System.Exception();
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends 'I' and expects a status byte followed by 'P'. FPGA_IsHeldInReset is true when bit
        /// 0x02 is clear, the opposite sense of the other three flags, which are true when bits
        /// 0x04, 0x10 and 0x40 are set. A null, one-byte or unterminated reply returns null.
        /// </summary>
        public static SystemState? SerialGetSystemState(Int32 unitmap)
        {
            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'I', (byte)'P' });
                if (response[1] != (byte)'P') throw new System.Exception();
                SystemState ss = new SystemState();
                ss.FPGA_IsHeldInReset = ((response[0] & 0x02) != 0) ? false : true;
                ss.FPGA_BootedSuccessfully = ((response[0] & 0x04) == 0) ? false : true;
                ss.CommandAckEnabled = ((response[0] & 0x10) == 0) ? false : true;
                ss.CheckSumModeEnabled = ((response[0] & 0x40) == 0) ? false : true;
                return ss;
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Reads register 0x00 back. The out values are set to false first, so they are defined
        /// even when the method returns false.
        /// </summary>
        public static bool SerialGetControlReg0(Int32 unitmap, out bool TecIsEnabled, out bool FanIsEnabled)
        {
            TecIsEnabled = false;
            FanIsEnabled = false;
            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0x00, (byte)'P' });
                if (response[1] != (byte)'P') throw new System.Exception();
                TecIsEnabled = ((response[0] & 0x01) == 0) ? false : true;
                FanIsEnabled = ((response[0] & 0x04) == 0) ? false : true;
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Reads registers 0xED through 0xF1 in order and shifts each byte in, so the first read
        /// becomes the most significant, mirroring SerialSetExposure. Example: bytes 00 00 0A FC 80
        /// give 720000, and 720000 / 72000.0 = 10 ms. Any failed read returns NaN.
        /// </summary>
        public static double SerialGetExposure(Int32 unitmap)
        {
            try
            {
                ulong dlt = 0;
                byte[] dltarray = new byte[5];
                for (int i = 0; i < 5; i++)
                {
                    byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)(0xed + i), (byte)'P' });
                    // The terminator is checked at the last byte of the reply rather than at a
                    // fixed index; the data byte is still taken from index 0.
                    if (response[response.Length - 1] != (byte)'P') throw new System.Exception();
                    dlt = (dlt << 8) + response[0];
                }
                return dlt / 72000.0;
            }
            catch (System.Exception ex)
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// Same five-byte read as SerialGetExposure, over registers 0xDC through 0xE0, divided by
        /// 72000.0.
        /// </summary>
        public static double SerialGetFrameRate(Int32 unitmap)
        {
            try
            {
                ulong dlt = 0;
                byte[] dltarray = new byte[5];
                for (int i = 0; i < 5; i++)
                {
                    byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)(0xdc + i), (byte)'P' });
                    if (response[response.Length - 1] != (byte)'P') throw new System.Exception();
                    dlt = (dlt << 8) + response[0];
                }
                return dlt / 72000.0;
            }
            catch (System.Exception ex)
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// Reads 0xFB then 0xFA, so val = MSB &lt;&lt; 8 | LSB, and inverts the mapping of
        /// SerialSetTecPoint. Example: with cal0 1000 and cal40 3000, m = 50, and a register value
        /// of 2000 gives (2000 - 1000) / 50 = 20. Missing calibration returns NaN before any
        /// register is read.
        /// </summary>
        public static double SerialGetTecSetPoint(Int32 unitmap)
        {
            try
            {
                ManufacturersData? md = SerialGetManufacturersData(unitmap);
                if (!md.HasValue) return double.NaN;
                ulong val = 0;
                byte[] valarray = new byte[2];
                for (int i = 0; i < 2; i++)
                {
                    byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)(0xfb - i), (byte)'P' });
                    if (response[response.Length - 1] != (byte)'P') throw new System.Exception();
                    val = (val << 8) + response[0];
                }
                double cal0p = md.Value.DACcal0Point;
                double cal40p = md.Value.DACcal40Point;
                double m = (cal40p - cal0p) / 40;
                double val1 = (val - cal0p) / m;

                return val1;
            }
            catch (System.Exception ex)
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// 0xED maps to Low and 0x6D to High, the values SerialSetGainMode writes. Any other value,
        /// or a failed exchange, gives None.
        /// </summary>
        public static eGainMode SerialGetGainMode(Int32 unitmap)
        {
            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0xd7, (byte)'P' });
                if (response[1] != (byte)'P') throw new System.Exception();
                if (response[0] == 0xed) return eGainMode.Low;
                if (response[0] == 0x6d) return eGainMode.High;
                return eGainMode.None;
            }
            catch (System.Exception ex)
            {
                return eGainMode.None;
            }
        }
        /// <summary>
        /// A failed exchange also returns false, so false does not tell disabled apart from
        /// unreadable.
        /// </summary>
        public static bool SerialGetNucState(Int32 unitmap)
        {
            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0xf9, (byte)'P' });
                if (response[1] != (byte)'P') throw new System.Exception();
                return (response[0] == 0x30) ? true : false;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Decodes register 0xF2 into the same bits SerialSetTriggerMode writes, except that the
        /// snapshot bit 0x01 is not reported. A clear 0x80 bit reports Falling; None remains only
        /// when the method returns false.
        /// </summary>
        public static bool SerialGetTriggerMode(Int32 unitmap, out bool fixedFrameTrigger,
            out bool continuousTrigger, out bool enableExtTrigger, out eTriggerEdge edge)
        {
            fixedFrameTrigger = false;
            continuousTrigger = false;
            enableExtTrigger = false;
            edge = eTriggerEdge.None;

            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0xf2, (byte)'P' });
                if (response[1] != (byte)'P') throw new System.Exception();
                byte val = response[0];
                fixedFrameTrigger = ((val & 0x02) == 0x02) ? true : false;
                continuousTrigger = ((val & 0x04) == 0x04) ? true : false;
                enableExtTrigger = ((val & 0x40) == 0x40) ? true : false;
                edge = ((val & 0x80) == 0x80) ? eTriggerEdge.Rising : eTriggerEdge.Falling;
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Reads the high byte from register 0x70 and the low byte from 0x71 and divides by 16.
        /// Example: 0x01 and 0x90 give 400, which is 25.0. Only null replies are tested; there is
        /// no terminator check, so the first byte of each reply is taken as data.
        /// </summary>
        public static double SerialGetPCBTemperature(Int32 unitmap)
        {
            byte[] response1 = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0x70, (byte)'P' });
            byte[] response2 = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0x71, (byte)'P' });
            if (response1 == null || response2 == null)
                return double.NaN;
            else
            {
                int temp = (response1[0] << 8) + response2[0];
                return temp / 16.0;
            }
        }
        /// <summary>
        /// Unlike SerialSetTecPoint and SerialGetTecSetPoint, it has no try block, so an exception
        /// from SerialGetManufacturersData, such as one from a short reply, reaches the caller.
        /// Registers 0x6E and 0x6F supply the high and low bytes of the raw reading.
        /// </summary>
        public static double SerialGetSensorTemperature(Int32 unitmap)
        {
            // Calibration is read through the caller's unitmap. A failed read gives NaN before any
            // temperature register is queried.
            ManufacturersData? md = SerialGetManufacturersData(unitmap);
            if (!md.HasValue) return double.NaN;
            byte[] response1 = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0x6e, (byte)'P' });
            byte[] response2 = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0x6f, (byte)'P' });
            if (response1 == null || response2 == null)
                return double.NaN;
            else
            {
                int temp = (response1[0] << 8) + response2[0];
                double F1 = 0.0;
                double F2 = 40.0;
                double D1 = md.Value.ADCcal0Point;
                double D2 = md.Value.ADCcal40Point;
                // A line through (ADCcal0Point, 0) and (ADCcal40Point, 40) maps the raw 16-bit
                // reading to temperature. Example: D1 1000 and D2 3000 give m = 0.02 and b = -20,
                // so a reading of 2000 gives 20.
                double m = (F1 - F2) / (D1 - D2);
                double b = F2 - m * D2;
                return m * temp + b;
            }
        }
        /// <summary>
        /// Sends 'V' and expects two version bytes followed by 'P', formatted in decimal as
        /// first.second; for example, 3 and 12 give 3.12. Any failure returns null.
        /// </summary>
        public static string SerialGetMicroVersion(Int32 unitmap)
        {
            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'V', (byte)'P' });
                if (response[2] != (byte)'P') throw new System.Exception();
                return $"{response[0]}.{response[1]}";
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Reads registers 0x7E and 0x7F and joins the two bytes as first.second. Both exchanges
        /// happen before either terminator is checked.
        /// </summary>
        public static string SerialGetFPGAVersion(Int32 unitmap)
        {
            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0x7e, (byte)'P' });
                byte[] response2 = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x01, (byte)0x03, (byte)0x01, (byte)0x05, (byte)0x7f, (byte)'P' });
                if (response[1] != (byte)'P') throw new System.Exception();
                if (response2[1] != (byte)'P') throw new System.Exception();
                return $"{response[0]}.{response2[0]}";
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Uses a longer 'S' frame with 0x05 in its second and third bytes. The reply carries the
        /// serial number in two little-endian bytes followed by 'P'. Example: 0x39, 0x30 gives
        /// 0x3039 = 12345.
        /// </summary>
        public static string SerialGetUnitSerialnumber(Int32 unitmap)
        {
            try
            {
                byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', (byte)0x05, (byte)0x05, (byte)0x02,
                    (byte)0x03, (byte)0x00, (byte)0x00, (byte)0x00, (byte)'P' });
                if (response[2] != (byte)'P') throw new System.Exception();
                int val = (response[1] << 8) | response[0];
                return $"{val}";
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Parses the serial number from bytes 0-1, then the build day, month and two-digit year
        /// from bytes 2-4. Little-endian 16-bit ADC, DAC and VDetCom values follow in bytes 10-19;
        /// bytes 5-9 are not read. Example: bytes 10 and 11 of 0xE8, 0x03 give ADCcal0Point 1000.
        /// The fourth command byte is 0x14 (20), where SerialGetUnitSerialnumber sends 0x02 for its
        /// two data bytes.
        /// </summary>
        public static ManufacturersData? SerialGetManufacturersData(Int32 unitmap)
        {
            byte[] response = SerialSendReceive(unitmap, new byte[] { (byte)'S', 0x05, (byte)0x05, (byte)0x14, (byte)0x03, (byte)0x00,
                        (byte)0x00, (byte)0x00, (byte)'P' });
            // Only a null reply returns null. With no try block, a reply shorter than 20 bytes
            // throws IndexOutOfRangeException, and an impossible day or month makes the DateTime
            // constructor throw; both reach the caller.
            if (response == null) return null;
            ManufacturersData md = new ManufacturersData()
            {
                Serialnumber = ((response[1] << 8) + response[0]),
                BuildDate = new DateTime((response[4] + 2000), response[3], response[2]),
                ADCcal0Point = (response[11] << 8) + response[10],
                ADCcal40Point = (response[13] << 8) + response[12],
                DACcal0Point = (response[15] << 8) + response[14],
                DACcal40Point = (response[17] << 8) + response[16],
                VDetCom = (response[19] << 8) + response[18]
            };
            return md;
        }
        #endregion
    }
}
