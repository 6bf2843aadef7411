/*
 * Wraps a native light-source library, through Xcite_export calls, around one device handle that
 * every member shares. The constructor turns on native file logging, scans devices into a 16-entry
 * array, picks one by COM port and/or type, opens it and clears every LED. The getters and setters
 * move the whole device structure with XCITE_GetXCStruct and XCITE_SetXCStruct; setConfiguration
 * validates a configuration before writing it back. Non-zero native return codes become
 * xcite_Exception. Dispose switches the lamp off if it reports on, then closes the handle.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;



namespace etc
{
    public class Xcite : IDisposable
    {
        #region variables

        /// <summary>
        /// Starts true so Dispose does nothing for an object whose constructor threw; it becomes
        /// false only after the device is opened and configured.
        /// </summary>
        bool disposed = true;
        /// <summary>
        /// Log category bits; setupLogging ORs several of them together, and the scan call receives
        /// WARNING_M.
        /// </summary>
        const uint ERROR_M = 0x00000001;
        const uint INIT_M = 0x00000002;
        const uint BUFFER_M = 0x00000004;

        const uint PROCESS_M = 0x00000008;

        const uint WARNING_M = 0x00000010;

        const uint INFO_M = 0x00000020;

        const uint COMMAND_M = 0x00000040;

        const uint PCI_M = 0x00000080;

        const uint HANDLE_M = 0x00000800;

        const uint TIME_M = 0x00001000;

        const uint TIME_MD = 0x00002000;

        const uint THREAD_ID = 0x00004000;

        const uint CPU_ID = 0x00008000;

        const uint INTERNAL_1_M = 0x00010000;
        const uint INTERNAL_2_M = 0x00020000;
        const uint INTERNAL_3_M = 0x00040000;
        const uint INTERNAL_4_M = 0x00080000;
        const uint INTERNAL_L_M = 0x00100000;
        const uint THREAD_PRIO = 0x00200000;

        const uint STDOUT_M = 0x01000000;

        const uint DEBUGOUT_M = 0x02000000;

        /// <summary>
        /// Log output selectors; setupLogging passes LOGMETHOD_FILE.
        /// </summary>
        const int LOGMETHOD_STDOUT = 0;
        const int LOGMETHOD_FILE = 1;
        const int LOGMETHOD_CALLBACK = 2;
        const int LOGMETHOD_NULL = 4;

        /// <summary>
        /// Size of the byte buffers for COM port strings; it also bounds the comPort argument, so a
        /// name of 64 or more characters throws.
        /// </summary>
        const uint MAX_PATH = 64;
        /// <summary>
        /// Size of the reply buffer in executeCommand.
        /// </summary>
        const uint MAX_COM_BUFFER_SIZE = 1024;

        public IntPtr xcite { get => xcite_; }

        /// <summary>
        /// Zero until the constructor assigns the chosen entry from the scan result.
        /// </summary>
        IntPtr xcite_ = new IntPtr(0);

        #endregion variables

        #region iDisposable



        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            if (!disposed)
            {
                // deconnect if connected
                uint devstate = 0;
                // Only the last output is requested here; a value of 1 means the lamp is on, so it
                // is switched off before the handle is closed.
                int ret_ = etc.Xcite_export.XCITE_GetDeviceInfo(xcite_, IntPtr.Zero, IntPtr.Zero, 0, ref devstate);
                if (devstate == 1)      //if on, turn off
                {
                    switchOff();
                }

                // Marking the object disposed afterwards makes a second Dispose call do nothing.
                ret_ = etc.Xcite_export.XCITE_CloseDevice(xcite_);

                disposed = true;
            }
        }

        #endregion iDisposable






        #region constructors
        /// <summary>
        /// The index variable uses count as its "nothing found" value, so each filter only needs to
        /// replace it; for example, with 3 devices and no match it stays 3 and the check before
        /// opening throws.
        /// </summary>
        public Xcite(XCiteType type = XCiteType.Any, string comPort = "")        //constructor
        {
            if (comPort.Length >= MAX_PATH)
                throw new xcite_Exception();

            // Logging is set up before the scan so that the scan and every later native call are
            // logged.
            setupLogging();     //setup logging of native C++ library sysalio_xcite.dll

            IntPtr[] ptrs = new IntPtr[16];
            uint count = 0;
            // Fills ptrs and count; a non-zero return is thrown with that code.
            int ret1 = etc.Xcite_export.XCITE_ScanDevices(ptrs, WARNING_M, ref count);
            if (ret1 != 0)
                throw new xcite_Exception((uint)ret1);

            int index = (int)count;
            if (comPort != "")
            {
                for (int i = 0; i < count; i++)
                {
                    IntPtr ptr = ptrs[i];
                    

                    // Each device's port name is read into a fresh 64-byte buffer, trimmed of NULs
                    // and stripped of non-alphanumeric characters; for example "COM3\0\0…" becomes
                    // "COM3", so comPort must be given as letters and digits only.
                    byte[] compstr = new byte[MAX_PATH];
                    uint err_ = 0;
                    etc.Xcite_export.XCITE_GetDeviceInfo(ptr, IntPtr.Zero, compstr, MAX_PATH, ref err_);

                    string _comPort = System.Text.Encoding.ASCII.GetString(compstr);
                    _comPort = _comPort.Trim('\0');         //remove trailing zeros

                    _comPort = Regex.Replace(_comPort, "[^a-zA-Z0-9]+", "", RegexOptions.Compiled); //disalow special characters


                    // A device matches only when the last output of the info call is 0 and its
                    // cleaned name equals comPort exactly, case included.
                    if (err_ == 0 && _comPort == comPort)
                    {
                        index = i;
                        break;
                    }

                    
                    


                }
            }

            if (type != XCiteType.Any)
            {

                // _index stays count if no device has the requested type, so the check before
                // opening throws; with a COM port only the device on that port is considered.
                int _index = (int)count;
                for (int i = 0; i < count; i++)
                {
                    IntPtr ptr = ptrs[i];

                    int devtype_ = 0;
                    uint err_ = 0;

                    // This overload reads the device type into devtype_ instead of the port name.
                    etc.Xcite_export.XCITE_GetDeviceInfo(ptr, ref devtype_, IntPtr.Zero, 0, ref err_);


                    if (err_ == 0 && devtype_ == ((int)type) && (comPort == "" || i == index))
                    {
                        _index = i;
                        break;
                    }


                }


                // With both a COM port and a type, the device on that port must have that type;
                // otherwise the constructor throws.
                if (comPort != "" && _index != index)
                    throw new xcite_Exception("XCiteType does not match connected device at specific COM port", 0xA0163013);
                else
                    index = _index;
            }
            else if (type == XCiteType.Any && comPort == "")
            {
                // With neither filter, the first device whose info call leaves the last output at
                // 0 is chosen.
                for (int i = 0; i < count; i++)
                {
                    IntPtr ptr = ptrs[i];
                     
                    byte[] data = new byte[MAX_PATH];
                    uint err_ = 0;
                    etc.Xcite_export.XCITE_GetDeviceInfo(ptr, IntPtr.Zero, IntPtr.Zero, 0, ref err_);

 
                    if (err_ == 0)
                    {
                        index = i;
                        break;
                    }
                }
            }



            // Reached with no device when none was scanned, no port name matched, or no type
            // matched. With an unmatched port and a type given, _index equals index, so this check
            // throws rather than the mismatch branch.
            if (index == count)
                throw new xcite_Exception(0xA0163013);


            // Only the chosen handle is opened; the other scanned entries are not opened or closed
            // here.
            xcite_ = ptrs[index];
            
            ret1 = etc.Xcite_export.XCITE_OpenDeviceEx(xcite_);
            if (ret1 != 0)
                throw new xcite_Exception((uint)ret1);


            // Switches the lamp off and clears every LED on-bit while keeping the intensities.
            defaultConfiguration();     //switch all leds off

            disposed = false;
        }

        
        #endregion constructors




        #region members

        #region getters
        /// <summary>
        /// Applies the same cleaning as the constructor, so the result compares equal to the
        /// comPort strings used for matching.
        /// </summary>
        public string getComPort()
        {
            byte[] data1 = new byte[MAX_PATH];
            uint err_ = 0;
            // Here the call's return value is checked and thrown, not the last output.
            int ret_ = etc.Xcite_export.XCITE_GetDeviceInfo(xcite_, IntPtr.Zero, data1, MAX_PATH, ref err_);
            if (ret_ != 0)
                throw new xcite_Exception((uint)ret_);
                

            string ret_str = System.Text.Encoding.ASCII.GetString(data1);
            ret_str = ret_str.Trim('\0');         //remove trailing zeros


            return Regex.Replace(ret_str, "[^a-zA-Z0-9]+", "", RegexOptions.Compiled); //disalow special characters

        }

        public XCiteType getType()
        {
            int type_ = 0;
            uint err_2 = 0;

            int ret_2 = etc.Xcite_export.XCITE_GetDeviceInfo(xcite_, ref type_, IntPtr.Zero, 0, ref err_2);
            if (ret_2 != 0)
                throw new xcite_Exception((uint)ret_2);

            // A device type with no matching enum member is still cast and returned as its raw
            // number.
            return (XCiteType)type_;
        }

        /// <summary>
        /// Enum.ToString returns the member name, or the digits of the number when no member has
        /// that value.
        /// </summary>
        public string getTypeStr()
        {
            int type_ = 0;
            uint err_2 = 0;

            int ret_2 = etc.Xcite_export.XCITE_GetDeviceInfo(xcite_, ref type_, IntPtr.Zero, 0, ref err_2);
            if (ret_2 != 0)
                throw new xcite_Exception((uint)ret_2);

            return ((XCiteType)type_).ToString();
        }


        /// <summary>
        /// The four arrays are parallel: each has one entry per channel, and index i in all of them
        /// describes the same channel.
        /// </summary>
        public struct XCITE_Description
        {
            public UInt32 serial;

            public XCiteType type;
            public string name;

            public UInt32[] wavelenghts_vec;

            public UInt32[] exclusivity_vec;     //0 -> no group, otherwise number of the exclusive group

            public UInt32[] intensity_max_vec;

            public UInt32[] intensity_min_vec;

        }
        /// <summary>
        /// Reads the device structure once, and asks the device for its type twice, each time
        /// through a separate native query; the name field is the enum name of the type.
        /// </summary>
        public XCITE_Description getDescription()
        {
            XCITE_Description retDesc = new XCITE_Description();

            //get devivce descriptors from structure
            Xcite_structures.XCiteStruct dev_str = new Xcite_structures.XCiteStruct();
            // The size field carries the marshalled structure size into the native call.
            dev_str.wSize = (ushort)Marshal.SizeOf(dev_str);

            int ret_ = etc.Xcite_export.XCITE_GetXCStruct(xcite_, ref dev_str);
            if (ret_ != 0)
                throw new xcite_Exception((uint)ret_);



            retDesc.type = getType();

            retDesc.serial = dev_str.dwSerialNumber;

            retDesc.name = getType().ToString();

            retDesc.wavelenghts_vec = new UInt32[dev_str.iNumChannels];
            retDesc.exclusivity_vec = new UInt32[dev_str.iNumChannels];
            retDesc.intensity_max_vec = new UInt32[dev_str.iNumChannels];
            retDesc.intensity_min_vec = new UInt32[dev_str.iNumChannels];



            // Each int field is cast to UInt32, so a negative value would wrap; for example -1
            // becomes 4294967295.
            for (int i = 0; i < dev_str.iNumChannels; i++)
            {
                retDesc.wavelenghts_vec[i] =        (UInt32)dev_str.Channels[i].iWaveLength;
                retDesc.exclusivity_vec[i] =        (UInt32)dev_str.Channels[i].iBelongToWheelNum;
                retDesc.intensity_max_vec[i]=       (UInt32)dev_str.Channels[i].iIntensityMax;
                retDesc.intensity_min_vec[i]=       (UInt32)dev_str.Channels[i].iIntensityMin;

            }


            return retDesc;
        }



        /// <summary>
        /// Parallel per-channel arrays. getConfiguration fills on_states with 0 or 1;
        /// setConfiguration treats any non-zero value as on.
        /// </summary>
        public struct XCITE_Configuration
        {
            public UInt32[] intensities;

            public Byte[] on_states;
        }

        /// <summary>
        /// reads the configured intensities and on states of all channels
        /// </summary>  
        public XCITE_Configuration getConfiguration()
        {
            XCITE_Configuration retConfig = new XCITE_Configuration();

            //get devivce descriptors (number of channels)
            Xcite_structures.XCiteStruct dev_str = new Xcite_structures.XCiteStruct();
            dev_str.wSize = (ushort)Marshal.SizeOf(dev_str);

            int ret_ = etc.Xcite_export.XCITE_GetXCStruct(xcite_, ref dev_str);
            if (ret_ != 0)
                throw new xcite_Exception((uint)ret_);



            retConfig.intensities = new UInt32[dev_str.iNumChannels];
            retConfig.on_states = new Byte[dev_str.iNumChannels];


            for (int i = 0; i < dev_str.iNumChannels; i++)
            {                
                retConfig.intensities[i] = (UInt32)dev_str.Channels[i].iIntensity;
                // Only bit 0 of dwLEDState is reported as the on state.
                retConfig.on_states[i] = (Byte)(dev_str.Channels[i].dwLEDState & 0x1);

            }


            return retConfig;
        }


        #endregion getters 


        #region setters 
        /// <summary>
        /// Read-modify-write: the current structure is fetched first, so every field except
        /// intensity and bit 0 of the LED state is written back unchanged.
        /// </summary>
        public void setConfiguration(XCITE_Configuration config)
        {
            //check size against type
            Xcite_structures.XCiteStruct dev_str = new Xcite_structures.XCiteStruct();
            dev_str.wSize = (ushort)Marshal.SizeOf(dev_str);

            int ret_ = etc.Xcite_export.XCITE_GetXCStruct(xcite_, ref dev_str);
            if (ret_ != 0)
                throw new xcite_Exception((uint)ret_);

            if (config.intensities.Length != dev_str.iNumChannels)
                throw new xcite_Exception("Wrong size of intensities Array. Must match number of channels.", 0xA0570001);

            if (config.on_states.Length != dev_str.iNumChannels)
                throw new xcite_Exception("Wrong size of on_states Array. Must match number of channels.", 0xA0570001);


            //only one channel of an exclusive group can be on
            bool cond_ = true;
            // For each channel that is on and belongs to a non-zero group, later channels are
            // scanned for another one that is on in the same group; for example, channels 0 and 2
            // both set to 1 in group 1 throw.
            for (int i = 0; i < config.on_states.Length; i++)
            {
                if (config.on_states[i] == 1 && dev_str.Channels[i].iBelongToWheelNum != 0)
                {
                    int group_num = dev_str.Channels[i].iBelongToWheelNum;

                    // Reset for each group check; a conflict breaks out of both loops, so cond_
                    // stays false for the throw below.
                    cond_ = true;
                    for (int j = i + 1; j < config.on_states.Length; j++)
                    {
                        if (config.on_states[j] == 1 && dev_str.Channels[j].iBelongToWheelNum == group_num)
                        {
                            cond_ = false;
                            break;
                        }
                    }

                    if (cond_ == false)
                        break;
                }
            }

            if (cond_ == false)
                throw new xcite_Exception("Just single wavelength from exclusive list can be set.", 0xA0570001);





            for (int i = 0; i < dev_str.iNumChannels; i++)
            {
                dev_str.Channels[i].iIntensity = (int)config.intensities[i];

                if (config.on_states[i] != 0)
                    dev_str.Channels[i].dwLEDState |= 0x1;
                else
                    dev_str.Channels[i].dwLEDState &= 0xfffffffe;
            }



            //put struct to low OS
            ret_ = etc.Xcite_export.XCITE_SetXCStruct(xcite_, ref dev_str);
            if (ret_ != 0)
                throw new xcite_Exception((uint)ret_);
        }


        /// <summary>
        /// switches the device off and sets all leds to off, keeping the configured intensities
        /// </summary>      
        public void defaultConfiguration()
        {
            // The lamp is switched off first, so output stops even before the on-bits are cleared.
            switchOff();
            
            // The intensities are read back and written again unchanged; only the on states are
            // zeroed.
            XCITE_Configuration config = getConfiguration();

            for (int i = 0; i < config.on_states.Length; i++)
                config.on_states[i] = 0;    //int val

            // With every on state at 0, the exclusive-group check cannot fail.
            setConfiguration(config);
        }


        /// <summary>
        /// turns all leds of the connected lamp off but keeps configured intensity values
        /// </summary>      
        public void switchOff()
        {
            // Both switch methods pass true as busecommononoff; only bon differs.
            switchDevice(true, false);
        }

        /// <summary>
        /// turns all leds of the connected lamp on, with configured intensities
        /// </summary>      
        public void switchOn()
        {
            switchDevice(true, true);
        }


        /// <summary>
        /// sends a command string with a value to the device and returns the answer as string
        /// </summary>
        public string executeCommand(string cmd, string in_value)
        {
            int ret = 0;

            const int maxsize_c = (int)MAX_COM_BUFFER_SIZE;
            byte[] out_str = new byte[maxsize_c];

            // The reply is written into a 1024-byte buffer, and a non-zero return is thrown.
            ret = Xcite_export.XCITE_ExecuteCommandWithValue(xcite_, cmd, out_str, MAX_COM_BUFFER_SIZE, in_value);
            if (ret != 0) throw new xcite_Exception((uint)ret);

            // The whole buffer is decoded, so trailing NULs stay in the returned string, unlike
            // getComPort.
            return System.Text.Encoding.ASCII.GetString(out_str);



        }
        #endregion setters

        #region private






        /// <summary>
        /// establish logging for native library
        /// </summary>
        void setupLogging()
        {
            // Combined value: 0x1 | 0x2 | 0x4 | 0x8 | 0x10 | 0x20 | 0x40 | 0x800 | 0x1000 =
            // 0x187F.
            uint logbits = ERROR_M | INIT_M | BUFFER_M | PROCESS_M | WARNING_M | INFO_M | COMMAND_M | HANDLE_M | TIME_M;
            Xcite_export.XCITE_SetLogBits(logbits);


            string lib_log_path = @"C:\ProgramData\sysalio\sysalio_xcite.log";
            // FileMode.Append creates the file if it is missing but throws if the folder does not
            // exist, which makes the constructor fail before any scan.
            var s = File.Open(lib_log_path, FileMode.Append);
            // GetBytes writes no byte-order mark even though the encoding is created with one.
            var bytes = new UTF8Encoding(true).GetBytes("==================== sysalio.xcite logging started from high-level SDK sysalio.csharp ===============\n");
            s.Write(bytes, 0, bytes.Length);
            // Closing releases the handle, which File.Open holds without sharing, before the
            // native library is pointed at the same file.
            s.Close();

            Xcite_export.XCITE_SetLogMode(LOGMETHOD_FILE);

            etc.Xcite_export.XCITE_SetLogFile(lib_log_path);


        }

  


        void switchDevice(bool busecommononoff, bool bon)
        {
            // The two flags are forwarded as given; a non-zero return is thrown with that code.
            int ret = etc.Xcite_export.XCITE_SwitchXCite(xcite_, busecommononoff, bon);

            if (ret != 0)
                throw new xcite_Exception((uint)ret);


        }
        #endregion private

        #endregion members


    }
}
