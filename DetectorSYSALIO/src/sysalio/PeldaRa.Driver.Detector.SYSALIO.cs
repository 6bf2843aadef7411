#if SYSALIO
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace sysalio
{
    public class Camera : IDisposable
    {
        public Camera(IntPtr handle)
        {
            _sdk = handle;
            _rec = IntPtr.Zero;
            _lens = IntPtr.Zero;

            _camera_name = "";
            _camera_description = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Description();
            _camera_type = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_CameraType();

            _hard_roi = null;
            _double_image_factor = 1;
            _current_image_number = 0;
            _recorder_buffer_size = 0xFFFFFFFF;
            _metadata_mode_on = false;
            _timestamp_mode_binary = false;

            _conv_map = null;
            _conv_ctrl_map = null;
            _do_auto_minmax_map = null;
            _conv_maxmax = 0;
            _conv_maxmin = 0;
            _conv_minmax = 0;

            uint err;

            // Get Camera Description
            _camera_description.wSize = (ushort)Marshal.SizeOf(_camera_description);
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraDescription(_sdk, ref _camera_description);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            // Get Camera Type
            _camera_type.wSize = (ushort)Marshal.SizeOf(_camera_type);
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraType(_sdk, ref _camera_type);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            // Get Camera Name
            byte[] name_raw = new byte[260];
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraName(_sdk, (sbyte[])(object)name_raw, (ushort)name_raw.Length);
            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                throw new Camera_Exception(err);
            }
            _camera_name = System.Text.Encoding.ASCII.GetString(name_raw).Trim('\0');

            // Initialize Convert Maps
            Dictionary<DataFormat, int> conv_types = new Dictionary<DataFormat, int>();
            if (isColored())
            {
                conv_types.Add(DataFormat.Mono8, 1);
                conv_types.Add(DataFormat.BGR8, 2);
                conv_types.Add(DataFormat.BGR16, 4);
                conv_types.Add(DataFormat.BGRA8, 0); // Share Conv with BGR 8

                _conv_ctrl_map = new Dictionary<DataFormat, ConvertControl>();
                _conv_ctrl_map[DataFormat.Mono8] = new ConvertControlMono();
                _conv_ctrl_map[DataFormat.BGR8] = new ConvertControlColor();
                _conv_ctrl_map[DataFormat.BGR16] = new ConvertControlColor();
                _conv_ctrl_map[DataFormat.BGRA8] = new ConvertControlColor();

                _check_min_max_scale(DataFormat.BGR8);
                _check_min_max_scale(DataFormat.BGRA8);

                _do_auto_minmax_map = new Dictionary<DataFormat, bool>();
                _do_auto_minmax_map[DataFormat.Mono8] = true;
                _do_auto_minmax_map[DataFormat.BGR8] = true;
                _do_auto_minmax_map[DataFormat.BGR16] = true;
                _do_auto_minmax_map[DataFormat.BGRA8] = true;
            }
            else
            {
                conv_types.Add(DataFormat.Mono8, 1);
                conv_types.Add(DataFormat.BGR8, 3);
                conv_types.Add(DataFormat.BGRA8, 0); // Share Conv with BGR 8

                _conv_ctrl_map = new Dictionary<DataFormat, ConvertControl>();
                _conv_ctrl_map[DataFormat.Mono8] = new ConvertControlMono();
                _conv_ctrl_map[DataFormat.BGR8] = new ConvertControlPseudoColor();
                _conv_ctrl_map[DataFormat.BGRA8] = new ConvertControlPseudoColor();

                _do_auto_minmax_map = new Dictionary<DataFormat, bool>();
                _do_auto_minmax_map[DataFormat.Mono8] = true;
                _do_auto_minmax_map[DataFormat.BGR8] = true;
                _do_auto_minmax_map[DataFormat.BGRA8] = true;
            }

            // Initialize Convert Peaces
            _conv_map = new Dictionary<DataFormat, IntPtr>();

            sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_SensorInfo sensorinfo = _getSensorinfo();

            IntPtr conv_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(sensorinfo));
            Marshal.StructureToPtr(sensorinfo, conv_ptr, false);

            foreach (KeyValuePair<DataFormat, int> entry in conv_types)
            {
                if (entry.Key == DataFormat.BGRA8)
                {
                    _conv_map[DataFormat.BGRA8] = _conv_map[DataFormat.BGR8];
                    _updateDisplaySettings(entry.Key);
                }
                else
                {
                    IntPtr tmp_conv_ptr = IntPtr.Zero;
                    err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertCreate(ref tmp_conv_ptr, ref sensorinfo, entry.Value);
                    if (err != sysalio_err.SYSALIO_NOERROR)
                    {
                        Marshal.FreeHGlobal(conv_ptr);
                        throw new Camera_Exception(err);
                    }

                    _conv_map[entry.Key] = tmp_conv_ptr;
                    _updateDisplaySettings(entry.Key);
                }
            }

            // mark camera as valid
            disposed = false;

            Marshal.FreeHGlobal(conv_ptr);
            defaultConfiguration();
        }

        public Camera(CameraInterface cameraInterface = CameraInterface.Any, uint serial = 0xFFFFFFFF)
        {
            _sdk = IntPtr.Zero;
            _rec = IntPtr.Zero;
            _lens = IntPtr.Zero;

            _camera_name = "";
            _camera_description = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Description();
            _camera_type = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_CameraType();

            _hard_roi = null;
            _double_image_factor = 1;
            _current_image_number = 0;
            _recorder_buffer_size = 0xFFFFFFFF;
            _metadata_mode_on = false;
            _timestamp_mode_binary = false;

            _conv_map = null;
            _conv_ctrl_map = null;
            _do_auto_minmax_map = null;
            _conv_maxmax = 0;
            _conv_maxmin = 0;
            _conv_minmax = 0;

            if (serial != 0xFFFFFFFF)
            {
                _scan_for_camera_SN(cameraInterface, serial);
            }
            else
            {
                _scan_for_camera(cameraInterface);
            }

            uint err;

            // Get Camera Description
            _camera_description.wSize = (ushort)Marshal.SizeOf(_camera_description);
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraDescription(_sdk, ref _camera_description);
            if (err != (uint)sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            // Get Camera Type
            _camera_type.wSize = (ushort)Marshal.SizeOf(_camera_type);
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraType(_sdk, ref _camera_type);
            if (err != (uint)sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            // Get Camera Name
            byte[] name_raw = new byte[260];
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraName(_sdk, (sbyte[])(object)name_raw, (ushort)name_raw.Length);
            if (err != (uint)sysalio_err.SYSALIO_NOERROR)
            {
                throw new Camera_Exception(err);
            }
            _camera_name = System.Text.Encoding.ASCII.GetString(name_raw).Trim('\0');

            // Initialize Convert Maps
            Dictionary<DataFormat, int> conv_types = new Dictionary<DataFormat, int>();
            if (isColored())
            {
                conv_types.Add(DataFormat.Mono8, 1);
                conv_types.Add(DataFormat.BGR8, 2);
                conv_types.Add(DataFormat.BGR16, 4);
                conv_types.Add(DataFormat.BGRA8, 0); // Share Conv with BGR 8

                _conv_ctrl_map = new Dictionary<DataFormat, ConvertControl>();
                _conv_ctrl_map[DataFormat.Mono8] = new ConvertControlMono();
                _conv_ctrl_map[DataFormat.BGR8] = new ConvertControlColor();
                _conv_ctrl_map[DataFormat.BGR16] = new ConvertControlColor();
                _conv_ctrl_map[DataFormat.BGRA8] = new ConvertControlColor();

                _check_min_max_scale(DataFormat.BGR8);
                _check_min_max_scale(DataFormat.BGRA8);

                _do_auto_minmax_map = new Dictionary<DataFormat, bool>();
                _do_auto_minmax_map[DataFormat.Mono8] = true;
                _do_auto_minmax_map[DataFormat.BGR8] = true;
                _do_auto_minmax_map[DataFormat.BGR16] = true;
                _do_auto_minmax_map[DataFormat.BGRA8] = true;
            }
            else
            {
                conv_types.Add(DataFormat.Mono8, 1);
                conv_types.Add(DataFormat.BGR8, 3);
                conv_types.Add(DataFormat.BGRA8, 0); // Share Conv with BGR 8

                _conv_ctrl_map = new Dictionary<DataFormat, ConvertControl>();
                _conv_ctrl_map[DataFormat.Mono8] = new ConvertControlMono();
                _conv_ctrl_map[DataFormat.BGR8] = new ConvertControlPseudoColor();
                _conv_ctrl_map[DataFormat.BGRA8] = new ConvertControlPseudoColor();

                _do_auto_minmax_map = new Dictionary<DataFormat, bool>();
                _do_auto_minmax_map[DataFormat.Mono8] = true;
                _do_auto_minmax_map[DataFormat.BGR8] = true;
                _do_auto_minmax_map[DataFormat.BGRA8] = true;
            }

            // Initialize Convert Peaces
            _conv_map = new Dictionary<DataFormat, IntPtr>();

            sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_SensorInfo sensorinfo = _getSensorinfo();

            IntPtr conv_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(sensorinfo));
            Marshal.StructureToPtr(sensorinfo, conv_ptr, false);

            foreach (KeyValuePair<DataFormat, int> entry in conv_types)
            {
                if (entry.Key == DataFormat.BGRA8)
                {
                    _conv_map[DataFormat.BGRA8] = _conv_map[DataFormat.BGR8];
                    _updateDisplaySettings(entry.Key);
                }
                else
                {
                    IntPtr tmp_conv_ptr = IntPtr.Zero;
                    err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertCreate(ref tmp_conv_ptr, ref sensorinfo, entry.Value);
                    if (err != (uint)sysalio_err.SYSALIO_NOERROR)
                    {
                        Marshal.FreeHGlobal(conv_ptr);
                        throw new Camera_Exception(err);
                    }

                    _conv_map[entry.Key] = tmp_conv_ptr;
                    _updateDisplaySettings(entry.Key);
                }
            }

            // mark camera as valid
            disposed = false;

            Marshal.FreeHGlobal(conv_ptr);
            defaultConfiguration();
        }

        public void Dispose()
        {
            if(!disposed)
            {
                // Close Camera Recordings
                if(isRecording() == true)
                    stop();

                // Close SDK-Connection
                uint err = close();
                if (err != 0)
                {
                    throw new Camera_Exception("Error while closing", err);
                }
            }
        }

        public bool isRecording()
        {
            bool running = false;
            uint err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, ref running, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (err != sysalio.sysalio_err.SYSALIO_NOERROR)
            {
                return false;
            }
            return running;
        }

        public uint close()
        {
            uint err = sysalio.sysalio_err.SYSALIO_NOERROR;

            // Close Convert Instance
            if (_conv_map != null)
            {
                foreach (KeyValuePair<DataFormat, IntPtr> entry in _conv_map)
                {
                    if (entry.Key == DataFormat.BGRA8)
                        continue;

                    err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertDelete(entry.Value);
                    if (err != (uint)sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception("Could not close the Converter correctly.", err);
                }
                _conv_map = null;
            }

            // Close Recorder Instance
            if (_rec != IntPtr.Zero)
            {
                err |= sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderDelete(_rec);
                if (err == sysalio_err.SYSALIO_NOERROR) _rec = IntPtr.Zero;
            }

            // Close Lense Instance if available
            if (_lens != IntPtr.Zero)
            {
                throw new NotImplementedException("Lense Handler not implemented and should never be not Null Pointer");
            }

            // Close SDK-Connection
            if (_sdk != IntPtr.Zero)
            {
                err |= sysalio.sdk.SYSALIO_SDK.SYSALIO_CloseCamera(_sdk);
                if (err == sysalio_err.SYSALIO_NOERROR) _sdk = IntPtr.Zero;
            }

            return err;
        }

        public void stop()
        {
            _current_image_number = 0;

            if(_rec != IntPtr.Zero)
            {
                uint err;
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderStopRecord(_rec, _sdk);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);

                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderDelete(_rec);
                _rec = IntPtr.Zero;
            }
        }




        public void adaptWhiteBalance(Image image, Roi roi = null)
        {
            DataFormat df = image.getDataFormat;
            if (_conv_map == null)
            {
                throw new Camera_Exception("Converter is not initialized.");
            }
            if (_conv_ctrl_map == null)
            {
                throw new Camera_Exception("Converter Controller is not initialized.");
            }
            if (_conv_map.ContainsKey(df) == false)
            {
                throw new Camera_Exception("Data format is not supported by the camera!");
            }
            if (_conv_ctrl_map.ContainsKey(df) == false)
            {
                throw new Camera_Exception("ConvertControl not available for this DataFormat!");
            }
            if (image.isColored() == false)
            {
                throw new Camera_Exception("White balance adaptation is supported for colored data formats!");
            }

            if (roi == null)
            {
                ulong width = _hard_roi.width();
                ulong height = _hard_roi.height() * _double_image_factor;
                roi = new Roi(1, 1, width, height);
            }
            if (roi.width() > image.width() || roi.height() > image.height())
            {
                throw new Camera_Exception("Roi is too large");
            }

            int color_temp = 0;
            int color_tint = 0;
            uint err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_GetWhiteBalance(_conv_map[df], ref color_temp, ref color_tint, 0, (int)roi.width(), (int)roi.height(),
                image.raw_vector_16bit(), (int)roi.x0, (int)roi.y0, (int)roi.x1, (int)roi.y1);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            if (_conv_ctrl_map[df] is ConvertControlColor)
            {
                ((ConvertControlColor)_conv_ctrl_map[df]).color_temperature = color_temp;
                ((ConvertControlColor)_conv_ctrl_map[df]).color_tint = color_tint;
            }
            else if (_conv_ctrl_map[df] is ConvertControlPseudoColor)
            {
                ((ConvertControlPseudoColor)_conv_ctrl_map[df]).color_temperature = color_temp;
                ((ConvertControlPseudoColor)_conv_ctrl_map[df]).color_tint = color_tint;
            }
            _check_min_max_scale(df);
            _updateDisplaySettings(df);
        }

        public void waitForFirstImage(bool delay=true, double timeout_s = 0.0)
        {
            uint newest_image = 0xFFFFFFFF; // uint.MaxValue;
            var start = DateTime.Now;
            double timedelta_s = 0.0;
            uint err = 0;
            IntPtr pNewestImage = Marshal.AllocHGlobal(Marshal.SizeOf(newest_image));

            while (true)
            {
                Marshal.StructureToPtr(newest_image, pNewestImage, false);
                err = err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pNewestImage, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                newest_image = Marshal.PtrToStructure<uint>(pNewestImage);
                if (err != sysalio_err.SYSALIO_NOERROR)
                {
                    Marshal.FreeHGlobal(pNewestImage);
                    throw new Camera_Exception(err);
                }

                if (newest_image >= 1)
                {
                    break;
                }

                if (delay == true)
                    System.Threading.Thread.Sleep(1);

                timedelta_s = (DateTime.Now - start).TotalSeconds;
                if (timeout_s != 0.0 && double.IsNaN(timeout_s) == false && timedelta_s >= timeout_s)
                {
                    err = 0x80167001;
                    Marshal.FreeHGlobal(pNewestImage);
                    throw new Camera_Exception(err);
                }
            }
            Marshal.FreeHGlobal(pNewestImage);
        }

        public bool waitForNewImage(bool delay = true, double timeout_s = 0.0)
        {
            try
            {
                uint newest_image = 0xFFFFFFFF; // uint.MaxValue;
                var start = DateTime.Now;
                double timedelta_s = 0.0;

                uint err = sysalio_err.SYSALIO_NOERROR;

                while (true)
                {
                    if (_rec == IntPtr.Zero)
                        return false;

                    // first check for currently available images
                    IntPtr pNewestImage = Marshal.AllocHGlobal(Marshal.SizeOf(newest_image));
                    Marshal.StructureToPtr(newest_image, pNewestImage, false);

                    err = err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pNewestImage, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                    newest_image = Marshal.PtrToStructure<uint>(pNewestImage);
                    Marshal.FreeHGlobal(pNewestImage);
                    if (err != sysalio_err.SYSALIO_NOERROR)
                        throw new Camera_Exception(err);

                    // check for mode
                    uint mode = 0;
                    IntPtr pMode = Marshal.AllocHGlobal(Marshal.SizeOf(mode));
                    Marshal.StructureToPtr(mode, pMode, false);
                    
                    err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetSettings(_rec, _sdk, pMode, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                    if (err != sysalio_err.SYSALIO_NOERROR)
                    {
                        Marshal.FreeHGlobal(pMode);
                        throw new Camera_Exception(err);
                    }
                        
                    mode = Marshal.PtrToStructure<uint>(pMode);
                    Marshal.FreeHGlobal(pMode);
                    if ((mode & sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MEMORY_FIFO) == sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MEMORY_FIFO && newest_image != 0)
                    {
                        break;
                    }
                    if (newest_image > _current_image_number)
                    {
                        break;
                    }

                    if (delay == true)
                        System.Threading.Thread.Sleep(1);

                    timedelta_s = (DateTime.Now - start).TotalSeconds;
                    if (timeout_s != 0.0 && double.IsNaN(timeout_s) == false && timedelta_s >= timeout_s)
                    {
                        err = 0x80167001;
                        throw new Camera_Exception(err);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }





        public void defaultConfiguration()
        {
            uint err = sysalio.sysalio_err.SYSALIO_NOERROR;

            // Special Prepare for CamRam if available
            if (hasRam() == true)
            {
                switchToCamRam();
            }

            // Check if there is a recording still running. Stop record if any.
            ushort state = 0;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetRecordingState(_sdk, ref state);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);
            if (state == 1)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetRecordingState(_sdk, 0);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
            }

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ResetSettingsToDefault(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetBitAlignment(_sdk, 1);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            if ((_camera_description.dwGeneralCapsDESC1 & 0x00004000) != 0)
            {
                ushort mode = 0, dummy = 0;
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetMetaDataMode(_sdk, 1, ref mode, ref dummy);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
            }

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);
        }

        public void image(Image image, uint image_index=0, Roi roi = null, DataFormat data_format = DataFormat.Undefined, sysalio.recorder.SYSALIO_RECORDER_STRUCTURES.SYSALIO_Recorder_CompressionParams comp_params = default)
        {
            if (_rec == IntPtr.Zero)
            {
                throw new Camera_Exception("Camera has not recorded yet. Call \"record(...)\" before \"image(...)\"");
            }

            if (data_format == DataFormat.Undefined)
            {
                if(_raw_format_mode == RawFormat.Byte)
                    data_format = DataFormat.Mono8;
                else
                    data_format = DataFormat.Mono16;
            }

            if (_raw_format_mode == RawFormat.Byte && data_format != DataFormat.Mono8)
            {
                throw new Camera_Exception("RawFormat::Byte can not be represented in specified DataFormat!", 0xA0163001);
            }

            if (isColored() == false)
            {
                if (data_format == DataFormat.BGR16)
                {
                    throw new Camera_Exception("DataFormat.BGR16 is not supported for mono cameras!");
                }
            }

            uint err;

            if (data_format == DataFormat.CompressedMono8)
            {
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderSetCompressionParams(_rec, _sdk, ref comp_params);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception("Error" + err.ToString());
            }

            if (roi == null || roi.x0 == 65535 || roi.y0 == 65535 || roi.x1 == 65535 || roi.y1 == 65535)
            {
                ulong width = _hard_roi.width();
                ulong height = _hard_roi.height() * _double_image_factor;
                roi = new Roi(1, 1, width, height);
            }

            // Check if Vector in Image is allocated correctly for roi expansion and resize if neccessary
            if (image.validAllocation(roi, data_format, _raw_format_mode) == false)
            {
                image.resize(roi, data_format, _raw_format_mode);
            }

            // Prepare Metadata
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_METADATA_STRUCT metadata = image.getMetaData();
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_TIMESTAMP_STRUCT timestamp = image.getTimestamp();
            if (_metadata_mode_on == true)
            {
                if (metadata.initialized == false)
                {
                    metadata = image.initMetaData();
                }
            }
            if(_timestamp_mode_binary == true)
            {
                if (timestamp.initialized == false)
                {
                    timestamp = image.initTimestamp();
                }
            }

            // Prepare Image Struture pointer
            IntPtr image_ptr = _raw_image_To_IntPtr(image);

            // Prepare Image Number Pointer
            IntPtr pRecImageNumber = Marshal.AllocHGlobal(Marshal.SizeOf(_current_image_number));
            Marshal.StructureToPtr(_current_image_number, pRecImageNumber, false);

            // Prepare Metadata and Timestamp Pointer
            IntPtr pMetadata = IntPtr.Zero;
            IntPtr pTimestamp = IntPtr.Zero;
            if (metadata.initialized)
            {
                pMetadata = Marshal.AllocHGlobal(Marshal.SizeOf(metadata.metaData));
                Marshal.StructureToPtr(metadata.metaData, pMetadata, false);
            }
            if (timestamp.initialized)
            {
                pTimestamp = Marshal.AllocHGlobal(Marshal.SizeOf(timestamp.timestamp));
                Marshal.StructureToPtr(timestamp.timestamp, pTimestamp, false);
            }

            err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderCopyImage(_rec, _sdk, image_index, (ushort)roi.x0, (ushort)roi.y0, (ushort)roi.x1, (ushort)roi.y1, image_ptr, pRecImageNumber, pMetadata, pTimestamp);
            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                Marshal.FreeHGlobal(image_ptr);
                Marshal.FreeHGlobal(pRecImageNumber);
                if (metadata.initialized)
                {
                    Marshal.FreeHGlobal(pMetadata);
                }
                if(timestamp.initialized)
                {
                    Marshal.FreeHGlobal(pTimestamp);
                }
                throw new Camera_Exception(err);
            }

            _intPtr_To_image(image_ptr, ref image);
            Marshal.FreeHGlobal(image_ptr);

            _current_image_number = Marshal.PtrToStructure<uint>(pRecImageNumber);
            Marshal.FreeHGlobal(pRecImageNumber);

            if (metadata.initialized)
            {
                metadata.metaData = Marshal.PtrToStructure<sysalio.sdk.SYSALIO_SDK_STRUCTURES._SYSALIO_METADATA_STRUCT>(pMetadata);
                image.setMetaData(metadata);
            }
            if(timestamp.initialized)
            {
                timestamp.timestamp = Marshal.PtrToStructure<sysalio.sdk.SYSALIO_SDK_STRUCTURES._SYSALIO_TIMESTAMP_STRUCT>(pTimestamp);
                image.setTimestamp(timestamp);
            }

            // set the record internal image number of the current image
            image.setRecorderImageNumber(_current_image_number);

            if (data_format == DataFormat.CompressedMono8)
            {
                IntPtr imageNr = Marshal.AllocHGlobal(Marshal.SizeOf(_current_image_number));
                Marshal.StructureToPtr(_current_image_number, imageNr, false);

                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderCopyImageCompressed(_rec, _sdk, image_index, (ushort)roi.x0, (ushort)roi.y0, (ushort)roi.x1, (ushort)roi.y1,
                    image.vector_8bit(), imageNr, pMetadata, pTimestamp);
                Marshal.FreeHGlobal(imageNr);

                if (err != sysalio_err.SYSALIO_NOERROR)
                {
                    if (metadata.initialized)
                    {
                        Marshal.FreeHGlobal(pMetadata);
                    }
                    if (timestamp.initialized)
                    {
                        Marshal.FreeHGlobal(pTimestamp);
                    }
                    throw new Camera_Exception(err);
                }

                if (metadata.initialized)
                {
                    Marshal.FreeHGlobal(pMetadata);
                }
                if (timestamp.initialized)
                {
                    Marshal.FreeHGlobal(pTimestamp);
                }

                image.setRecorderImageNumber(_current_image_number);
            }
            else
            {
                if (metadata.initialized)
                {
                    Marshal.FreeHGlobal(pMetadata);
                    pMetadata = IntPtr.Zero;
                }
                if(timestamp.initialized)
                {
                    Marshal.FreeHGlobal(pTimestamp);
                    pTimestamp = IntPtr.Zero;
                }

                if (_raw_format_mode == RawFormat.UInt16 && data_format != DataFormat.Mono16)
                {
                    if (_conv_map == null)
                    {
                        throw new Camera_Exception("Converter is not initialized.");
                    }
                    if (_conv_ctrl_map == null)
                    {
                        throw new Camera_Exception("Converter Controller is not initialized.");
                    }
                    if (_conv_map.ContainsKey(data_format) == false)
                    {
                        throw new Camera_Exception("Data format is not supported by the camera!");
                    }
                    if (_conv_ctrl_map.ContainsKey(data_format) == false)
                    {
                        throw new Camera_Exception("ConvertControl not available for this DataFormat!");
                    }

                    uint convert_flags = 0x00001000;

                    // ### Show additional Flags if any ###
                    if (_conv_ctrl_map[data_format] is ConvertControlColor)
                    {
                        ConvertControlColor ccc = (ConvertControlColor)_conv_ctrl_map[data_format];
                        if (ccc.sharpen == true)
                            convert_flags |= 0x00100000;
                        if (ccc.adaptive_sharpen == true)
                            convert_flags |= 0x00200000;
                        if (ccc.flip_vertical == true)
                            convert_flags |= 0x00000001;
                        if (ccc.sysalio_debayer_algorithm == true)
                            convert_flags |= 0x00400000;
                        convert_flags |= (uint)ccc.add_conv_flags;
                    }
                    else
                    {
                        if (_conv_ctrl_map[data_format].sharpen == true)
                            convert_flags |= 0x00100000;
                        if (_conv_ctrl_map[data_format].adaptive_sharpen == true)
                            convert_flags |= 0x00200000;
                        if (_conv_ctrl_map[data_format].flip_vertical == true)
                            convert_flags |= 0x00000001;
                        convert_flags |= (uint)_conv_ctrl_map[data_format].add_conv_flags;
                    }
                    // ### END Show additional Flags ###

                    if (_conv_ctrl_map[data_format].auto_minmax)
                    {
                        convert_flags |= 0x00000020;
                        if (_do_auto_minmax_map[data_format])
                        {
                            _set_auto_min_max(ref image, data_format);
                            _do_auto_minmax_map[data_format] = false;
                        }

                        if (_check_min_max_scale(data_format) == true)
                        {
                            sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_Display display = new sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_Display();
                            display.wSize = (ushort)Marshal.SizeOf(display);
                            err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertGetDisplay(_conv_map[data_format], ref display);
                            if (err != (uint)sysalio_err.SYSALIO_NOERROR)
                                throw new Camera_Exception(err);

                            display.iContrast = 0;

                            _updateDisplaySettings(data_format);
                        }
                    }

                    if (data_format == DataFormat.BGRA8)
                        convert_flags |= 0x00000100;

                    if (data_format == DataFormat.Mono8)
                    {
                        err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_Convert16TO8(_conv_map[data_format], (int)convert_flags, _calculate_color_mode(roi), (int)roi.width(), (int)roi.height(), image.raw_vector_16bit(), image.vector_8bit());
                    }
                    else if (data_format == DataFormat.BGR16)
                    {
                        err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_Convert16TOCOL16(_conv_map[data_format], (int)convert_flags, _calculate_color_mode(roi), (int)roi.width(), (int)roi.height(), image.raw_vector_16bit(), image.vector_16bit());
                    }
                    else
                    {
                        if (isColored())
                        {
                            err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_Convert16TOCOL(_conv_map[data_format], (int)convert_flags, _calculate_color_mode(roi), (int)roi.width(), (int)roi.height(), image.raw_vector_16bit(), image.vector_8bit());
                        }
                        else
                        {
                            err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_Convert16TOPSEUDO(_conv_map[data_format], (int)convert_flags, _calculate_color_mode(roi), (int)roi.width(), (int)roi.height(), image.raw_vector_16bit(), image.vector_8bit());
                        }
                    }

                    if (err != sysalio_err.SYSALIO_NOERROR)
                        throw new Camera_Exception(err);
                }
            }
        }

        public void imageAverage(Image image, Roi roi=null, DataFormat data_format = DataFormat.Undefined)
        {
            if (_rec == IntPtr.Zero) throw new Camera_Exception("Camera has not recorded yet. Call \"record(...)\" before \"imageAverage(...)\"");

            if(data_format == DataFormat.Undefined)
            {
                if (_raw_format_mode == RawFormat.Byte)
                    data_format = DataFormat.Mono8;
                else
                    data_format = DataFormat.Mono16;
            }

            if (data_format == DataFormat.CompressedMono8) throw new Camera_Exception("DataFormat.CompressedMono8 is not supported for average images!");

            if (isColored() == false)
            {
                if (data_format == DataFormat.BGR16) throw new Camera_Exception("DataFormat.BGR16 is not supported for mono cameras!");
            }

            uint err;
            if (roi == null)
            {
                ulong width = _hard_roi.width();
                ulong height = _hard_roi.height() * _double_image_factor;
                roi = new Roi(1, 1, width, height);
            }
            err = sysalio_err.SYSALIO_NOERROR;

            if (image.validAllocation(roi, data_format, _raw_format_mode) == false) image.resize(roi, data_format, _raw_format_mode);

            image.clearMetaData();
            image.clearTimestamp();

            // get current in-buffer image
            uint m_newest_image = 0;
            uint m_valid_images = 0;
            uint m_min_image = 0;
            IntPtr pNewestImage = Marshal.AllocHGlobal(Marshal.SizeOf(m_newest_image)); 
            IntPtr pValidImages = Marshal.AllocHGlobal(Marshal.SizeOf(m_valid_images));
            Marshal.StructureToPtr(m_newest_image, pNewestImage, false);
            Marshal.StructureToPtr(m_valid_images, pValidImages, false);

            err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pNewestImage, pValidImages, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (err != (uint)sysalio.sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            m_newest_image = Marshal.PtrToStructure<uint>(pNewestImage);
            m_valid_images = Marshal.PtrToStructure<uint>(pValidImages);
            Marshal.FreeHGlobal(pNewestImage);
            Marshal.FreeHGlobal(pValidImages);

            m_min_image = Math.Min(m_newest_image, m_valid_images) - 1;

            // get average image from buffer into the raw buffer of the camera's raw format
            if (_raw_format_mode == RawFormat.UInt16)
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderCopyAverageImage(_rec, _sdk, 0, m_min_image, (ushort)roi.x0, (ushort)roi.y0, (ushort)roi.x1, (ushort)roi.y1,
                    image.raw_vector_16bit());
            else
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderCopyAverageImage(_rec, _sdk, 0, m_min_image, (ushort)roi.x0, (ushort)roi.y0, (ushort)roi.x1, (ushort)roi.y1,
                    image.raw_vector_8bit());
            image.setRecorderImageNumber(m_min_image);
            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                throw new Camera_Exception(err);
            }

            // The raw format's own data format (Mono8 for 8-bit, Mono16 for 16-bit raw) needs no conversion.
            if (data_format != (_raw_format_mode == RawFormat.Byte ? DataFormat.Mono8 : DataFormat.Mono16))
            {
                if (_conv_map == null)
                {
                    throw new Camera_Exception("Converter is not initialized.");
                }
                if (_conv_ctrl_map == null)
                {
                    throw new Camera_Exception("Converter Controller is not initialized.");
                }
                if (_conv_map.ContainsKey(data_format) == false)
                {
                    throw new Camera_Exception("Data format is not supported by the camera!");
                }
                if (_conv_ctrl_map.ContainsKey(data_format) == false)
                {
                    throw new Camera_Exception("ConvertControl not available for this DataFormat!");
                }

                uint convert_flags = 0x00001000;
                ConvertControl ctrl = _conv_ctrl_map[data_format];
                convert_flags |= (uint)ctrl.add_conv_flags;
                if (_conv_ctrl_map[data_format] is ConvertControlColor)
                {
                    if (((ConvertControlColor)ctrl).sysalio_debayer_algorithm)
                        convert_flags |= 0x00400000;
                }
                if (ctrl.sharpen == true)
                    convert_flags |= 0x00100000;
                if (ctrl.adaptive_sharpen == true)
                    convert_flags |= 0x00200000;
                if (ctrl.flip_vertical == true)
                    convert_flags |= 0x00000001;

                bool auto_minmax = ctrl.auto_minmax;
                if (auto_minmax == true)
                {
                    convert_flags |= 0x00000020;
                    if (_do_auto_minmax_map[data_format] == true)
                    {
                        _set_auto_min_max(ref image, data_format);
                        _do_auto_minmax_map[data_format] = false;
                    }

                    if (_check_min_max_scale(data_format) == true)
                    {
                        _updateDisplaySettings(data_format);
                    }
                }
                if (data_format == DataFormat.BGRA8)
                    convert_flags |= 0x00000100;

                if (data_format == DataFormat.Mono8)
                {
                    err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_Convert16TO8(_conv_map[data_format], (int)convert_flags, _calculate_color_mode(roi), (int)roi.width(), (int)roi.height(), image.raw_vector_16bit(), image.vector_8bit());
                }
                else if (data_format == DataFormat.BGR16)
                {
                    err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_Convert16TOCOL16(_conv_map[data_format], (int)convert_flags, _calculate_color_mode(roi), (int)roi.width(), (int)roi.height(), image.raw_vector_16bit(), image.vector_16bit());
                }
                else
                {
                    if (isColored())
                    {
                        err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_Convert16TOCOL(_conv_map[data_format], (int)convert_flags, _calculate_color_mode(roi), (int)roi.width(), (int)roi.height(), image.raw_vector_16bit(), image.vector_8bit());
                    }
                    else
                    {
                        err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_Convert16TOPSEUDO(_conv_map[data_format], (int)convert_flags, _calculate_color_mode(roi), (int)roi.width(), (int)roi.height(), image.raw_vector_16bit(), image.vector_8bit());
                    }
                }

                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
            }
        }

        public void images(List<Image> images, Roi roi = null, uint start_idx = 0, DataFormat data_format = DataFormat.Undefined,
            sysalio.recorder.SYSALIO_RECORDER_STRUCTURES.SYSALIO_Recorder_CompressionParams comp_params = default)
        {
            if (_rec == IntPtr.Zero)
            {
                throw new Camera_Exception("Camera has not recorded yet. Call \"record(...)\" before \"image(...)\"");
            }

            if (data_format == DataFormat.Undefined)
            {
                if (_raw_format_mode == RawFormat.Byte)
                    data_format = DataFormat.Mono8;
                else
                    data_format = DataFormat.Mono16;
            }

            if (_raw_format_mode == RawFormat.Byte && data_format != DataFormat.Mono8)
            {
                throw new Camera_Exception("RawFormat::Byte can not be represented in specified DataFormat!", 0xA0163001);
            }
            if (isColored() == false)
            {
                if (data_format == DataFormat.BGR16)
                {
                    throw new Camera_Exception("DataFormat::BGR16 is not supported for mono cameras!", 0xA0163001);
                }
            }


            uint err = 0;
            uint cur_img = 0xFFFFFFFF; //uint.MaxValue;
            bool recording = false;

            if (roi == null)
            {
                ulong width = _hard_roi.width();
                ulong height = _hard_roi.height() * _double_image_factor;
                roi = new Roi(1, 1, width, height);
            }

            // first get newest available image
            uint valid_images = 0;
            IntPtr pValidImages = Marshal.AllocHGlobal(Marshal.SizeOf(valid_images));
            Marshal.StructureToPtr(valid_images, pValidImages, false);

            err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, ref recording, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pValidImages, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                Marshal.FreeHGlobal(pValidImages);
                throw new Camera_Exception(err);
            }

            valid_images = Marshal.PtrToStructure<uint>(pValidImages);

            // only record in fifo mode
            uint mode = 0;
            IntPtr pMode = Marshal.AllocHGlobal(Marshal.SizeOf(mode));
            Marshal.StructureToPtr(mode, pMode, false);

            err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetSettings(_rec, _sdk, pMode, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            mode = Marshal.PtrToStructure<uint>(pMode);
            Marshal.FreeHGlobal(pMode);

            uint ring_mode = ((uint)sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_MEMORY << 16)
                + sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MEMORY_RINGBUF;

            if (recording && (mode & ring_mode) == ring_mode)
            {
                Marshal.FreeHGlobal(pValidImages);
                throw new Camera_Exception("images() is not supported in RecordMode.ring_buffer during record.", 0xA0163013);
            }

            if (images.Count == 0)
            {
                for (uint i = 0; i < (valid_images - start_idx); i++)
                    images.Add(new Image());
            }
            else if (images.Count > (valid_images - start_idx))
            {
                Marshal.FreeHGlobal(pValidImages);
                throw new Camera_Exception("Image List is too big to hold latest recorded images starting from start_index!");
            }

            foreach (Image img in images)
            {
                if (img.validAllocation(roi, data_format, _raw_format_mode) == false) 
                    img.resize(roi, data_format, _raw_format_mode);
            }

            // get current in-buffer image
            IntPtr pNewestImage = Marshal.AllocHGlobal(Marshal.SizeOf(cur_img));
            Marshal.StructureToPtr(cur_img, pNewestImage, false);
            Marshal.StructureToPtr(valid_images, pValidImages, false);

            err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, ref recording, IntPtr.Zero, IntPtr.Zero, pNewestImage, pValidImages, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                Marshal.FreeHGlobal(pNewestImage);
                Marshal.FreeHGlobal(pValidImages);
                throw new Camera_Exception(err);
            }

            cur_img = Marshal.PtrToStructure<uint>(pNewestImage);
            valid_images = Marshal.PtrToStructure<uint>(pValidImages);

            bool ongoing = false;
            while (recording == true)
            {
                ongoing = isRecording();

                Marshal.StructureToPtr(cur_img, pNewestImage, false);
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, ref recording, IntPtr.Zero, IntPtr.Zero, pNewestImage, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                cur_img = Marshal.PtrToStructure<uint>(pNewestImage);
                if (err != sysalio_err.SYSALIO_NOERROR)
                {
                    Marshal.FreeHGlobal(pNewestImage);
                    Marshal.FreeHGlobal(pValidImages);
                    throw new Camera_Exception(err);
                }

                if ((cur_img >= images.Count + start_idx))
                    break;
            }
            Marshal.FreeHGlobal(pNewestImage);
            Marshal.FreeHGlobal(pValidImages);

            if (cur_img < images.Count + start_idx)
            {
                throw new Camera_Exception("Image Vector is too big to hold currently recorded images and record has stopped!", 0xA0163006);
            }
            for (int i = 0; i < images.Count; i++)
            {
                image(images[i], start_idx, roi, data_format, comp_params);
                start_idx++;
            }
        }

        public bool isColored()
        {
            return (_camera_description.wSensorTypeDESC & 1) != 0;
        }

        public bool hasRam()
        {
            if ((_camera_description.dwGeneralCapsDESC1 & 0x00001000) != 0)
                return false;
            return true;
        }

        public void switchToCamRam()
        {
            switchToCamRam(getCamRamSegment());
        }

        public void switchToCamRam(ushort segment)
        {
            if (hasRam() == false)
                throw new Camera_Exception("Camera does not support CamRam!", 0x80167006);

            uint err = sysalio.sysalio_err.SYSALIO_NOERROR;

            // Check if there is a recording still running. Stop recording if any.
            ushort state = 0;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetRecordingState(_sdk, ref state);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            if (state == 1)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetRecordingState(_sdk, 0);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            }

            // set segment mode to camera ram
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetActiveRamSegment(_sdk, segment);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            _segment = segment;

            // activate metadata mode
            if ((_camera_description.dwGeneralCapsDESC1 & 0x00004000) != 0)
            {
                ushort mode = 0, dummy = 0;
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetMetaDataMode(_sdk, 1, ref mode, ref dummy);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                _metadata_mode_on = true;
            }
            else
                _metadata_mode_on = false;

            // close open recorder instance
            if (_rec != IntPtr.Zero)
            {
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderStopRecord(_rec, _sdk);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderDelete(_rec);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                _rec = IntPtr.Zero;
            }

            // Update the sensor info of the convert objects
            sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_SensorInfo sensorinfo = _getSensorinfo();
            foreach (KeyValuePair<DataFormat, IntPtr> entry in _conv_map)
            {
                err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertSetSensorInfo(entry.Value, ref sensorinfo);
                if (err != (uint)sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
            }

            // cam storage mode in ram
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetStorageMode(_sdk, 0);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            // set sequence mode (COC Ring Buffer)
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetRecorderSubmode(_sdk, 1);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            // arm camera
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if ((err & 0x80001025) == 0x80001025)
            {
                // The value is in a possible double count state the nr of images can not be detected but the adjust has worked for testing
            }
            else
            {
                if (err != sysalio_err.SYSALIO_NOERROR)
                {
                    throw new Camera_Exception(err);
                }

                // create recorder object
                ushort rec_mode = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_CAMRAM;
                _recorder_buffer_size = 0;
                uint[] recorder_buffer_size_array = new uint[] { _recorder_buffer_size };
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderCreate(ref _rec, ref _sdk, IntPtr.Zero, 1,
                    rec_mode, "", recorder_buffer_size_array);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                _recorder_buffer_size = Convert.ToUInt32(recorder_buffer_size_array[0]);

                uint nr_of_images = _recorder_buffer_size;
                recorder_buffer_size_array = new uint[] { nr_of_images };

                ushort method = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_CAMRAM_SEQUENTIAL;
                if (_recorder_buffer_size != 0) // avoid error for empty camera ram
                {
                    ushort[] segment_array = new ushort[] { _segment };
                    err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderInit(_rec, recorder_buffer_size_array, 1,
                        method, 0, "", segment_array);
                    if (err != sysalio_err.SYSALIO_NOERROR)
                    {
                        throw new Camera_Exception(err);
                    }
                    nr_of_images = recorder_buffer_size_array[0];
                }

                // get recorder parameters
                ushort dummy1 = 0, dummy2 = 0, dummy3 = 0;

                IntPtr pCompressionTyp = Marshal.AllocHGlobal(2);
                uint recorder_mode = 0;
                // Compression is marshalled as a uchar value here, which effectively converts the ushort value to a smaller value.
                // The coding value 'needs' to be high above the uchar MaxValue because of collision in the last coding.
                // The smallest ushort value '0' will be marshalled into an uchar value of '0' resulting in a zero value as well.
                // Therefore this can be interpreted in the library as a false setting when it actually isn't!
                Marshal.StructureToPtr(dummy3, pCompressionTyp, true);

                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetSettings(_rec, _sdk, ref recorder_mode, ref _recorder_buffer_size, ref nr_of_images, ref dummy1, ref dummy2, pCompressionTyp);
                Marshal.FreeHGlobal(pCompressionTyp);
                if (err != sysalio_err.SYSALIO_NOERROR)
                {
                    throw new Camera_Exception(err);
                }
                _current_image_number = 0;
                _hard_roi = new Roi(1, 1, dummy1, dummy2);
                _double_image_factor = 1;
            }
        }

        public void autoExposureOn()
        {
            _auto_exp_state = true;
            _updateAutoExposure();
        }

        public void autoExposureOff()
        {
            _auto_exp_state = false;
            _updateAutoExposure();
        }


        public void configureAutoExposure(AutoExposureRegion region_type, double min_exposure_s, double max_exposure_s)
        {
            if (isRecording() == true) throw new Camera_Exception("Can not set auto exp configuration if recoding is running!", 0x80163022);
            _auto_exp.region = region_type;
            _auto_exp.min_exposure_s = min_exposure_s;
            _auto_exp.max_exposure_s = max_exposure_s;

            _updateAutoExposure();
        }

        public void configureDicamIO_1_triggerSource(bool on, ushort source)
        {
            ushort sig_num = 0; // Dicam HWIOsignalnum
            if (isRecording() == true) throw new Camera_Exception("Can not change HWIO during record!", 0x80163022);
            if ((_camera_description.dwGeneralCapsDESC1 & 0x40000000) != 0x40000000) throw new Camera_Exception("HWIO Configuration not supported for this camera!", 0x80163020);

            uint err;
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal signal = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal();
            signal.wSize = (ushort)Marshal.SizeOf(signal);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            signal.wEnabled = (on ? System.Convert.ToUInt16(1) : System.Convert.ToUInt16(0));
            signal.wSignalNum = source;

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
        }

        public void configureHWIO_1_exposureTrigger(bool on, HWIO_EdgePolarity polarity)
        {
            ushort sig_num = 0; // Dicam HWIOsignalnum
            if (isRecording() == true) throw new Camera_Exception("Can not change HWIO during record!", 0x80163022);
            if ((_camera_description.dwGeneralCapsDESC1 & 0x40000000) != 0x40000000) throw new Camera_Exception("HWIO Configuration not supported for this camera!", 0x80163020);

            uint err;
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal signal = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal();
            signal.wSize = (ushort)Marshal.SizeOf(signal);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            signal.wEnabled = (on ? System.Convert.ToUInt16(1) : System.Convert.ToUInt16(0));
            signal.wPolarity = System.Convert.ToUInt16(polarity);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
        }

        public void configureHWIO_Signal(int signalNumber, bool on, int signalType, int polarity, int filter)
        {
            ushort sig_num = (ushort)signalNumber; // CLHS HWIOsignalnum

            if (isRecording() == true) throw new Camera_Exception("Can not change HWIO during record!", 0x80163022);
            if ((_camera_description.dwGeneralCapsDESC1 & 0x40000000) != 0x40000000) throw new Camera_Exception("HWIO Configuration not supported for this camera!", 0x80163020);

            uint err;
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal signal = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal();
            signal.wSize = (ushort)Marshal.SizeOf(signal);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            signal.wEnabled = (on ? System.Convert.ToUInt16(1) : System.Convert.ToUInt16(0));
            signal.wType = (ushort)Math.Pow(2, signalType);
            signal.wPolarity = (ushort)polarity;
            signal.wFilterSetting = (ushort)Math.Pow(2, filter);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
        }

        public void configureHWIO_2_acquireEnable(bool on, HWIO_Polarity polarity)
        {
            ushort sig_num = 1; // Dicam HWIOsignalnum
            if (isRecording() == true) throw new Camera_Exception("Can not change HWIO during record!", 0x80163022);
            if ((_camera_description.dwGeneralCapsDESC1 & 0x40000000) != 0x40000000) throw new Camera_Exception("HWIO Configuration not supported for this camera!", 0x80163020);

            uint err;
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal signal = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal();
            signal.wSize = (ushort)Marshal.SizeOf(signal);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            signal.wEnabled = (on ? System.Convert.ToUInt16(1) : System.Convert.ToUInt16(0));
            signal.wPolarity = System.Convert.ToUInt16(polarity);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
        }

        readonly public string[] hwio_status_types = new string[] { "Status Busy", "Status Expos", "Status Line", "Status Armed" };
        public bool configureHWIO_3_statusBusy(bool on, HWIO_Polarity polarity, HWIO_3_SignalType signal_type)
        {
            ushort sig_num = 2; // Dicam HWIOsignalnum
            bool success = false;
            if (isRecording() == true) throw new Camera_Exception("Can not change HWIO during record!", 0x80163022);
            if ((_camera_description.dwGeneralCapsDESC1 & 0x40000000) != 0x40000000) throw new Camera_Exception("HWIO Configuration not supported for this camera!", 0x80163020);

            uint err;
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal signal = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal();
            signal.wSize = (ushort)Marshal.SizeOf(signal);
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Single_Signal_Desc descriptor = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Single_Signal_Desc();
            descriptor.wSize = (ushort)Marshal.SizeOf(descriptor);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetHWIOSignalDescriptor(_sdk, sig_num, ref descriptor);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            for (ushort i = 0; i < 4; ++i)
            {
                if (System.Text.Encoding.Default.GetString((byte[])(object)descriptor.strSignalName[i].szName).Contains(hwio_status_types[(int)signal_type]))
                {
                    signal.wSelected = i;
                    success = true;
                    break;
                }
            }

            signal.wEnabled = (on ? System.Convert.ToUInt16(1) : System.Convert.ToUInt16(0));
            signal.wPolarity = System.Convert.ToUInt16(polarity);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            return success;
        }

        public bool configureHWIO_4_statusExpos(bool on, HWIO_Polarity polarity, HWIO_4_SignalType signal_type, 
            HWIO_StatusExpos_Timing signal_timing = HWIO_StatusExpos_Timing.undefined)
        {
            ushort sig_num = 3; // Dicam HWIOsignalnum
            bool success = false;
            if (isRecording() == true) throw new Camera_Exception("Can not change HWIO during record!", 0x80163022);
            if ((_camera_description.dwGeneralCapsDESC1 & 0x40000000) != 0x40000000) throw new Camera_Exception("HWIO Configuration not supported for this camera!", 0x80163020);

            uint err;
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal signal = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Signal();
            signal.wSize = (ushort)Marshal.SizeOf(signal);
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Single_Signal_Desc descriptor = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Single_Signal_Desc();
            descriptor.wSize = (ushort)Marshal.SizeOf(descriptor);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetHWIOSignalDescriptor(_sdk, sig_num, ref descriptor);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            for (int i = 0; i < 4; ++i)
            {
                if (System.Text.Encoding.Default.GetString((byte[])(object)descriptor.strSignalName[i].szName).Contains(hwio_status_types[(int)signal_type]))
                {
                    signal.wSelected = (ushort)i;
                    success = true;
                    if (signal_timing != HWIO_StatusExpos_Timing.undefined)
                    {
                        if (signal_type != HWIO_4_SignalType.status_expos)
                            throw new Camera_Exception("Signal Timing only supported for signal type status_expos!", 0x80163020);
                        if (signal.dwSignalFunctionality[i] != 7)
                            throw new Camera_Exception("Signal Timing only supported for rolling shutter!", 0x80163020);
                        signal.dwParameter[i] = (uint)signal_timing;
                    }
                    break;
                }
            }

            signal.wEnabled = (on ? System.Convert.ToUInt16(1) : System.Convert.ToUInt16(0));
            signal.wPolarity = System.Convert.ToUInt16(polarity);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetHWIOSignal(_sdk, sig_num, ref signal);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            return success;
        }

        public ushort getCamRamSegment()
        {
            if (hasRam() == false)
                throw new Camera_Exception("Camera does not support CamRam!", 0x80167006);

            ushort segment = 0;
            uint err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetActiveRamSegment(_sdk, ref segment);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            return segment;
        }

        public uint getCamRamMaxImages()
        {
            if (hasRam() == false)
                throw new Camera_Exception("Camera does not support CamRam!", 0x80167006);

            uint err = 0;
            uint maxImgCount = 1, actSegImgCount = 1;
            if (_rec == IntPtr.Zero)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetNumberOfImagesInSegment(_sdk, _segment, ref maxImgCount, ref actSegImgCount);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);

                return actSegImgCount;
            }
            else if (_rec_is_cam_ram())
            {
                return _recorder_buffer_size;
            }
            else
            {
                maxImgCount = 0;
                actSegImgCount = 0;
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetNumberOfImagesInSegment(_sdk, _segment, ref maxImgCount, ref actSegImgCount);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);

                return actSegImgCount;
            }
        }

        public uint getCamRamNumImages()
        {
            if (hasRam() == false)
                throw new Camera_Exception("Camera does not support CamRam!", 0x80167006);

            uint err = 0;
            if (_rec != IntPtr.Zero)
            {
                // Recorder Object is active... thus return "0" because data is not in cam ram
                return 0;
            }
            else
            {
                // Check whether Recording or not
                if (_rec_is_cam_ram())
                {
                    uint maxImgCount = 0, actSegImgCount = 0;
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetNumberOfImagesInSegment(_sdk, _segment, ref maxImgCount, ref actSegImgCount);
                    if (err != sysalio_err.SYSALIO_NOERROR)
                        throw new Camera_Exception(err);

                    return maxImgCount;
                }
                else
                {
                    uint cur_img = uint.MaxValue;

                    IntPtr pNewestImage = Marshal.AllocHGlobal(Marshal.SizeOf(cur_img));
                    Marshal.StructureToPtr(cur_img, pNewestImage, false);
                    err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pNewestImage, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                    if (err != sysalio_err.SYSALIO_NOERROR)
                    {
                        Marshal.FreeHGlobal(pNewestImage);
                        throw new Camera_Exception(err);
                    }
                    cur_img = Marshal.PtrToStructure<uint>(pNewestImage);
                    Marshal.FreeHGlobal(pNewestImage);
                    return cur_img;
                }
            }
        }

        public void setCamRamAllocation(System.Collections.ArrayList percents)
        {
            if (hasRam() == false)
                throw new Camera_Exception("Camera does not support CamRam!", 0xA0163001);
            if (percents == null)
            {
                throw new System.ArgumentNullException("percents");
            }

            // more segments than maximum
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Storage storage = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Storage();
            storage.wSize = (ushort)Marshal.SizeOf(storage);
            uint err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetStorageStruct(_sdk, ref storage);
            if (err != sysalio.sysalio_err.SYSALIO_NOERROR)
            {
                throw new Camera_Exception(err);
            }
            while (percents.Count > 4)
            {
                percents.RemoveAt(percents.Count - 1);
            }

            double percent_sum = 0;
            foreach (double percent in percents)
                percent_sum += percent;

            if(percent_sum > 100)
            {
                throw new Camera_Exception("Sum of percentages is greater than 100%", 0xA0163001);
            }

            for (int i = 0; i < percents.Count; i++)
                percents[i] = (uint)((double)percents[i] * (storage.dwRamSize / 100.0));

            uint[] sizes = (uint[])percents.ToArray(typeof(uint));
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetCameraRamSegmentSize(_sdk, sizes);
            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                throw new Camera_Exception(err);
            }
        }

        public uint getRecordedImageCount()
        {
            if (_rec == IntPtr.Zero)
                return 0;

            uint err = sysalio_err.SYSALIO_NOERROR;
            uint cur_img = 0xFFFFFFFF; // uint.MaxValue;


            // get current in-buffer image
            IntPtr pNewestImage = Marshal.AllocHGlobal(Marshal.SizeOf(cur_img));
            Marshal.StructureToPtr(cur_img, pNewestImage, false);
            err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pNewestImage, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            cur_img = Marshal.PtrToStructure<uint>(pNewestImage);
            Marshal.FreeHGlobal(pNewestImage);

            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                throw new Camera_Exception(err);
            }

            return cur_img;
        }

        public RawFormat getRawFormat()
        {
            uint err = 0;
            if (_rec != IntPtr.Zero)
            {
                // Check if configurable
                if ((_camera_description.dwGeneralCapsDESC3 & 0x00020000) != 0)
                {
                    ushort typeIndex = 1;
                    uint[] format = new uint[4];
                    ushort numData = (ushort)format.Length;

                    IntPtr pType = Marshal.AllocHGlobal(Marshal.SizeOf(typeIndex));
                    IntPtr pFormat = Marshal.AllocHGlobal(Marshal.SizeOf(format[0]) * format.Length);
                    Marshal.StructureToPtr(typeIndex, pType, false);
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraSetup(_sdk, pType, pFormat, ref numData);
                    for (int i = 0; i < format.Length; ++i)
                    {
                        IntPtr tmp = new IntPtr(pFormat.ToInt64() + i * Marshal.SizeOf(format[0]));
                        format[i] = Marshal.PtrToStructure<uint>(tmp);
                    }
                    Marshal.FreeHGlobal(pType);
                    Marshal.FreeHGlobal(pFormat);

                    if (err != sysalio_err.SYSALIO_NOERROR)
                    {
                        throw new Camera_Exception(err);
                    }
                    if (format[0] == 0x00000010)
                    {
                        return RawFormat.Byte;
                    }
                    else
                        return RawFormat.UInt16;
                }
                else
                {
                    if (_camera_description.wDynResDESC > 8)
                        return RawFormat.UInt16;
                    else
                        return RawFormat.Byte;
                }
            }
            else
            {
                return _raw_format_mode;
            }
        }

        public Configuration getConfiguration()
        {
            Configuration configuration = new Configuration();

            uint err = 0;

            uint exposure_time_native = uint.MaxValue;
            uint delay_time_native = uint.MaxValue;
            ushort base_exposure_time = 65535;
            ushort base_delay_time = 65535;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetDelayExposureTime(_sdk, ref delay_time_native, ref exposure_time_native, ref base_delay_time, ref base_exposure_time);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            double delay_time = delay_time_native / System.Math.Pow(10, 9 - 3 * base_delay_time);
            double exposure_time = exposure_time_native / System.Math.Pow(10, 9 - 3 * base_exposure_time);

            configuration.delay_time_s = delay_time;
            configuration.exposure_time_s = exposure_time;

            ushort roi_x0 = 0, roi_y0 = 0, roi_x1 = 0, roi_y1 = 0;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetROI(_sdk, ref roi_x0, ref roi_y0, ref roi_x1, ref roi_y1);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            Roi roi = new Roi(roi_x0, roi_y0, roi_x1, roi_y1);
            configuration.roi = roi;

            ushort timestamp_mode = 65535;
            if ((_camera_description.dwGeneralCapsDESC1 & 0x00000100) == 0)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetTimestampMode(_sdk, ref timestamp_mode);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            }
            configuration.timestamp_mode = timestamp_mode;

            uint pixelrate = uint.MaxValue;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetPixelRate(_sdk, ref pixelrate);
            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                if ((err & 0x80001020) != 0)
                    pixelrate = 0;
                else
                    throw new Camera_Exception(err);
            }
            configuration.pixelrate = pixelrate;

            ushort trigger_mode = 65535;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetTriggerMode(_sdk, ref trigger_mode);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            configuration.trigger_mode = trigger_mode;

            ushort acquire_mode = 65535;
            if ((_camera_description.dwGeneralCapsDESC1 & 0x00000200) == 0)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetAcquireMode(_sdk, ref acquire_mode);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            }
            configuration.acquire_mode = acquire_mode;

            if ((_camera_description.dwGeneralCapsDESC1 & 0x00004000) != 0)
            {
                ushort metadata_mode = 65535;
                ushort dummy = 65535;
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetMetaDataMode(_sdk, ref metadata_mode, ref dummy, ref dummy);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                configuration.metadata_mode = metadata_mode;
            }
            else
                configuration.metadata_mode = 0;

            if ((_camera_description.dwGeneralCapsDESC1 & 0x00000001) != 0)
            {
                ushort noise_filter_mode = 65535;
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetNoiseFilterMode(_sdk, ref noise_filter_mode);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                configuration.noise_filter_mode = noise_filter_mode;
            }

            Binning bin = new Binning();
            bin.horz = 61440;
            bin.vert = 61440;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetBinning(_sdk, ref bin.horz, ref bin.vert);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            if ((bin.horz & 61440) == 4096)
            {
                bin.mode = BinningMode.average;
            }
            else
            {
                bin.mode = BinningMode.sum;
            }
            bin.horz &= 4095;
            bin.vert &= 4095;
            configuration.binning = bin;

            if ((_camera_description.dwGeneralCapsDESC3 & 0x00020000) != 0)
            {
                ushort typeIndex = 1;
                uint[] format = new uint[4];
                ushort numData = (ushort)format.Length;

                IntPtr pType = Marshal.AllocHGlobal(Marshal.SizeOf(typeIndex));
                IntPtr pFormat = Marshal.AllocHGlobal(Marshal.SizeOf(format[0]) * format.Length);
                Marshal.StructureToPtr(typeIndex, pType, false);
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraSetup(_sdk, pType, pFormat, ref numData);
                for (int i = 0; i < format.Length; ++i)
                {
                    IntPtr tmp = new IntPtr(pFormat.ToInt64() + i * Marshal.SizeOf(format[0]));
                    format[i] = Marshal.PtrToStructure<uint>(tmp);
                }
                Marshal.FreeHGlobal(pType);
                Marshal.FreeHGlobal(pFormat);
                if (err != sysalio_err.SYSALIO_NOERROR)
                {
                    throw new Camera_Exception(err);
                }
                configuration.pixel_format = format[0];
            }
            else
            {
                configuration.pixel_format = _dynResToPixelFormat(_camera_description.wDynResDESC);
            }

            configuration.auto_exposure = _auto_exp;
            return configuration;
        }

        public void setConfiguration(Configuration config)
        {
            uint err = sysalio.sysalio_err.SYSALIO_NOERROR;

            if (isRecording() == true) throw new Camera_Exception("Can not set configuration if recoding is running!");

            // Exposure & Delay
            uint exposure_time_native = uint.MaxValue;
            ushort base_exposure_time = 65535;
            uint delay_time_native = uint.MaxValue;
            ushort base_delay_time = 65535;
            uint MinExp = _camera_description.dwMinExposureDESC;
            uint MaxExp = _camera_description.dwMaxExposureDESC;
            uint MinDel = _camera_description.dwMinDelayDESC;
            uint MaxDel = _camera_description.dwMaxDelayDESC;
            if (_camera_description.wIRDESC == 1)
            {
                ushort sensitivity = 0;
                sysalio.sdk.SYSALIO_SDK.SYSALIO_GetIRSensitivity(_sdk, ref sensitivity);
                if (sensitivity == 1)
                {
                    MinExp = _camera_description.dwMinExposureIRDESC;
                    MaxExp = _camera_description.dwMaxExposureIRDESC;
                    MinDel = _camera_description.dwMinDelayIRDESC;
                    MaxDel = _camera_description.dwMaxDelayIRDESC;
                }
            }

            if ((!double.IsNaN(config.exposure_time_s)) || (!double.IsNaN(config.delay_time_s)))
            {
                if (!double.IsNaN(config.exposure_time_s))
                {
                    if (config.exposure_time_s < (1e-9 * ((double)MinExp - (double)_camera_description.dwMinExposureStepDESC)))
                        throw new Camera_Exception("invalid Exposure time: smaller than camera min limit or negative");
                    if (config.exposure_time_s > (1e-3 * MaxExp))
                        throw new Camera_Exception("invalid Exposure time: greater than camera max limit");
                    _calc_time_base(config.exposure_time_s, ref exposure_time_native, ref base_exposure_time);
                }
                else
                {
                    uint read_delay_time_native = 0;
                    ushort read_base_delay_time = 0;
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetDelayExposureTime(_sdk, ref read_delay_time_native, ref exposure_time_native, ref read_base_delay_time, ref base_exposure_time);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }

                if (!double.IsNaN(config.delay_time_s))
                {
                    if (config.delay_time_s < (1e-9 * MinDel))
                        throw new Camera_Exception("invalid Delay time: smaller than camera min limit or negative");
                    if (config.delay_time_s > (1e-3 * MaxDel))
                        throw new Camera_Exception("invalid Delay time: greater than camera max limit");
                    _calc_time_base(config.delay_time_s, ref delay_time_native, ref base_delay_time);
                }
                else
                {
                    uint read_exposure_time_native = 0;
                    ushort read_base_exposure_time = 0;
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetDelayExposureTime(_sdk, ref delay_time_native, ref read_exposure_time_native, ref base_delay_time, ref read_base_exposure_time);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }

                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetDelayExposureTime(_sdk, delay_time_native, exposure_time_native, base_delay_time, base_exposure_time);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            }


            // ROI       
            if (config.roi.x0 != 65535 && config.roi.y0 != 65535 && config.roi.x1 != 65535 && config.roi.y1 != 65535)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetROI(_sdk, (ushort)config.roi.x0, (ushort)config.roi.y0, (ushort)config.roi.x1, (ushort)config.roi.y1);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            }

            if ((_camera_description.dwGeneralCapsDESC1 & 0x00000100) == 0)
            {
                if (config.timestamp_mode != 65535)
                {
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetTimestampMode(_sdk, config.timestamp_mode);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }
            }

            if (config.pixelrate != uint.MaxValue && _camera_description.dwPixelRateDESC[0] != 0)
            {
                if (config.pixelrate == 0)
                    throw new Camera_Exception("Invalid Pixelrate value: Value should be non-Zero");
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetPixelRate(_sdk, config.pixelrate);
                if (err != sysalio_err.SYSALIO_NOERROR && ((err & 0x80001020) != 0x80001020))
                    throw new Camera_Exception(err);
            }

            if (config.trigger_mode != 65535)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetTriggerMode(_sdk, config.trigger_mode);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            }

            if (config.acquire_mode != 65535)
            {
                if ((_camera_description.dwGeneralCapsDESC1 & 0x00000200) == 0)
                {
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetAcquireMode(_sdk, config.acquire_mode);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }
            }

            if (config.metadata_mode != 65535)
            {
                ushort dummy1 = Convert.ToUInt16(0);
                ushort dummy2 = Convert.ToUInt16(0);
                if ((_camera_description.dwGeneralCapsDESC1 & 0x00004000) != 0)
                {
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetMetaDataMode(_sdk, config.metadata_mode, ref dummy1, ref dummy2);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }
            }

            if (config.noise_filter_mode != 65535)
            {
                if ((_camera_description.dwGeneralCapsDESC1 & 0x00000001) != 0)
                {
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetNoiseFilterMode(_sdk, config.noise_filter_mode);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }
            }

            if (config.binning.horz != 65535 || config.binning.vert != 65535)
            {
                ushort horz = 0, vert = 0;

                if (config.binning.horz != 65535)
                {
                    horz = config.binning.horz;
                }
                else
                {
                    ushort dummy = 0;
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetBinning(_sdk, ref horz, ref dummy);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }

                if (config.binning.vert != 65535)
                {
                    vert = config.binning.vert;
                }
                else
                {
                    ushort dummy = 0;
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetBinning(_sdk, ref dummy, ref vert);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }

                if (config.binning.mode == BinningMode.average)
                {
                    horz |= 0x1000;
                    vert |= 0x1000;
                }

                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetBinning(_sdk, horz, vert);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            }

            // Auto Exposure        
            _auto_exp = config.auto_exposure;
            _updateAutoExposure();

            // Pixel Format, only if configurable (explicitly)
            if (config.pixel_format != uint.MaxValue)
            {
                if ((_camera_description.dwGeneralCapsDESC3 & 0x00020000) != 0)
                {
                    ushort typeIndex = 1;
                    uint[] format = new uint[4];
                    ushort numData = (ushort)format.Length;

                    // Read current setup first, to check if the requested option is supported & available
                    IntPtr pType = Marshal.AllocHGlobal(Marshal.SizeOf(typeIndex));
                    IntPtr pFormat = Marshal.AllocHGlobal(Marshal.SizeOf(format[0]) * format.Length);
                    Marshal.StructureToPtr(typeIndex, pType, false);

                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraSetup(_sdk, pType, pFormat, ref numData);
                    for (int i = 0; i < format.Length; ++i)
                    {
                        IntPtr tmp = new IntPtr(pFormat.ToInt64() + i * Marshal.SizeOf(format[0]));
                        format[i] = Marshal.PtrToStructure<uint>(tmp);
                    }
                    typeIndex = Marshal.PtrToStructure<ushort>(pType);
                    if (err != sysalio_err.SYSALIO_NOERROR)
                        throw new Camera_Exception(err);

                    if ((format[1] & config.pixel_format) == 0)
                        throw new Camera_Exception("unsupported pixelformat flag: " + config.pixel_format.ToString(), 0xA0163001);

                    // Set new configuration
                    format[0] = config.pixel_format;
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetCameraSetup(_sdk, typeIndex, format, numData);
                    Marshal.FreeHGlobal(pType);
                    Marshal.FreeHGlobal(pFormat);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }
                else
                {
                    if (_dynResToPixelFormat(_camera_description.wDynResDESC) != config.pixel_format)
                        throw new Camera_Exception("unsupported pixelformat flag: " + config.pixel_format.ToString(), 0xA0163001);
                }
            }

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);
        }

        public double getDelayTime()
        {
            return getConfiguration().delay_time_s;
        }

        public void setDelayTime(double delay_time_s)
        {
            setDelayExposureTime(
                delay_time_s, 
                getConfiguration().exposure_time_s);
        }

        public sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Timing getTiming()
        {
            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Timing ret_timing = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Timing();
            ret_timing.wSize = (ushort)Marshal.SizeOf(ret_timing);
            uint err = sysalio_err.SYSALIO_NOERROR;

            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetTimingStruct(_sdk, ref ret_timing);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            return ret_timing;
        }

        public Description getDescription()
        {
            Description description = new Description();
            description.serial = _camera_type.dwSerialNumber;
            description.type = _camera_type.wCamType;
            description.sub_type = _camera_type.wCamSubType;
            description.interface_type = _camera_type.wInterfaceType;

            uint err = sysalio_err.SYSALIO_NOERROR;

            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Description description_null = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Description();
            description_null.wSize = (ushort)Marshal.SizeOf(description_null);
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraDescription(_sdk, ref description_null);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Description3 description_3 = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Description3();
            description_3.wSize = (ushort)Marshal.SizeOf(description_3);
            if ((description_null.dwGeneralCapsDESC1 & 0x10000000) != 0)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraDescriptionEx(_sdk, ref description_3, (ushort)3);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
            }

            // Exposure and Delay
            description.min_exposure_time_s = Convert.ToDouble(description_null.dwMinExposureDESC) / 1e9;
            description.max_exposure_time_s = Convert.ToDouble(description_null.dwMaxExposureDESC) / 1e3;
            description.min_exposure_step_s = Convert.ToDouble(description_null.dwMinExposureStepDESC) / 1e9;
            description.min_delay_time_s = Convert.ToDouble(description_null.dwMinDelayDESC) / 1e9;
            description.max_delay_time_s = Convert.ToDouble(description_null.dwMaxDelayDESC) / 1e3;
            description.min_delay_step_s = Convert.ToDouble(description_null.dwMinDelayStepDESC) / 1e9;
            if (description_null.wIRDESC != 0)
            {
                ushort sensitivity = 0;
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetIRSensitivity(_sdk, ref sensitivity);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
                if (sensitivity == 1)
                {
                    description.min_exposure_time_s = Convert.ToDouble(description_null.dwMinExposureIRDESC) / 1e9;
                    description.max_exposure_time_s = Convert.ToDouble(description_null.dwMaxExposureIRDESC) / 1e3;
                    description.min_exposure_step_s = Convert.ToDouble(description_null.dwMinExposureStepDESC) / 1e9;
                    description.min_delay_time_s = Convert.ToDouble(description_null.dwMinDelayIRDESC) / 1e9;
                    description.max_delay_time_s = Convert.ToDouble(description_null.dwMaxDelayIRDESC) / 1e3;
                    description.min_delay_step_s = Convert.ToDouble(description_null.dwMinDelayStepDESC) / 1e9;
                }
            }

            // ROI
            ushort sensor_format = 0;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetSensorFormat(_sdk, ref sensor_format);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            if(sensor_format == 0) // Standard Format
            {
                description.max_width = (ulong)Convert.ToInt32(description_null.wMaxHorzResStdDESC);
                description.max_height = (ulong)Convert.ToInt32(description_null.wMaxVertResStdDESC);
                if ((description_null.dwGeneralCapsDESC1 & 0x10000000) != 0)
                {
                    description.min_width = (ulong)Convert.ToInt32(description_3.wMinHorzResStdDESC3);
                    description.min_height = (ulong)Convert.ToInt32(description_3.wMinVertResStdDESC3);
                }
                else
                {
                    description.min_width = (ulong)Convert.ToInt32(description_null.wMinSizeHorzDESC);
                    description.min_height = (ulong)Convert.ToInt32(description_null.wMinSizeVertDESC);
                }
            }
            else // Extended Format
            {
                description.max_width = (ulong)Convert.ToInt32(description_null.wMaxHorzResExtDESC);
                description.max_height = (ulong)Convert.ToInt32(description_null.wMaxVertResExtDESC);
                if ((description_null.dwGeneralCapsDESC1 & 0x10000000) != 0)
                {
                    description.min_width = (ulong)Convert.ToInt32(description_3.wMinHorzResExtDESC3);
                    description.min_height = (ulong)Convert.ToInt32(description_3.wMinVertResExtDESC3);
                }
                else
                {
                    description.min_width = (ulong)Convert.ToInt32(description_null.wMinSizeHorzDESC);
                    description.min_height = (ulong)Convert.ToInt32(description_null.wMinSizeVertDESC);
                }
            }

            description.roi_step_horz = description_null.wRoiHorStepsDESC;
            description.roi_step_vert = description_null.wRoiVertStepsDESC;
            description.bit_resolution = description_null.wDynResDESC;
            if ((description_null.dwGeneralCapsDESC1 & 0x00800000) != 0)
                description.roi_symmetric_vert = true;
            if ((description_null.dwGeneralCapsDESC1 & 0x01000000) != 0)
                description.roi_symmetric_horz = true;

            // Timestamp
            description.has_timestamp_mode = true;
            if ((description_null.dwGeneralCapsDESC1 & 0x00000100) != 0)
                description.has_timestamp_mode = false;
            description.has_timestamp_mode_ascii_only = false;
            if ((description_null.dwGeneralCapsDESC1 & 0x00000008) != 0)
                description.has_timestamp_mode_ascii_only = true;

            // Pixel Rate
            for (int i = 0; i < 4; ++i)
            {
                if (description_null.dwPixelRateDESC[i] == 0)
                    break;

                if (description.pixelrate_vec == null)
                {
                    description.pixelrate_vec = new List<uint>();
                }

                description.pixelrate_vec.Add(description_null.dwPixelRateDESC[i]);
            }

            // Trigger Mode
            description.has_trigger_mode_extexpctrl = true;
            if ((description_null.dwGeneralCapsDESC1 & 0x00000080) != 0)
                description.has_trigger_mode_extexpctrl = false;

            // Acquire Mode
            description.has_acquire_mode = true;
            if ((description_null.dwGeneralCapsDESC1 & 0x00000200) != 0)
                description.has_acquire_mode = false;
            description.has_ext_acquire_mode = false;
            if ((description_null.dwGeneralCapsDESC1 & 0x00200000) != 0)
                description.has_ext_acquire_mode = true;

            // Metadata Mode
            description.has_metadata_mode = false;
            if ((description_null.dwGeneralCapsDESC1 & 0x00004000) != 0)
                description.has_metadata_mode = true;

            // Ram Segment
            description.has_ram = true;
            if ((description_null.dwGeneralCapsDESC1 & 0x00001000) != 0)
                description.has_ram = false;

            // Binning Horz/Vert
            for (ushort i = 1; i <= description_null.wMaxBinHorzDESC;)
            {
                if (description.binning_horz_vec == null)
                {
                    description.binning_horz_vec = new List<ushort>();
                }

                description.binning_horz_vec.Add(i);

                if (description_null.wBinHorzSteppingDESC == 1)
                    i++;
                else
                    i *= 2;
            }
            for (ushort i = 1; i <= description_null.wMaxBinVertDESC;)
            {
                if (description.binning_vert_vec == null)
                {
                    description.binning_vert_vec = new List<ushort>();
                }

                description.binning_vert_vec.Add(i);

                if (description_null.wBinVertSteppingDESC == 1)
                    i++;
                else
                    i *= 2;
            }
            description.has_average_binning = (description_null.dwGeneralCapsDESC3 & 0x00004000) != 0;

            // Pixel Format
            if ((description_null.dwGeneralCapsDESC3 & 0x00020000) != 0)
            {
                ushort typeIndex = 1;
                uint[] format = new uint[4];
                ushort numData = (ushort)format.Length;

                IntPtr pType = Marshal.AllocHGlobal(Marshal.SizeOf(typeIndex));
                IntPtr pFormat = Marshal.AllocHGlobal(Marshal.SizeOf(format[0]) * format.Length);
                Marshal.StructureToPtr(typeIndex, pType, false);
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraSetup(_sdk, pType, pFormat, ref numData);
                for (int i = 0; i < format.Length; ++i)
                {
                    IntPtr tmp = new IntPtr(pFormat.ToInt64() + i * Marshal.SizeOf(format[0]));
                    format[i] = Marshal.PtrToStructure<uint>(tmp);
                }
                Marshal.FreeHGlobal(pType);
                Marshal.FreeHGlobal(pFormat);

                if (err != sysalio_err.SYSALIO_NOERROR)
                {
                    throw new Camera_Exception(err);
                }
                if (description.pixel_format_vec == null)
                {
                    description.pixel_format_vec = new List<uint>();
                }
                if ((format[1] & 0x00000001) != 0)
                {
                    description.pixel_format_vec.Add(0x00000001);
                }
                if ((format[1] & 0x00000002) != 0)
                {
                    description.pixel_format_vec.Add(0x00000002);
                }
                if ((format[1] & 0x00000004) != 0)
                {
                    description.pixel_format_vec.Add(0x00000004);
                }
                if ((format[1] & 0x00000008) != 0)
                {
                    description.pixel_format_vec.Add(0x00000008);
                }
                if ((format[1] & 0x00000010) != 0)
                {
                    description.pixel_format_vec.Add(0x00000010);
                }
                if ((format[1] & 0x00000020) != 0)
                {
                    description.pixel_format_vec.Add(0x00000020);
                }
                if ((format[1] & 0x00000040) != 0)
                {
                    description.pixel_format_vec.Add(0x00000040);
                }
                if ((format[1] & 0x00000080) != 0)
                {
                    description.pixel_format_vec.Add(0x00000080);
                }
            }
            else
            {
                if (description.pixel_format_vec == null)
                {
                    description.pixel_format_vec = new List<uint>();
                }
                description.pixel_format_vec.Add(_dynResToPixelFormat(description_null.wDynResDESC));
            }

            return description;
        }

        public double getExposureTime()
        {
            return getConfiguration().exposure_time_s;
        }

        public void setExposureTime(double exposure_time_s)
        {
            setDelayExposureTime(
                getConfiguration().delay_time_s, 
                exposure_time_s);
        }

        public void setDelayExposureTime(double delay_time_s, double exposure_time_s)
        {
            uint exposure_time_native = uint.MaxValue;
            uint delay_time_native = uint.MaxValue;
            ushort base_exposure_time = 65535;
            ushort base_delay_time = 65535;

            uint MinExp = _camera_description.dwMinExposureDESC;
            uint MaxExp = _camera_description.dwMaxExposureDESC;
            uint MinDel = _camera_description.dwMinDelayDESC;
            uint MaxDel = _camera_description.dwMaxDelayDESC;
            if (_camera_description.wIRDESC == 1)
            {
                ushort sensitivity = 0;
                sysalio.sdk.SYSALIO_SDK.SYSALIO_GetIRSensitivity(_sdk, ref sensitivity);
                if (sensitivity == 1)
                {
                    MinExp = _camera_description.dwMinExposureIRDESC;
                    MaxExp = _camera_description.dwMaxExposureIRDESC;
                    MinDel = _camera_description.dwMinDelayIRDESC;
                    MaxDel = _camera_description.dwMaxDelayIRDESC;
                }
            }

            if (double.IsNaN(exposure_time_s))
                throw new Camera_Exception("invalid Exposure time: NaN");
            if (exposure_time_s < (1e-9 * ((double)MinExp - (double)_camera_description.dwMinExposureStepDESC)))
                throw new Camera_Exception("invalid Exposure time: smaller than camera min limit");
            if (exposure_time_s > (1e-3 * MaxExp))
                throw new Camera_Exception("invalid Exposure time: greater than camera max limit");

            if (double.IsNaN(delay_time_s))
                throw new Camera_Exception("invalid Delay time: NaN");
            if (delay_time_s < (1e-9 * MinDel))
                throw new Camera_Exception("invalid Delay time: negative value");
            if (delay_time_s > (1e-3 * MaxDel))
                throw new Camera_Exception("invalid Delay time: greater than camera max limit");


            _calc_time_base(exposure_time_s, ref exposure_time_native, ref base_exposure_time);
            _calc_time_base(delay_time_s, ref delay_time_native, ref base_delay_time);

            uint err = 0;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetDelayExposureTime(_sdk, delay_time_native, exposure_time_native, base_delay_time,
                base_exposure_time);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            if (isRecording() == false) // Arm for non-ongoing record
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
            }
        }

        public ConvertControl getConvertControl(DataFormat data_format)
        {
            if (_conv_map == null)
            {
                throw new Camera_Exception("Converter is not initialized.");
            }
            if (_conv_ctrl_map == null)
            {
                throw new Camera_Exception("Converter Controller is not initialized.");
            }
            if (_conv_map.ContainsKey(data_format) == false)
            {
                throw new Camera_Exception("Data format is not supported by the camera!");
            }
            if (_conv_ctrl_map.ContainsKey(data_format) == false)
            {
                throw new Camera_Exception("DataFormat is not valid for this camera type!");
            }

            sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_Display display = new sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_Display();
            display.wSize = (ushort)Marshal.SizeOf(display);
            uint err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertGetDisplay(_conv_map[data_format], ref display);
            if (err != (uint)sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            if (_conv_ctrl_map[data_format] is ConvertControlMono)
            {
            }
            else if (_conv_ctrl_map[data_format] is ConvertControlColor)
            {
                ((ConvertControlColor)_conv_ctrl_map[data_format]).color_temperature = display.iColor_temp;
                ((ConvertControlColor)_conv_ctrl_map[data_format]).color_saturation = display.iColor_saturation;
                ((ConvertControlColor)_conv_ctrl_map[data_format]).color_vibrance = display.iColor_vibrance;
                ((ConvertControlColor)_conv_ctrl_map[data_format]).color_tint = display.iColor_tint;
            }
            else if (_conv_ctrl_map[data_format] is ConvertControlPseudoColor)
            {
                ((ConvertControlPseudoColor)_conv_ctrl_map[data_format]).color_temperature = display.iColor_temp;
                ((ConvertControlPseudoColor)_conv_ctrl_map[data_format]).color_saturation = display.iColor_saturation;
                ((ConvertControlPseudoColor)_conv_ctrl_map[data_format]).color_vibrance = display.iColor_vibrance;
                ((ConvertControlPseudoColor)_conv_ctrl_map[data_format]).color_tint = display.iColor_tint;
            }
            else
            {
                throw new Camera_Exception("Unkown Convert Type. Check if it was intialized correctly");
            }
            _conv_ctrl_map[data_format].gamma = display.iGamma / 100.0;
            _conv_ctrl_map[data_format].contrast = display.iContrast;
            _conv_ctrl_map[data_format].min_limit = display.iScale_min;
            _conv_ctrl_map[data_format].max_limit = display.iScale_max;

            return _conv_ctrl_map[data_format];
        }

        public void setConvertControl(DataFormat data_format, ConvertControl convert_ctrl)
        {
            if (_conv_ctrl_map == null)
            {
                throw new Camera_Exception("Converter Controller is not initialized.");
            }
            if (_conv_ctrl_map.ContainsKey(data_format) == false) throw new Camera_Exception("DataFormat is not valid for this camera type!");
            if (_conv_ctrl_map[data_format].GetType() != convert_ctrl.GetType()) throw new Camera_Exception("ConvertControl struct does not fit to the DataFormat!");

            if (convert_ctrl is ConvertControlPseudoColor)
            {
                string new_lut = ((ConvertControlPseudoColor)convert_ctrl).lut_file;
                if (new_lut != "" && new_lut != null)
                {
                    if (!System.IO.File.Exists(new_lut))
                        throw new Camera_Exception("LUT file does not exist!", 0xA0163018);

                    int lut_number = 0;
                    if (new_lut.EndsWith("1"))
                    {
                        lut_number = 3;
                    }
                    else if (new_lut.EndsWith("2"))
                    {
                        lut_number = 2;
                    }
                    else if (new_lut.EndsWith("3"))
                    {
                        lut_number = 1;
                    }
                    else if (new_lut.EndsWith("4"))
                    {
                        lut_number = 0;
                    }
                    else
                    {
                        lut_number = 1;
                    }

                    uint err_load_pseudo_lut = sysalio.convert.SYSALIO_CONVERT.SYSALIO_LoadPseudoLut(_conv_map[data_format], lut_number, new_lut);
                    if (err_load_pseudo_lut != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err_load_pseudo_lut);
                }
            }

            _conv_ctrl_map[data_format] = convert_ctrl;

            _check_min_max_scale(data_format);
            _updateDisplaySettings(data_format);
        }


        public void loadLut(DataFormat data_format, string lut_file)
        {
            if (isColored() == true)
            {
                throw new Camera_Exception("Pseudo color not supported for color cameras!");
            }

            ConvertControl ctrl = getConvertControl(data_format);
            if (_conv_ctrl_map == null)
            {
                throw new Camera_Exception("Converter Controller is not initialized.");
            }
            if (!_conv_ctrl_map.ContainsKey(data_format)) throw new Camera_Exception("DataFormat is not valid for this camera type!");
            if (!(ctrl is ConvertControlPseudoColor)) throw new Camera_Exception("ConvertControlPseudoColor is not assigned to specified DataFormat!");

            ConvertControlPseudoColor pcc = (ConvertControlPseudoColor)ctrl;
            pcc.lut_file = lut_file;
            setConvertControl(data_format, pcc);
        }


        public void record(int num_images = 1, RecordMode record_mode = RecordMode.sequence, string file_path = null)
        {
            uint err = sysalio_err.SYSALIO_NOERROR;
            bool single_image = true;
            ushort compression = 0;
            ushort recorder_type = 0xFFFF;
            ushort recorder_mode = 0;
            ushort dummy1 = 0x00, dummy2 = 0x00, dummy3 = 0x00;

            // first camRam check
            List<RecordMode> camRamModes = new List<RecordMode> { RecordMode.camram_ring, RecordMode.camram_segment };
            if (camRamModes.Contains(record_mode))
            {
                // check if record mode is suited for this camera
                if (hasRam() == false)
                    throw new Camera_Exception("Camera does not support CamRam!", 0xA0163001);

                // check appropriateness of image number
                uint max_images = getCamRamMaxImages();
                if (max_images == 0)
                    throw new Camera_Exception("Camera has no memory allocated for the active segment", 0xA0163006);
                num_images = (int)max_images;

                // activate metadata mode
                if ((_camera_description.dwGeneralCapsDESC1 & 0x00004000) != 0)
                {
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetMetaDataMode(_sdk, 1, ref dummy2, ref dummy3);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                    _metadata_mode_on = true;
                }

                // cam storage mode in ram
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetStorageMode(_sdk, 0);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

                // set sequence mode (COC Ring Buffer)
                if (record_mode == RecordMode.camram_segment)
                {
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetRecorderSubmode(_sdk, 0);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }
                else
                {
                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetRecorderSubmode(_sdk, 1);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }
            }

            // check bits per px
            if ((_camera_description.dwGeneralCapsDESC3 & 0x00020000) != 0)
            {
                ushort typeIndex = 1;
                uint[] format = new uint[4];
                ushort numData = (ushort)format.Length;

                IntPtr pType = Marshal.AllocHGlobal(Marshal.SizeOf(typeIndex));
                IntPtr pFormat = Marshal.AllocHGlobal(Marshal.SizeOf(format[0]) * format.Length);
                Marshal.StructureToPtr(typeIndex, pType, false);
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraSetup(_sdk, pType, pFormat, ref numData);
                for (int i = 0; i < format.Length; ++i)
                {
                    IntPtr tmp = new IntPtr(pFormat.ToInt64() + i * Marshal.SizeOf(format[0]));
                    format[i] = Marshal.PtrToStructure<uint>(tmp);
                }
                Marshal.FreeHGlobal(pType);
                Marshal.FreeHGlobal(pFormat);

                if (err != sysalio_err.SYSALIO_NOERROR)
                {
                    throw new Camera_Exception(err);
                }
                if (format[0] == 0x00000010)
                {
                    _raw_format_mode = RawFormat.Byte;
                }
                else _raw_format_mode = RawFormat.UInt16;
            }
            else
            {
                if (_camera_description.wDynResDESC > 8)
                    _raw_format_mode = RawFormat.UInt16;
                else
                    _raw_format_mode = RawFormat.Byte;
            }

            if (num_images == 0)
                throw new Camera_Exception(0xA0163006);


            // arm camera
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_ArmCamera(_sdk);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            // get timestamp mode
            dummy1 = 0xFFFF;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetTimestampMode(_sdk, ref dummy1);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
            if (dummy1 == 1 || dummy1 == 2)
                _timestamp_mode_binary = true;
            else
                _timestamp_mode_binary = false;

            // get metadata mode   
            dummy1 = ushort.MaxValue;
            dummy2 = ushort.MaxValue;
            dummy3 = ushort.MaxValue;
            if ((_camera_description.dwGeneralCapsDESC1 & 0x00004000) != 0)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetMetaDataMode(_sdk, ref dummy1, ref dummy2, ref dummy3);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                _metadata_mode_on = dummy1 == 0 ? false : true;
            }
            else
                _metadata_mode_on = false;

            // Get hard roi (may vary for sysalio.edge cameras)
            dummy1 = 0;
            dummy2 = 0;
            dummy3 = 0;
            ushort dummy4 = 0;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetROI(_sdk, ref dummy1, ref dummy2, ref dummy3, ref dummy4);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);
            _hard_roi = new Roi(dummy1, dummy2, dummy3, dummy4);

            // Get double image mode for special case handling
            if(_camera_description.wDoubleImageDESC != 0)
            {
                ushort double_image_mode = Convert.ToUInt16(0xFFFF);
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetDoubleImageMode(_sdk, ref double_image_mode);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
                
                if (double_image_mode != 0)
                    _double_image_factor = 2;
                else
                    _double_image_factor = 1;
            }

            // close open recorder instance
            if (_rec != IntPtr.Zero)
            {
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderStopRecord(_rec, _sdk);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderDelete(_rec);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                _rec = IntPtr.Zero;
            }

            sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_SensorInfo sensorinfo = _getSensorinfo();
            foreach (KeyValuePair<DataFormat, IntPtr> entry in _conv_map)
            {
                err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertSetSensorInfo(entry.Value, ref sensorinfo);
                if (err != (uint)sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
            }

            string path = "";
            if (file_path != null && file_path != "")
            {
                if (Path.IsPathRooted(file_path))
                    path = Path.GetPathRoot(file_path);
                else
                    path = Path.GetPathRoot(Path.GetFullPath(file_path));
            }
            else
            {
                path = null;
            }

            uint segment = 0;
            switch (record_mode)
            {
                case RecordMode.sequence_dpcore:
                    {
                        recorder_mode |= sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_USE_DPCORE;
                    }
                    goto case RecordMode.sequence;
                case RecordMode.sequence:
                    {
                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MEMORY_SEQUENCE;
                        recorder_mode |= sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_MEMORY;

                        if (file_path != "" && file_path != null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.sequence_non_blocking_dpcore:
                    {
                        recorder_mode |= sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_USE_DPCORE;
                    }
                    goto case RecordMode.sequence_non_blocking;
                case RecordMode.sequence_non_blocking:
                    {
                        single_image = false;

                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MEMORY_SEQUENCE;
                        recorder_mode |= sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_MEMORY;

                        if (file_path != "" && file_path != null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.ring_buffer_dpcore:
                    {
                        recorder_mode |= sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_USE_DPCORE;
                    }
                    goto case RecordMode.ring_buffer;
                case RecordMode.ring_buffer:
                    {
                        single_image = false;

                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MEMORY_RINGBUF;
                        recorder_mode |= sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_MEMORY;

                        if (num_images < 4) throw new Camera_Exception(0xA0163006);

                        if (file_path != "" && file_path != null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.fifo_dpcore:
                    {
                        recorder_mode |= sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_USE_DPCORE;
                    }
                    goto case RecordMode.fifo;
                case RecordMode.fifo:
                    {
                        single_image = false;

                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MEMORY_FIFO;
                        recorder_mode |= sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_MEMORY;

                        if (num_images < 4) throw new Camera_Exception(0xA0163006);

                        if (file_path != "" && file_path != null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.tif:
                    {
                        single_image = false;

                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_FILE_TIF;
                        recorder_mode = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_FILE;
                        compression = 1;

                        if (file_path == "" || file_path == null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.multitif:
                    {
                        single_image = false;

                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_FILE_MULTITIF;
                        recorder_mode = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_FILE;
                        compression = 1;

                        if (file_path == "" || file_path == null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.pcoraw:
                    {
                        single_image = false;

                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_FILE_PCORAW;
                        recorder_mode = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_FILE;
                        compression = 1;

                        if (file_path == "" || file_path == null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.b16:
                    {
                        single_image = false;

                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_FILE_B16;
                        recorder_mode = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_FILE;
                        compression = 1;

                        if (file_path == "" || file_path == null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.dicom:
                    {
                        single_image = false;

                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_FILE_DICOM;
                        recorder_mode = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_FILE;
                        compression = 1;

                        if (file_path == "" || file_path == null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.multidicom:
                    {
                        single_image = false;

                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_FILE_MULTIDICOM;
                        recorder_mode = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_FILE;
                        compression = 1;

                        if (file_path == "" || file_path == null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                case RecordMode.camram_ring:
                case RecordMode.camram_segment:
                    {
                        single_image = false;

                        recorder_mode = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_CAMRAM;
                        recorder_type = sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_CAMRAM_SEQUENTIAL;
                        segment = getCamRamSegment();

                        if (file_path != "" && file_path != null)
                            throw new Camera_Exception(0xA016301D);
                    }
                    break;

                default:
                    {
                        throw new Camera_Exception(0xA0163001);
                    }
            }


            string base_filename = "";
            uint[] tmp_rec_buffer_size = new uint[] { _recorder_buffer_size };

            if (recorder_mode == sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_FILE && (path == "" || path == null))
                throw new Camera_Exception("File Path can not be empty or invalid when using File mode.");

            if (path == "" || path == null)
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderCreate(ref _rec, ref _sdk, IntPtr.Zero, 1, recorder_mode, base_filename, tmp_rec_buffer_size);
            else
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderCreate(ref _rec, ref _sdk, IntPtr.Zero, 1, recorder_mode, path, tmp_rec_buffer_size);

            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            _recorder_buffer_size = tmp_rec_buffer_size[0];

            if (num_images > _recorder_buffer_size)
            {
                num_images = (int)_recorder_buffer_size;
            }

            tmp_rec_buffer_size = new uint[] { (uint)num_images };

            ushort[] segments = new ushort[] { (ushort)segment };
            if (segment != 0)
            {
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderInit(_rec, tmp_rec_buffer_size, 1, recorder_type, compression, file_path, segments);
            }
            else
            {
                err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderInit(_rec, tmp_rec_buffer_size, 1, recorder_type, compression, file_path, (ushort[])null);
            }
            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                throw new Camera_Exception(err);
            }

            _updateAutoExposure(true);

            err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderStartRecord(_rec, _sdk);
            if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);

            foreach(DataFormat df in _do_auto_minmax_map.Keys.ToList())
                _do_auto_minmax_map[df] = true;

            if (single_image)
            {
                while (true)
                {
                    bool recording = false;
                    IntPtr pRecording = Marshal.AllocHGlobal(Marshal.SizeOf(recording));
                    Marshal.StructureToPtr(recording, pRecording, false);
                    err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetStatus(_rec, _sdk, pRecording, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                    if (err != sysalio_err.SYSALIO_NOERROR)
                    {
                        Marshal.FreeHGlobal(pRecording);
                        throw new Camera_Exception(err);
                    }
                    recording = Marshal.PtrToStructure<bool>(pRecording);
                    Marshal.FreeHGlobal(pRecording);
                    if (recording == false)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1);
                }
            }
        }



        // Allow access to more properties
        public string cameraName
        {
            get { return _camera_name; }
        }
        public uint cameraSerial
        {
            get { return _camera_type.dwSerialNumber; }
        }
        public CameraInterface cameraInterface
        {
            get { return _camera_interface; }
        }
        public IntPtr sdk { get { return _sdk; } }
        public IntPtr rec { get { return _rec; } }
        public IntPtr getConv(DataFormat data_format) {
            if (_conv_map.ContainsKey(data_format))
                return _conv_map[data_format];
            else
                return IntPtr.Zero;
        }

        // HELPER FUNCTIONS:
        private uint _dynResToPixelFormat(uint dyn_res)
        {
            switch (dyn_res)
            {
                case 8:
                    return 0x00000010;
                case 10:
                    return 0x00000008;
                case 12:
                    return 0x00000004;
                case 14:
                    return 0x00000002;
                case 16:
                    return 0x00000001;
                default:
                    throw new Camera_Exception("Unknown dynamic resolution: " + dyn_res.ToString());
            }
        }

        private void _updateAutoExposure(bool force = false)
        {
            if (_rec != IntPtr.Zero)
            {
                uint err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderSetAutoExpRegions(_rec, _sdk, (ushort)_auto_exp.region, IntPtr.Zero, IntPtr.Zero, 0);
                if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                if (isRecording() || force)
                {
                    uint max_exp_time = uint.MaxValue;
                    uint min_exp_time = uint.MaxValue;
                    ushort exp_time_base = 65535;

                    _calc_time_base(_auto_exp.max_exposure_s, ref max_exp_time, ref exp_time_base);

                    min_exp_time = (uint)Math.Round(_auto_exp.min_exposure_s * Math.Pow(10, 9 - 3 * exp_time_base));
                    err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderSetAutoExposure(_rec, _sdk, _auto_exp_state, _auto_exp_smoothness, min_exp_time, max_exp_time, exp_time_base);
                    if (err != sysalio_err.SYSALIO_NOERROR) throw new Camera_Exception(err);
                }
            }
        }

        private sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_SensorInfo _getSensorinfo()
        {
            sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_SensorInfo sensorinfo = new sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_SensorInfo();
            sensorinfo.wSize = (ushort)Marshal.SizeOf(sensorinfo);

            ushort value = ushort.MaxValue;
            uint err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetBitAlignment(_sdk, ref value);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);
            if (value == 0)
                sensorinfo.iSensorInfoBits |= 2;

            if ((_camera_description.wSensorTypeDESC & 1) != 0)
            {
                sensorinfo.iSensorInfoBits |= 1;
            }

            double[] color_corr_mat = new double[9] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            if ((_camera_description.dwGeneralCapsDESC1 & 0x00020000) != 0)
            {
                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetColorCorrectionMatrix(_sdk, color_corr_mat);
                if (err != sysalio_err.SYSALIO_NOERROR)
                    throw new Camera_Exception(err);
            }

            sensorinfo.iConversionFactor = 0;
            sensorinfo.iDataBits = _camera_description.wDynResDESC;

            ushort sensor_dark_offset = 100;
            err = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetSensorDarkOffset(_sdk, ref sensor_dark_offset);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);
            sensorinfo.iDarkOffset = sensor_dark_offset;

            sensorinfo.strColorCoeff = new sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SRGBCOLCORRCOEFF
            {
                da11 = color_corr_mat[0],
                da12 = color_corr_mat[1],
                da13 = color_corr_mat[2],

                da21 = color_corr_mat[3],
                da22 = color_corr_mat[4],
                da23 = color_corr_mat[5],

                da31 = color_corr_mat[6],
                da32 = color_corr_mat[7],
                da33 = color_corr_mat[8]
            };

            sensorinfo.iCamNum = 0;
            sensorinfo.hCamera = _sdk;
            sensorinfo.wSize = (ushort)Marshal.SizeOf(sensorinfo);

            return sensorinfo;
        }

        private IntPtr _raw_image_To_IntPtr(Image image)
        {
            IntPtr ptr;
            if (image.raw_is8Bit())
            {
                ptr = Marshal.AllocHGlobal(image.raw_vector_8bit().Length);
                Marshal.Copy(image.raw_vector_8bit(), 0, ptr, image.raw_vector_8bit().Length);
            }
            else
            {
                ptr = Marshal.AllocHGlobal(image.raw_vector_16bit().Length * 2);
                Marshal.Copy((Int16[])(object)image.raw_vector_16bit(), 0, ptr, image.raw_vector_16bit().Length);
            }

            return ptr;
        }

        private void _intPtr_To_image(IntPtr input, ref Image image)
        {
            if (_raw_format_mode == RawFormat.UInt16)
            {
                Marshal.Copy(input, (Int16[])(object)image.raw_vector_16bit(), 0, image.raw_vector_16bit().Length);
            }
            else
            {
                Marshal.Copy(input, (Byte[])image.raw_vector_8bit(), 0, image.raw_vector_8bit().Length);
            }
        }
        private void _calc_time_base(double time, ref uint time_calculated, ref ushort base_calculated)
        {
            if (time < 4e-3)
            {
                base_calculated = 0;
                time_calculated = (uint)(time * 1e9);
            }
            else if (time < 4.0)
            {
                base_calculated = 1;
                time_calculated = (uint)(time * 1e6);
            }
            else
            {
                base_calculated = 2;
                time_calculated = (uint)(time * 1e3);
            }
        }
        private void _scan_for_camera(CameraInterface cameraInterface)
        {
            uint err = sysalio_err.SYSALIO_NOERROR;

            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_OpenStruct OC = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_OpenStruct()
            {
                wCameraNumAtInterface = 0,
                wCameraNumber = 0,
                wInterfaceType = 0
            };
            OC.wSize = (ushort)Marshal.SizeOf(OC);
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(OC));

            if (cameraInterface == CameraInterface.Any)
            {
                foreach (CameraInterface camint in Enum.GetValues(typeof(CameraInterface)))
                {
                    OC.wInterfaceType = (ushort)camint;

                    for (ushort i = 0; i < 64; ++i)
                    {
                        OC.wCameraNumAtInterface = i;
                        OC.wCameraNumber = i;
                        Marshal.StructureToPtr(OC, ptr, false);

                        err = sysalio.sdk.SYSALIO_SDK.SYSALIO_OpenCameraEx(ref _sdk, ptr);
                        OC = Marshal.PtrToStructure<sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_OpenStruct>(ptr);
                        if (err == sysalio_err.SYSALIO_NOERROR)
                        {
                            Marshal.FreeHGlobal(ptr);
                            _camera_interface = camint;
                            return;
                        }
                        else if (sysalio_err.CheckErrorCode(err, sysalio_err.SYSALIO_ERROR.SYSALIO_ERROR_DRIVER_NOTINIT))
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                OC.wInterfaceType = (ushort)cameraInterface;
                Marshal.StructureToPtr(OC, ptr, false);

                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_OpenCameraEx(ref _sdk, ptr);
                Marshal.FreeHGlobal(ptr);
                if (err == sysalio_err.SYSALIO_NOERROR)
                {
                    _camera_interface = cameraInterface;
                    return;
                }
            }
            throw new Camera_Exception(err);
        }

        private void _scan_for_camera_SN(CameraInterface cameraInterface, uint serial)
        {
            uint err = sysalio_err.SYSALIO_NOERROR;

            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_OpenStruct OC = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_OpenStruct()
            {
                wCameraNumAtInterface = 0,
                wCameraNumber = 0,
                wInterfaceType = 0,
                dwOpenFlags = new uint[10]
            };
            OC.wSize = (ushort)Marshal.SizeOf(OC);
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(OC));

            if (cameraInterface == CameraInterface.Any)
            {
                foreach (CameraInterface camint in Enum.GetValues(typeof(CameraInterface)))
                {
                    OC.wInterfaceType = 0x8002;
                    OC.dwOpenFlags[0] = (ushort)camint;
                    OC.dwOpenFlags[1] = serial;
                    Marshal.StructureToPtr(OC, ptr, false);

                    err = sysalio.sdk.SYSALIO_SDK.SYSALIO_OpenCameraEx(ref _sdk, ptr);
                    OC = Marshal.PtrToStructure<sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_OpenStruct>(ptr);
                    if (err == sysalio_err.SYSALIO_NOERROR)
                    {
                        Marshal.FreeHGlobal(ptr);
                        _camera_interface = camint;
                        return;
                    }
                }
            }
            else
            {
                OC.wInterfaceType = 0x8002;
                OC.dwOpenFlags[0] = (ushort)cameraInterface;
                OC.dwOpenFlags[1] = serial;
                Marshal.StructureToPtr(OC, ptr, false);

                err = sysalio.sdk.SYSALIO_SDK.SYSALIO_OpenCameraEx(ref _sdk, ptr);
                Marshal.FreeHGlobal(ptr);
                if (err == sysalio_err.SYSALIO_NOERROR)
                {
                    _camera_interface = cameraInterface;
                    return;
                }
            }
            throw new Camera_Exception("Camera not found", 0xA0163013);
        }


        /*
         * Calculates the offset of the provided data depending on the offset of the roi and the hard roi defined by the camera
         */
        private int _calculate_color_mode(Roi roi)
        {
            if(_camera_description.wColorPatternDESC== 0)
            {
                return 0;
            }
            else
            {
                long hard_offset_x = (long)_hard_roi.x0 - 1 + (long)roi.x0 - 0;
                long hard_offset_y = (long)_hard_roi.y0 - 1 + (long)roi.y0 - 0;


                int[,,] col_pattern = new int[4, 2, 2]{
                    { { 3, 2 }, { 1, 0 } },
                    { { 2, 3 }, { 0, 1 } },
                    { { 1, 0 }, { 3, 2 } },
                    { { 0, 1 }, { 2, 3 } }
                };

                int pattern_idx = _camera_description.wColorPatternDESC & 0xF;
                // Check if within valid range
                if (pattern_idx < 1 || pattern_idx > 4) // Should not happen at all
                    pattern_idx = 1;
                pattern_idx--;

                // Get respective Bayer Pattern
                pattern_idx = col_pattern[pattern_idx, hard_offset_y & 1, hard_offset_x & 1];

                return pattern_idx;
            }
        }


        private void _set_auto_min_max(ref Image image_ref, DataFormat data_format)
        {
            uint err = sysalio_err.SYSALIO_NOERROR;

            sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_Display display = new sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_Display();
            display.wSize = (ushort)Marshal.SizeOf(display);
            err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertGetDisplay(_conv_map[data_format], ref display);
            if (err != (uint)sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            float max_val = image_ref.raw_vector_16bit().Max();
            float min_val = image_ref.raw_vector_16bit().Min();
            if (min_val == max_val && min_val != 0)
                min_val--;

            display.iScale_max = (int)max_val;
            display.iScale_min = (int)min_val;

            err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertSetDisplay(_conv_map[data_format], ref display);
            if (err != (uint)sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);
        }

        // Return true if changes were applied!
        private bool _check_min_max_scale(DataFormat data_format)
        {
            if (isColored() == false)
                return false;
            if (!(data_format== DataFormat.BGR8 || data_format== DataFormat.BGRA8))
                return false;

            // Correct if necessary
            ConvertControlColor ccc = (ConvertControlColor)_conv_ctrl_map[data_format];

            float rcoeff = 0, bcoeff = 0, gcoeff = 0;
            uint pErr = sysalio.convert.SYSALIO_CONVERT.SYSALIO_GetMaxLimit(ref rcoeff, ref gcoeff, ref bcoeff, ccc.color_temperature, ccc.color_tint, _camera_description.wDynResDESC);
            if (pErr != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(pErr);

            float[] color_coeffs = new float[] { rcoeff, gcoeff, bcoeff };
            float max_mult = color_coeffs.Max();
            float min_mult = color_coeffs.Min();

            _conv_maxmax = (int)(((1 << _camera_description.wDynResDESC) - 1) / max_mult);
            _conv_maxmin = (int)(ccc.max_limit * min_mult);

            _conv_minmax = _conv_maxmin;
            _conv_maxmin = ccc.max_limit - _conv_maxmin + ccc.min_limit;
            if (_conv_minmax < ccc.min_limit) _conv_minmax = ccc.min_limit + 1;

            bool correction = false;

            if (ccc.max_limit > _conv_maxmax)
            {
                ccc.max_limit = _conv_maxmax;
                correction = true;
            }
            if (ccc.max_limit < _conv_maxmin)
            {
                ccc.max_limit = _conv_maxmin;
                correction = true;
            }
            if (ccc.min_limit > _conv_minmax)
            {
                ccc.min_limit = _conv_minmax;
                correction = true;
            }

            return correction;
        }

        private void _updateDisplaySettings(DataFormat data_format)
        {
            if (_conv_map == null)
            {
                throw new Camera_Exception("Converter is not initialized.");
            }
            if (_conv_map.ContainsKey(data_format) == false)
            {
                throw new Camera_Exception("Data format is not supported by the camera!");
            }

            sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_Display display = new sysalio.convert.SYSALIO_CONVERT_STRUCTURES.SYSALIO_Display();
            display.wSize = (ushort)Marshal.SizeOf(display);
            uint err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertGetDisplay(_conv_map[data_format], ref display);
            if (err != (uint)sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);

            display.iContrast = 0;

            if (_conv_ctrl_map[data_format] is ConvertControlMono)
            {
            }
            else if (_conv_ctrl_map[data_format] is ConvertControlColor)
            {
                display.iColor_temp = ((ConvertControlColor)(_conv_ctrl_map[data_format])).color_temperature;
                display.iColor_saturation = ((ConvertControlColor)(_conv_ctrl_map[data_format])).color_saturation;
                display.iColor_vibrance = ((ConvertControlColor)(_conv_ctrl_map[data_format])).color_vibrance;
                display.iColor_tint = ((ConvertControlColor)(_conv_ctrl_map[data_format])).color_tint;
            }
            else if (_conv_ctrl_map[data_format] is ConvertControlPseudoColor)
            {
                display.iColor_temp = ((ConvertControlPseudoColor)(_conv_ctrl_map[data_format])).color_temperature;
                display.iColor_saturation = ((ConvertControlPseudoColor)(_conv_ctrl_map[data_format])).color_saturation;
                display.iColor_vibrance = ((ConvertControlPseudoColor)(_conv_ctrl_map[data_format])).color_vibrance;
                display.iColor_tint = ((ConvertControlPseudoColor)(_conv_ctrl_map[data_format])).color_tint;
            }
            else
            {
                throw new Camera_Exception("Unkown Convert Type. Check if it was intialized correctly");
            }

            if (_conv_ctrl_map[data_format].auto_minmax)
            {
                display.iScale_min = _conv_ctrl_map[data_format].min_limit;
                display.iScale_max = _conv_ctrl_map[data_format].max_limit;
            }
            display.iGamma = (int)(_conv_ctrl_map[data_format].gamma * 100.0);
            display.iContrast = _conv_ctrl_map[data_format].contrast;
            display.wSize = (ushort)Marshal.SizeOf(display);

            err = sysalio.convert.SYSALIO_CONVERT.SYSALIO_ConvertSetDisplay(_conv_map[data_format], ref display);
            if (err != (uint)sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);
        }

        private void _set_cam_ram_segment(ushort segment)
        {
            if (hasRam() == false)
                throw new Camera_Exception("Camera does not support CamRam!", 0x80167006);

            uint err = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetActiveRamSegment(_sdk, segment);
            if (err != sysalio_err.SYSALIO_NOERROR)
                throw new Camera_Exception(err);
        }

        private bool _rec_is_cam_ram()
        {
            uint recorder_mode = 0;

            IntPtr pRecorder = Marshal.AllocHGlobal(Marshal.SizeOf(recorder_mode));
            Marshal.StructureToPtr(recorder_mode, pRecorder, false);
            uint err = sysalio.recorder.SYSALIO_RECORDER.SYSALIO_RecorderGetSettings(_rec, _sdk, pRecorder, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            recorder_mode = Marshal.PtrToStructure<uint>(pRecorder);
            if (err != sysalio_err.SYSALIO_NOERROR)
            {
                Marshal.FreeHGlobal(pRecorder);
                throw new Camera_Exception(err);
            }
            Marshal.FreeHGlobal(pRecorder);
            if (((recorder_mode & 0xFFFF0000) >> 16 & sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_CAMRAM) == sysalio.recorder.SYSALIO_RECORDER_DEFINES.SYSALIO_RECORDER_MODE_CAMRAM)
                return true;
            else
                return false;
        }



        // Internal variables -------------------->>
        // Camera Reference Objects

        private IntPtr _sdk = IntPtr.Zero;
        private IntPtr _rec = IntPtr.Zero;
        private IntPtr _lens = IntPtr.Zero;

        ushort _double_image_factor = 1;

        uint _current_image_number = 0;
        uint _recorder_buffer_size = 0xFFFFFFFF;
        bool _metadata_mode_on = false;
        bool _timestamp_mode_binary = false;
        RawFormat _raw_format_mode = RawFormat.UInt16;

        ushort _segment = 0;

        // Camera Description Information
        private sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Description _camera_description;
        private sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_CameraType _camera_type;
        private string _camera_name;
        private CameraInterface _camera_interface;
        private Roi _hard_roi;

        // Convert Objects
        Dictionary<DataFormat, IntPtr> _conv_map;
        Dictionary<DataFormat, ConvertControl> _conv_ctrl_map;
        Dictionary<DataFormat, bool> _do_auto_minmax_map;

        int _conv_maxmax = 0;
        int _conv_maxmin = 0;
        int _conv_minmax = 0;

        private bool disposed = true;

        // Automatic exposure
        bool _auto_exp_state = false;
        AutoExposure _auto_exp = new AutoExposure();
        const int _auto_exp_smoothness = 3;

    }
}
#endif
