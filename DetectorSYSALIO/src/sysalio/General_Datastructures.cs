/*
 * Holds the plain data types passed around the camera wrapper: a region of interest with its size
 * arithmetic, binning, configuration and capability records, conversion settings and auto exposure
 * limits. Many fields start at the SDK's invalid markers or NaN, so unset values stay
 * distinguishable from real ones. Image owns two buffers, a raw one sized from the Roi and a
 * converted one sized by the DataFormat, plus metadata and timestamp records whose initialized
 * field says whether they hold data. The constructor or resize allocate both buffers, and
 * validAllocation tells whether an existing Image already fits a requested shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace sysalio
{
    public class Binning
    {
        /// <summary>
        /// Both factors start at the 16-bit invalid marker and mean nothing until set.
        /// </summary>
        public UInt16 vert = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public UInt16 horz = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public BinningMode mode = BinningMode.sum;

        public Binning()
        {

        }
    }

    /// <summary>
    /// Inclusive pixel rectangle: x1 and y1 are the last column and row, so width and height each
    /// add one. Example: Roi(0, 0, 9, 4) is 10 by 5 pixels, size 50.
    /// </summary>
    public class Roi
    {
        public UInt64 x0 = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public UInt64 y0 = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public UInt64 x1 = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public UInt64 y1 = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;

        public Roi(UInt64 x0, UInt64 y0, UInt64 x1, UInt64 y1)
        {
            this.x0 = x0;
            this.y0 = y0;
            this.x1 = x1;
            this.y1 = y1;
        }

        public UInt64 width()
        {
            // Unsigned arithmetic: if x1 is below x0 the subtraction wraps to a huge value in an
            // unchecked context and throws in a checked one.
            return x1 - x0 + 1;
        }

        public UInt64 height()
        {
            return y1 - y0 + 1;
        }

        public UInt64 size()
        {
            return width() * height();
        }

        public UInt64 evenPaddedWidth()
        {
            // pads the width up to the next multiple of four, 10 -> 12, 25 -> 28, 12 -> 16
            return width() + (4 - width() % 4);
        }

        /// <summary>
        /// Element count of a row-padded buffer: for Roi(0, 0, 9, 4) it is 12 * 5 = 60. Image uses
        /// it for the Mono8, BGR8 and BGR16 converted buffers.
        /// </summary>
        public UInt64 paddedSize()
        {
            return evenPaddedWidth() * height();
        }
    }

    /// <summary>
    /// Requested camera settings. roi, binning and auto_exposure stay null until assigned, and
    /// unset numbers keep NaN or the SDK invalid markers.
    /// </summary>
    public class Configuration
    {
        public Roi roi;
        public Binning binning;
        public AutoExposure auto_exposure;
        public double exposure_time_s = System.Double.NaN;
        public double delay_time_s = System.Double.NaN;
        public UInt16 timestamp_mode = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public UInt32 pixelrate = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE32;
        public UInt16 trigger_mode = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public UInt16 acquire_mode = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public UInt16 metadata_mode = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public UInt16 noise_filter_mode = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public UInt32 pixel_format = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;

        public Configuration()
        {

        }
    }

    /// <summary>
    /// Camera capability record: exposure and delay limits in seconds, ROI size limits and steps,
    /// feature flags, and lists of supported values. The four lists stay null until filled.
    /// </summary>
    public class Description
    {
        public UInt32 serial = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE32;
        public UInt16 type = 0;
        public UInt16 sub_type = 0;
        public UInt16 interface_type = 0;
        public double min_exposure_time_s = System.Double.NaN;
        public double max_exposure_time_s = System.Double.NaN;
        public double min_exposure_step_s = System.Double.NaN;
        public double min_delay_time_s = System.Double.NaN;
        public double max_delay_time_s = System.Double.NaN;
        public double min_delay_step_s = System.Double.NaN;
        public UInt64 min_width = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE64;
        public UInt64 min_height = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE64;
        public UInt64 max_width = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE64;
        public UInt64 max_height = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE64;
        public UInt64 roi_step_horz = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE64;
        public UInt64 roi_step_vert = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE64;
        public bool roi_symmetric_horz = false;
        public bool roi_symmetric_vert = false;
        public UInt16 bit_resolution = sdk.SYSALIO_SDK.SYSALIO_INVALID_VALUE16;
        public bool has_timestamp_mode = false;
        public bool has_timestamp_mode_ascii_only = false;
        public bool has_trigger_mode_extexpctrl = false;
        public bool has_acquire_mode = false;
        public bool has_ext_acquire_mode = false;
        public bool has_metadata_mode = false;
        public bool has_ram = false;
        public bool has_average_binning = false;
        public List<UInt32> pixelrate_vec;
        public List<UInt16> binning_horz_vec;
        public List<UInt16> binning_vert_vec;
        public List<UInt32> pixel_format_vec;

        public Description()
        {

        }
    }

    /// <summary>
    /// Base for the mono, color and pseudo-color variants below, each of which only adds its own
    /// fields. Being abstract, it is only ever created through one of those subclasses.
    /// </summary>
    public abstract class ConvertControl
    {
        public bool sharpen = true;
        public bool adaptive_sharpen = true;
        public bool flip_vertical = true;
        public bool auto_minmax = true;
        public int min_limit = 0;
        public int max_limit = 20000;
        public double gamma = 1.0;
        public int contrast = 0;
        public int add_conv_flags = 0;
    }

    public class ConvertControlMono : ConvertControl
    {
        public ConvertControlMono()
        {

        }
    }

    public class ConvertControlColor : ConvertControl
    {
        public bool sysalio_debayer_algorithm = false;
        public int color_temperature = 6500;
        public int color_saturation = 0;
        public int color_vibrance = 0;
        public int color_tint = 0;

        public ConvertControlColor()
        {

        }
    }

    public class ConvertControlPseudoColor : ConvertControl
    {
        /// <summary>
        /// Stays null until a file path is assigned.
        /// </summary>
        public string lut_file;
        public int color_temperature = 6500;
        public int color_saturation = 0;
        public int color_vibrance = 0;
        public int color_tint = 0;

        public ConvertControlPseudoColor()
        {

        }
    }

    public class AutoExposure
    {
        public AutoExposureRegion region = AutoExposureRegion.balanced;
        /// <summary>
        /// Bounds are in seconds, so the defaults span 1 ms to 100 ms.
        /// </summary>
        public double min_exposure_s = 1e-3;
        public double max_exposure_s = 100e-3;

        public AutoExposure()
        {

        }
    }

    /// <summary>
    /// Frame container that keeps the Roi, the data format and both buffers in step. The format and
    /// Roi describe the buffers only after the constructor or resize has set all of them.
    /// </summary>
    public class Image
    {
        private Variant raw_data_;
        private Variant data_;
        private DataFormat data_format_ = DataFormat.Undefined;
        private Roi roi_;
        private sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_METADATA_STRUCT meta_data;
        private sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_TIMESTAMP_STRUCT timestamp;
        UInt32 recorder_image_number_ = 0;

        /// <summary>
        /// Only the array named by format is the live buffer; the other may be null or left over
        /// from an earlier allocation.
        /// </summary>
        private struct Variant
        {
            public RawFormat format;
            public byte[] image8_t;
            public UInt16[] image16_t;
        }

        /// <summary>
        /// Leaves roi_ null and both buffers unallocated, so width, height and size throw until
        /// resize sets them.
        /// </summary>
        public Image() { }

        public Image(Roi roi, DataFormat data_format, RawFormat raw_format)
        {
            data_format_ = data_format;
            roi_ = roi;

            this.raw_data_.format = raw_format;

            // The raw buffer is unpadded, one element per pixel.
            if (raw_format == RawFormat.Byte && data_format_ != DataFormat.CompressedMono8)
            {
                this.raw_data_.image8_t = new byte[roi.size()];
            }
            else if (raw_format == RawFormat.UInt16 && data_format_ != DataFormat.CompressedMono8)
            {
                this.raw_data_.image16_t = new UInt16[roi.size()];
            }
            else if (data_format_ == DataFormat.CompressedMono8)
            {
                // Compressed frames get no separate raw buffer: raw_vector_8bit hands out
                // data_.image8_t instead, and the raw format is forced to Byte whatever was
                // passed.
                this.raw_data_.format = RawFormat.Byte;
            }
            else
            {
                // Reached only for a raw format other than Byte or UInt16 combined with a
                // non-compressed data format.
                throw new Camera_Exception("Unkown Raw Format in Image Constructor");
            }

            // The converted buffer's element type follows the data format alone: Mono16 and BGR16
            // get UInt16 arrays, every other defined format gets bytes.
            data_.format = is8Bit() ? RawFormat.Byte : RawFormat.UInt16;
            // Sizes with Roi(0, 0, 9, 4): Mono8 gets 60 bytes and BGR8 gets 3 * 60 = 180, both
            // padded; BGRA8 stays unpadded at 4 * 50 = 200.
            switch (data_format_)
            {
                case DataFormat.Undefined:
                    // The raw buffer has already been allocated when this throws.
                    throw new Camera_Exception("Undefined Data Format in Image Constructor");
                case DataFormat.Mono8:
                    this.data_.image8_t = new byte[roi.paddedSize()];
                    break;
                case DataFormat.Mono16:
                    this.data_.image16_t = new UInt16[roi.size()];
                    break;
                case DataFormat.BGR8:
                    this.data_.image8_t = new byte[3 * roi.paddedSize()];
                    break;
                case DataFormat.BGRA8:
                    this.data_.image8_t = new byte[4 * roi.size()];
                    break;
                case DataFormat.BGR16:
                    this.data_.image16_t = new UInt16[3 * roi.paddedSize()];
                    break;
                case DataFormat.CompressedMono8:
                    this.data_.image8_t = new byte[roi.size()];
                    break;
                default:
                    throw new Camera_Exception("Unkown Data Format in Image Constructor");
            }
        }

        public bool is8Bit()
        {
            return (data_format_ == DataFormat.BGR8) || (data_format_ == DataFormat.CompressedMono8) ||
                            (data_format_ == DataFormat.Mono8) || (data_format_ == DataFormat.BGRA8);
        }

        public bool is16Bit()
        {
            return (data_format_ == DataFormat.BGR16) || (data_format_ == DataFormat.Mono16);
        }

        public bool isColored()
        {
            return (data_format_ == DataFormat.BGRA8) || (data_format_ == DataFormat.BGR8) || (data_format_ == DataFormat.BGR16);
        }

        public DataFormat getDataFormat
        {
            get { return data_format_; }
        }

        public bool raw_is8Bit()
        {
            return raw_data_.format == RawFormat.Byte;
        }

        public bool raw_is16Bit()
        {
            return raw_data_.format == RawFormat.UInt16;
        }

        public UInt64 width()
        {
            return roi_.width();
        }

        public UInt64 height()
        {
            return roi_.height();
        }

        /// <summary>
        /// Returns true only when the format, raw format and pixel count match and the converted
        /// buffer has the length the format needs. The pixel check compares areas, so Rois of 10 by
        /// 5 and 5 by 10 both pass it; the padded Mono8, BGR8 and BGR16 checks then depend on the
        /// requested width.
        /// </summary>
        public bool validAllocation(Roi roi, DataFormat data_format, RawFormat raw_format)
        {
            if (this.data_format_ != data_format) return false;
            if (this.raw_data_.format != raw_format) return false;
            if (this.roi_.size() != roi.size()) return false;

            switch (data_format)
            {
                // Undefined never counts as a valid allocation.
                case DataFormat.Undefined:
                    break;
                case DataFormat.Mono8:
                    if (data_.format == RawFormat.Byte && (UInt64)data_.image8_t.Count() == roi.paddedSize()) return true;
                    break;
                case DataFormat.Mono16:
                    // Compares this image's converted buffer length, which the constructor and
                    // resize set to roi.size() for Mono16.
                    if (this.size() == roi.size()) return true;
                    break;
                case DataFormat.BGR8:
                    if (data_.format == RawFormat.Byte && (UInt64)data_.image8_t.Count() == 3 * roi.paddedSize()) return true;
                    break;
                case DataFormat.BGRA8:
                    if (data_.format == RawFormat.Byte && (UInt64)data_.image8_t.Count() == 4 * roi.size()) return true;
                    break;
                case DataFormat.BGR16:
                    if (data_.format == RawFormat.UInt16 && (UInt64)data_.image16_t.Count() == 3 * roi.paddedSize()) return true;
                    break;
                case DataFormat.CompressedMono8:
                    if (data_.format == RawFormat.Byte && (UInt64)data_.image8_t.Count() == roi.size()) return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Reallocates the converted buffer first, then the raw one, always as new arrays.
        /// Undefined leaves the converted buffer untouched but still records Undefined as the
        /// format. A raw format other than Byte or UInt16 leaves the raw buffer and its format
        /// unchanged instead of throwing as the constructor does.
        /// </summary>
        public void resize(Roi roi, DataFormat data_format, RawFormat raw_format)
        {
            switch (data_format)
            {
                case DataFormat.Undefined:
                    break;
                case DataFormat.Mono8:
                    this.data_.image8_t = new byte[roi.paddedSize()];
                    data_.format = RawFormat.Byte;
                    break;
                case DataFormat.Mono16:
                    this.data_.image16_t = new UInt16[roi.size()];
                    data_.format = RawFormat.UInt16;
                    break;
                case DataFormat.BGR8:
                    this.data_.image8_t = new byte[3 * roi.paddedSize()];
                    data_.format = RawFormat.Byte;
                    break;
                case DataFormat.BGRA8:
                    this.data_.image8_t = new byte[4 * roi.size()];
                    data_.format = RawFormat.Byte;
                    break;
                case DataFormat.BGR16:
                    this.data_.image16_t = new UInt16[3 * roi.paddedSize()];
                    data_.format = RawFormat.UInt16;
                    break;
                case DataFormat.CompressedMono8:
                    this.data_.image8_t = new byte[roi.size()];
                    data_.format = RawFormat.Byte;
                    break;
                default:
                    // Throws before any field has changed, so the image keeps its previous shape.
                    throw new Camera_Exception("Unkown Data Format in Image Constructor");
            }

            if (raw_format == RawFormat.Byte && data_format != DataFormat.CompressedMono8)
            {
                this.raw_data_.image8_t = new byte[roi.size()];
                raw_data_.format = RawFormat.Byte;
            }
            else if (raw_format == RawFormat.UInt16 && data_format != DataFormat.CompressedMono8)
            {
                this.raw_data_.image16_t = new UInt16[roi.size()];
                raw_data_.format = RawFormat.UInt16;
            }
            else if (data_format == DataFormat.CompressedMono8)
            {
                // Raw arrays from an earlier shape stay in place, but raw_vector_8bit no longer
                // reads them for compressed data.
                this.raw_data_.format = RawFormat.Byte;
            }

            // The format and Roi are recorded last, so width, height and validAllocation reflect
            // the new shape only once both buffers exist.
            this.data_format_ = data_format;
            this.roi_ = roi;
        }

        public void setRecorderImageNumber(UInt32 recorder_image_number)
        {
            recorder_image_number_ = recorder_image_number;
        }

        public UInt32 getRecorderImageNumber()
        {
            return recorder_image_number_;
        }

        public void setMetaData(sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_METADATA_STRUCT _meta_data)
        {
            // Marks the stored record as holding data and sets wSize to the unmanaged byte size of
            // metaData.
            meta_data = _meta_data;
            meta_data.initialized = true;
            meta_data.metaData.wSize = (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(meta_data.metaData);
        }

        public sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_METADATA_STRUCT initMetaData()
        {
            // Starts from a fresh record, flags it and sets wSize, then returns it.
            meta_data = new sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_METADATA_STRUCT();
            meta_data.initialized = true;
            meta_data.metaData.wSize = (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(meta_data.metaData);
            return meta_data;
        }

        public void clearMetaData()
        {
            // Returns early when no record is flagged as present.
            if (!meta_data.initialized) return;
            
            meta_data = new sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_METADATA_STRUCT();
        }

        public sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_METADATA_STRUCT getMetaData()
        {
            // wSize is refreshed only on flagged records; an unset record comes back as stored.
            if(meta_data.initialized) meta_data.metaData.wSize = (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(meta_data.metaData);
            return meta_data;
        }

        /// <summary>
        /// Returns a reference to the field itself, so writes through it change this image's record
        /// directly.
        /// </summary>
        public ref sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_METADATA_STRUCT getMetaDataRef()
        {
            if (meta_data.initialized) meta_data.metaData.wSize = (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(meta_data.metaData);
            return ref meta_data;
        }

        public void setTimestamp(sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_TIMESTAMP_STRUCT _timestamp)
        {
            timestamp = _timestamp;
            timestamp.initialized = true;
            timestamp.timestamp.wSize = (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(timestamp.timestamp);
        }

        public sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_TIMESTAMP_STRUCT initTimestamp()
        {
            timestamp = new sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_TIMESTAMP_STRUCT();
            timestamp.initialized = true;
            timestamp.timestamp.wSize = (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(timestamp.timestamp);
            return timestamp;
        }

        public void clearTimestamp()
        {
            if (!timestamp.initialized) return;

            // Only the flag is reset; unlike clearMetaData, the timestamp contents stay in the
            // field until replaced.
            timestamp.initialized = false;
        }

        public sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_TIMESTAMP_STRUCT getTimestamp()
        {
            if(timestamp.initialized) timestamp.timestamp.wSize = (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(timestamp.timestamp);
            return timestamp;
        }

        public ref sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_TIMESTAMP_STRUCT getTimestampRef()
        {
            if (timestamp.initialized) timestamp.timestamp.wSize = (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(timestamp.timestamp);
            return ref timestamp;
        }

        /// <summary>
        /// Length of the converted buffer in elements, not bytes: a BGR16 image with Roi(0, 0, 9,
        /// 4) reports 3 * 60 = 180.
        /// </summary>
        public UInt64 size()
        {
            return (ulong)(data_.format == RawFormat.Byte ? data_.image8_t.Length : data_.image16_t.Length);
        }

        public byte[] vector_8bit()
        {
            // Returns the image's own array, so writes through it change the image.
            if (data_.format == RawFormat.Byte)
            {
                return data_.image8_t;
            }
            else
            {
                throw new Camera_Exception("Image data does not contain 8bit data");
            }
        }

        public UInt16[] vector_16bit()
        {
            if (data_.format == RawFormat.Byte)
            {
                throw new Camera_Exception("Image data does not contain 16bit data");
            }
            else
            {
                // For Mono16 the raw buffer is returned in place of the converted one; both have
                // roi.size() elements.
                if (data_format_ == DataFormat.Mono16)
                {
                    return raw_data_.image16_t;
                }
                else
                {
                    return data_.image16_t;
                }
            }
        }

        public byte[] raw_vector_8bit()
        {
            // Compressed images have no separate raw buffer, so their converted byte array serves
            // as the raw data.
            if (raw_data_.format == RawFormat.Byte && data_format_ != DataFormat.CompressedMono8)
            {
                return raw_data_.image8_t;
            }
            else if (data_format_ == DataFormat.CompressedMono8)
            {
                return data_.image8_t;
            }
            else
            {
                throw new Camera_Exception("Image data does not contain 8bit raw data");
            }
        }

        public UInt16[] raw_vector_16bit()
        {
            // Compressed images always have raw format Byte, so they land here and throw.
            if (raw_data_.format == RawFormat.Byte)
            {
                throw new Camera_Exception("Image data does not contain 16bit raw data");
            }
            else
            {
                return raw_data_.image16_t;
            }
        }
    }
}
