/*
 * Exposes the native camera driver library atmcd64d.dll to C# as static members of one class,
 * together with the status codes, capability bit masks and mode values its functions exchange.
 * Most members are direct P/Invoke declarations that take raw pointers, so callers need an unsafe
 * context and memory that stays in place for the length of a call. The image, capability and
 * head-model helpers get scratch memory from UnmanagedMemory, call the pointer form of the same
 * function, and copy the result into managed arrays, strings or objects. They free the block
 * before their normal return. GetCapabilities yields an AndorCapabilities object whose masks are
 * tested with the enums and AC_ constants defined here. The uint results of the driver calls are
 * compared with the DRV_ constants.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Media.Effects;
using PeldaRa.Library.Tools;

namespace DetectorAndor
{
    /// <summary>
    /// Static wrapper over the camera driver library. Every driver call returns a status code that
    /// matches one of the DRV_ constants below, and DRV_SUCCESS (20002) is the only plain success
    /// value. Callers must test the returned value, because output pointers may be left untouched
    /// when a call fails.
    /// </summary>
    public class wrapper
    {
        #region "External functions"
        /// <summary>
        /// Private Windows imports that read and write the system clock as a SYSTEMTIME, passed by
        /// ref so that the address of the caller's variable goes to Windows. GetSystemTime reports
        /// UTC, and its result can be turned into a DateTime with GetDateTimeFromSystemTime below.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern void GetSystemTime(ref SYSTEMTIME lpSystemTime);

        /// <summary>
        /// The uint result carries the Win32 BOOL, which is nonzero on success. Windows accepts the
        /// new time only when the process holds the privilege to change the system time, and it
        /// reads the fields as UTC.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern uint SetSystemTime(ref SYSTEMTIME lpSystemTime);



        //Function declarations
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint AbortAcquisition();


        /// <summary>
        /// All atmcd64d.dll imports in this class share these settings: stdcall, lookup of the
        /// entry point by its exact name with no A or W suffix, and SetLastError so that
        /// Marshal.GetLastWin32Error can be read straight after a call. CharSet.Unicode does not
        /// alter raw char* arguments, which pass the address of 2-byte C# chars as they are.
        /// CancelWait takes no arguments, so its only result is the status code.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint CancelWait();

        /// <summary>
        /// CoolerOFF and CoolerON take no arguments and report only a status. IsCoolerOn reads the
        /// state back through an Int32 pointer, and SetCoolerMode takes a separate Int32 mode.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint CoolerOFF();

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint CoolerON();

        /// <summary>
        /// grey, red, green and blue each need a ushort buffer. info is the address of a
        /// ColorDemosaicInfo value, taken with &amp; on a local in unsafe code.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint DemosaicImage(ushort* grey, ushort* red, ushort* green, ushort* blue, ColorDemosaicInfo* info);

        /// <summary>
        /// The mode is a plain Int32. ulFeatures in AndorCapabilities carries an
        /// AC_FEATURES_KEEPCLEANCONTROL bit (0x0400) that can be tested first, and GetKeepCleanTime
        /// reads a float through a pointer.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint EnableKeepCleans(Int32 iMode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint FreeInternalMemory();

        /// <summary>
        /// This is the 32-bit form of the acquired-data read, and each element takes 4 bytes, so a
        /// 1024-pixel frame needs 4096 bytes. No managed helper in this class wraps it, so callers
        /// pin an int[] with fixed or pass stack memory.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetAcquiredData(Int32* arr, uint size);

        /// <summary>
        /// Pointer form behind the GetAcquiredData16(ref ushort[]) helper further down. C# picks
        /// this overload for a ushort* argument and the helper for a ref ushort[], so both can
        /// share the name.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetAcquiredData16(ushort* arr, uint size);

        /// <summary>
        /// Float form with 4 bytes per element: the same size per pixel as the Int32 form and twice
        /// that of the 16-bit form.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetAcquiredFloatData(float* arr, uint size);

        /// <summary>
        /// Both counts come back through Int32 pointers. In unsafe code they can be the addresses
        /// of two int locals, the same way GetTemperatureF passes the address of a float local.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetAcquisitionProgress(int* acc, int* series);

        /// <summary>
        /// One call fills three float outputs, in the order exposure, accumulate, kinetic.
        /// SetExposureTime, SetAccumulationCycleTime and SetKineticCycleTime each take a single
        /// float of the same type.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetAcquisitionTimings(float* exposure, float* accumulate, float* kinetic);

        /// <summary>
        /// A count goes in and an array comes out, so fptimes must point to at least inumTimes
        /// floats. GetNumberRingExposureTimes and GetMaximumNumberRingExposureTimes return counts
        /// of this kind through Int32 pointers.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetAdjustedRingExposureTimes(Int32 inumTimes, float* fptimes);

        /// <summary>
        /// An Int32 buffer with a uint size, the same parameter shape as GetAcquiredData and
        /// GetBackground.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetAllDMAData(Int32* arr, uint size);

        /// <summary>
        /// The caller owns the text buffer and states its size in length. Each C# char is 2 bytes,
        /// so stackalloc char[64] reserves 128 bytes. GetPreAmpGainText uses the same index,
        /// buffer, length pattern.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetAmpDesc(Int32 index, char* name, Int32 length);

        /// <summary>
        /// index selects the amplifier. GetNumberAmp counts the amplifiers, and GetAmpDesc reads
        /// the description for the same index.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetAmpMaxSpeed(Int32 index, float* speed);

        /// <summary>
        /// Declared with ref rather than a pointer, so safe code can pass an ordinary int variable
        /// and the marshaller passes its address. The Driver class calls a method of this name on
        /// its separate AndorSDK object, not this declaration.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint GetAvailableCameras(ref Int32 totalCameras);
        
        /// <summary>
        /// Reads into an Int32 buffer of the stated size. SetBackground takes the same pointer and
        /// size shape in the other direction.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetBackground(Int32* arr, uint size);

        /// <summary>
        /// Read counterpart of SetBaselineClamp, which takes the state as a plain Int32 value
        /// instead of a pointer.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetBaselineClamp(Int32* state);

        /// <summary>
        /// channel is an AD channel index, counted by GetNumberADChannels and selected by
        /// SetADChannel. The bit depth comes back through an Int32 pointer.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetBitDepth(Int32 channel, Int32* depth);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetCameraEventStatus(Int32* camStatus);

        /// <summary>
        /// cameraIndex is a position, while the output is a handle for SetCurrentCamera and the
        /// ByHandle wait calls, so the two numbers differ. The Driver loop passes positions 0 to
        /// count−1 to the method of the same name on its SDK object.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetCameraHandle(Int32 cameraIndex, Int32* cameraHandle);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetCameraInformation(Int32 index, Int32* information);

        /// <summary>
        /// The serial number comes back as an Int32 rather than text. The Driver formats the serial
        /// from its own SDK object in the same way when it builds detector names.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetCameraSerialNumber(Int32* number);

        /// <summary>
        /// Kept private because the raw AndorCaps layout is internal. Callers use the parameterless
        /// GetCapabilities overload, which copies the result into a managed AndorCapabilities
        /// object.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static unsafe extern uint GetCapabilities(AndorCaps* caps);

        /// <summary>
        /// No length goes with the buffer, so it must be at least AT_CONTROLLER_CARD_MODEL_LEN
        /// long. stackalloc char[AT_CONTROLLER_CARD_MODEL_LEN] reserves 80 chars, which is 160
        /// bytes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetControllerCardModel(char* controllerCardModel);

        /// <summary>
        /// Two float bounds come back. SetCountConvertWavelength takes one float, while
        /// IsCountConvertModeAvailable and SetCountConvertMode take the mode as an Int32.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetCountConvertWavelengthRange(float* minval, float* maxval);

        /// <summary>
        /// Writes the handle of the selected camera, the same kind of value that SetCurrentCamera
        /// takes and GetCameraHandle produces.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetCurrentCamera(Int32* cameraHandle);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetCYMGShift(Int32* iXshift, Int32* iYShift);

        /// <summary>
        /// The four external-output queries share a uint index and write through uint pointers, and
        /// each has a Set counterpart of the same name that takes plain uint values.
        /// GetNumberDDGExternalOutputs returns the number of outputs, also as a uint.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGExternalOutputEnabled(uint uiIndex, uint* puiEnabled);

        /// <summary>
        /// Reads a polarity back as a uint. The AT_DDG_POLARITY constants below are Int32 values 0
        /// and 1, and comparing them with the result compiles without a cast.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGExternalOutputPolarity(uint uiIndex, uint* puiPolarity);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGExternalOutputStepEnabled(uint uiIndex, uint* puiEnabled);

        /// <summary>
        /// Delay and width come back through two uint pointers in that order, the same order in
        /// which SetDDGExternalOutputTime takes its arguments.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGExternalOutputTime(uint uiIndex, uint* puiDelay, uint* puiWidth);

        /// <summary>
        /// opticalWidth is a value going in and ttlWidth is an output, so only the second argument
        /// needs an address.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGTTLGateWidth(uint opticalWidth, uint* ttlWidth);

        /// <summary>
        /// Optical gate - Sets/gets the delay and width of the optical gate in picoseconds.
        /// </summary>
        /// <param name="puiDelay">Pointer to receive the optical gate delay in ps.</param>
        /// <param name="puiWidth">Pointer to receive the optical gate width in ps.</param>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGGateTime(uint* puiDelay, uint* puiWidth);

        /// <summary>
        /// Determines whether the optical gate will be extended to compensate for the aperture opening and closing time that would otherwise cut off the start and end of the optical pulse.
        /// </summary>
        /// <param name="piState">Pointer to receive the delay generator insertion delay state.</param>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGInsertionDelay(Int32* piState);

        /// <summary>
        /// Reads the state flag through an Int32 pointer. SetDDGIntelligate takes the same state as
        /// a plain Int32.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGIntelligate(Int32* piState);

        /// <summary>
        /// Same shape as GetDDGIntelligate, paired with SetDDGIOC.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGIOC(Int32* state);

        /// <summary>
        /// Double-precision frequency, the same type SetDDGIOCFrequency takes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGIOCFrequency(double* frequency);

        /// <summary>
        /// This call and GetDDGIOCNumberRequested return counts as uint, but GetDDGIOCPulses
        /// returns an Int32, so each output needs a variable of matching width.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGIOCNumber(uint* numberPulses);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGIOCNumberRequested(uint* pulses);

        /// <summary>
        /// The period is a uint, the same type SetDDGIOCPeriod takes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGIOCPeriod(uint* period);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGIOCPulses(Int32* pulses);

        /// <summary>
        /// The trigger is a uint, paired with SetDDGIOCTrigger.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGIOCTrigger(uint* trigger);

        /// <summary>
        /// The enabled flag is a uint, like the external-output flags, not an Int32 state like the
        /// IOC and Intelligate calls use.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGOpticalWidthEnabled(uint* puiEnabled);

        /// <summary>
        /// Reads the global DDG Lite control byte. GlobalEnable (bit 0) is the only constant below
        /// meant for this byte, so (control &amp; AT_DDGLite_ControlBit_GlobalEnable) != 0 tests
        /// it.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGLiteGlobalControlbyte(Byte* control);

        /// <summary>
        /// Reads one channel's control byte. Example: a value of 0x13 has ChannelEnable (0x01),
        /// FreeRun (0x02) and Invert (0x10) set and every other defined bit clear.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGLiteControlbyte(AT_DDGLiteChannelId channel, Byte* control);

        /// <summary>
        /// Every per-channel DDG Lite call takes an AT_DDGLiteChannelId. The enum's underlying type
        /// is Int32, so the raw value is what reaches the driver, for example 0x40000001 for
        /// channel B.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGLiteInitialDelay(AT_DDGLiteChannelId channel, float* fDelay);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGLitePulseWidth(AT_DDGLiteChannelId channel, float* fWidth);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGLiteInterPulseDelay(AT_DDGLiteChannelId channel, float* fDelay);

        /// <summary>
        /// The pulse count is a uint here, unlike the float delays and widths taken by the other
        /// channel calls.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGLitePulsesPerExposure(AT_DDGLiteChannelId channel, uint* ui32Pulses);


        /// <summary>
        /// Optical gate - Calculates the delay and width based on what is passed in checking the legality of the settings first.
        /// </summary>
        /// <param name="wid">Gate pulse width</param>
        /// <param name="resolution">Gate resolution</param>
        /// <param name="Delay">Pointer to receive the generated delay may be different from what is requested due to resolution.</param>
        /// <param name="Width">Pointer to receive the generated width may be different from what is requested due to resolution.</param>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGPulse(double wid, double resolution, double* Delay, double* Width);

        /// <summary>
        /// mode is a uint while the AT_STEPMODE constants are Int32. A constant such as
        /// AT_STEPMODE_LINEAR converts without a cast, but an int variable holding a mode needs
        /// (uint).
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGStepCoefficients(uint mode, double* p1, double* p2);

        /// <summary>
        /// The result can be AT_STEPMODE_OFF, so a switch on it needs a case for 100 as well as
        /// cases for 0 to 3.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDDGStepMode(uint* mode);

        /// <summary>
        /// Uses ref like GetAvailableCameras, so safe code passes two int variables, x first and
        /// then y.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint GetDetector(ref Int32 xpixels, ref Int32 ypixels);

        /// <summary>
        /// Takes an untyped pointer, and nothing on the managed side checks the size of the memory
        /// behind it.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDICameraInfo(void* info);

        /// <summary>
        /// Reads the state through an Int32 pointer, and SetEMAdvanced takes it by value.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetEMAdvanced(Int32* state);

        /// <summary>
        /// Reads the current gain through an Int32 pointer. GetEMGainRange returns Int32 low and
        /// high bounds, and SetEMCCDGain sets the gain.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetEMCCDGain(Int32* gain);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetEMGainRange(Int32* low, Int32* high);

        /// <summary>
        /// Compare the result with AT_DDG_TERMINATION_50OHMS (0) or AT_DDG_TERMINATION_HIGHZ (1).
        /// Both are non-negative Int32 constants, so they need no cast against the uint.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetExternalTriggerTermination(uint* puiTermination);

        /// <summary>
        /// Returns an index of the kind SetVSSpeed takes, together with its speed as a float.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetFastestRecommendedVSSpeed(Int32* index, float* speed);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetFIFOUsage(Int32* FIFOusage);

        /// <summary>
        /// Reads an Int32 mode through a pointer. Filter_GetMode is a separate entry point that
        /// uses a uint mode.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetFilterMode(Int32* mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetFKExposureTime(float* time);

        /// <summary>
        /// One of two forms of the same index query. This one returns an Int32 speed and
        /// GetFKVShiftSpeedF returns a float. GetNumberFKVShiftSpeeds supplies the count and
        /// SetFKVShiftSpeed selects an index.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetFKVShiftSpeed(Int32 index, Int32* speed);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetFKVShiftSpeedF(Int32 index, float* speed);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetFrontEndStatus(Int32* piFlag);

        /// <summary>
        /// Reads one of the AT_GATEMODE values (0 to 5) defined below, and SetGateMode takes the
        /// same Int32.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetGateMode(Int32* piGatemode);

        /// <summary>
        /// Six uint outputs in fixed order, PCB first and firmware build last. Each position needs
        /// its own address, including the two named dummy.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetHardwareVersion(uint* PCB, uint* Decode, uint* dummy1, uint* dummy2, uint* CameraFirmwareVersion, uint* CameraFirmwareBuild);

        /// <summary>
        /// The driver writes the model name into a caller-supplied buffer. The managed GetHeadModel
        /// overload supplies a 1024-byte buffer for this.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetHeadModel(char* name);

        /// <summary>
        /// Returns an integer speed for an index. GetNumberHorizontalSpeeds gives the count and
        /// SetHorizontalSpeed selects an index, while the GetHSSpeed family below reports float
        /// speeds per channel and type.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetHorizontalSpeed(Int32 index, Int32* speed);

        /// <summary>
        /// channel, typ and index select one speed, which is reported as a float. GetNumberHSSpeeds
        /// takes the same channel and typ and returns the count.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetHSSpeed(Int32 channel, Int32 typ, Int32 index, float* speed);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetHVflag(Int32* bFlag);

        /// <summary>
        /// devNum is a device number, the same kind of value SelectDevice takes and
        /// GetNumberDevices counts.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetID(Int32 devNum, Int32* id);

        /// <summary>
        /// Two Int32 flags, horizontal then vertical, the same order SetImageFlip takes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetImageFlip(Int32* iHFlip, Int32* iVFlip);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetImageRotate(Int32* iRotate);

        /// <summary>
        /// 32-bit counterpart of GetImages16, with Int32 indexes and Int32 pixels, so the buffer
        /// needs 4 bytes per pixel, twice the 16-bit size. validfirst and validlast report the
        /// range actually returned.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetImages(Int32 first, Int32 last, Int32* arr, uint size, Int32* validfirst, Int32* validlast);

        /// <summary>
        /// Kept private. GetAllImages16 wraps it and splits the returned block into one array per
        /// frame.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static unsafe extern uint GetImages16(Int64 first, Int64 last, ushort* arr, ulong size, Int64* validfirst, Int64* validlast);

        /// <summary>
        /// Returns a uint count, while SetDMAParameters takes MaxImagesPerDMA as an Int32.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetImagesPerDMA(uint* images);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetIRQ(Int32* IRQ);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetKeepCleanTime(float* KeepCleanTime);

        /// <summary>
        /// Two Int32 selectors go in by value and one Int32 comes out through MaxBinning.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMaximumBinning(Int32 ReadMode, Int32 HorzVert, Int32* MaxBinning);

        /// <summary>
        /// The upper bound is a float, the same type SetExposureTime takes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMaximumExposure(float* MaxExp);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMaximumNumberRingExposureTimes(Int32* number);

        /// <summary>
        /// Reads the current gain as an Int32. GetMCPGainRange gives the bounds and SetMCPGain sets
        /// the gain.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMCPGain(Int32* piGain);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMCPGainRange(Int32* iLow, Int32* iHigh);

        /// <summary>
        /// Fills two parallel output arrays of iNum entries each, Int32 gains and float values.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMCPGainTable(Int32 iNum, Int32* piGain, float* pfPhotoepc);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMCPVoltage(Int32* iVoltage);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMinimumImageLength(Int32* MinImageLength);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMinimumNumberInSeries(Int32* number);

        /// <summary>
        /// One size value goes with three separate ushort planes, and algorithm is an Int32
        /// selector passed by value.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMostRecentColorImage16(uint size, Int32 algorithm, ushort* red, ushort* green, ushort* blue);

        /// <summary>
        /// 32-bit form. GetMostRecentImage16 below is the 16-bit pointer form, also public, and a
        /// managed ref ushort[] overload of it appears further down.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMostRecentImage(Int32* arr, uint size);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMostRecentImage16(ushort* arr, uint size);

        /// <summary>
        /// The SYSTEMTIME it writes can be converted with GetDateTimeFromSystemTime, and
        /// inoOfImages is passed alongside the float array pfDifferences.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetMSTimingsData(SYSTEMTIME* TimeOfStart, float* pfDifferences, Int32 inoOfImages);

        /// <summary>
        /// Writes the same SYSTEMTIME output as GetMSTimingsData, but with a single float and an
        /// image index. SetMetaData takes an Int32 state.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public unsafe extern static uint GetMetaDataInfo(SYSTEMTIME* TimeOfStart, float* pfTimeFromStart, uint index);

        /// <summary>
        /// Has no output parameter, so the returned uint is the only result.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint GetMSTimingsEnabled();

        /// <summary>
        /// The GetNewData family has 32-bit, 16-bit, 8-bit and float element types with the same
        /// size argument. The buffer's byte size depends on the variant: 1024 pixels need 4096,
        /// 2048, 1024 or 4096 bytes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNewData(Int32* arr, uint size);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNewData16(ushort* arr, uint size);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNewData8(byte* arr, uint size);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNewFloatData(float* arr, uint size);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberADChannels(Int32* channels);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberAmp(Int32* amp);

        /// <summary>
        /// Same two-index shape as GetNumberNewImages but with 32-bit indexes. GetAllImages16 uses
        /// the 64-bit form because its indexes go straight into the 64-bit GetImages16.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberAvailableImages(Int32* first, Int32* last);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberDDGExternalOutputs(uint* puiCount);


        /// <summary>
        /// Number of AT_VersionInfoId values. AT_VERSION_INFO_LEN is the character buffer length to
        /// pass to GetVersionInfo for either id.
        /// </summary>
        public const Int32 AT_NoOfVersionInfoIds = 2;
        /// <summary>
        /// Example: stackalloc char[AT_VERSION_INFO_LEN] reserves 80 chars (160 bytes), and 80 is
        /// then passed as ui32BufferLen to GetVersionInfo.
        /// </summary>
        public const Int32 AT_VERSION_INFO_LEN = 80;

        /// <summary>
        /// The Int32 underlying type means GetVersionInfo receives the raw 32-bit value of the
        /// member.
        /// </summary>
        public enum AT_VersionInfoId : Int32
        {
            /// <summary>
            /// The ids start at 0x40000000 rather than 0, so a plain index such as 0 or 1 is not a
            /// valid id for GetVersionInfo.
            /// </summary>
            AT_SDKVersion = 0x40000000,     // Andor SDK software version
            /// <summary>
            /// (AT_VersionInfoId)(0x40000000 + i) for i from 0 up to, but not including,
            /// AT_NoOfVersionInfoIds covers both members, because they are consecutive.
            /// </summary>
            AT_DeviceDriverVersion = 0x40000001       // Device driver version
        }

        /// <summary>
        /// Counts devices for the devNum argument that SelectDevice and GetID take.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberDevices(Int32* numDevs);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberFKVShiftSpeeds(Int32* number);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberHorizontalSpeeds(Int32* number);

        /// <summary>
        /// Takes the same channel and typ as GetHSSpeed. SetHSSpeed takes typ and index but no
        /// channel, and SetADChannel sets the channel separately.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberHSSpeeds(Int32 channel, Int32 typ, Int32* speeds);

        /// <summary>
        /// Uses 64-bit indexes, unlike GetNumberAvailableImages, and GetAllImages16 passes the
        /// addresses of two Int64 locals.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberNewImages(Int64* first, Int64* last);

        /// <summary>
        /// Returns a uint count, and SetPhotonCountingDivisions takes such a count together with an
        /// Int32 array.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberPhotonCountingDivisions(uint* noOfDivisions);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberPreAmpGains(Int32* noGains);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberRingExposureTimes(Int32* ipnumTimes);

        /// <summary>
        /// Counts the IO lines. GetIODirection, GetIOLevel, SetIODirection and SetIOLevel all take
        /// the line index as an Int32.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberIO(Int32* iNumber);

        /// <summary>
        /// The values run consecutively from 0x40000000, so channel C is 0x40000002.
        /// </summary>
        public enum AT_DDGLiteChannelId : Int32
        {
            /// <summary>
            /// Channel ids are large tagged values, not 0-based indices. Pass the enum members
            /// rather than an integer channel number.
            /// </summary>
            AT_DDGLite_ChannelA = 0x40000000,
            AT_DDGLite_ChannelB = 0x40000001,
            AT_DDGLite_ChannelC = 0x40000002
        }

        /// <summary>
        /// GlobalEnable and ChannelEnable share bit 0 but apply to different bytes. The global bit
        /// belongs in the byte for SetDDGLiteGlobalControlbyte, and the channel bit in the
        /// per-channel byte for SetDDGLiteControlbyte.
        /// </summary>
        public const Int32 AT_DDGLite_ControlBit_GlobalEnable = 1 << 0;
        /// <summary>
        /// Both constants equal 1, so the compiler cannot tell them apart. The byte they are
        /// written into decides whether bit 0 means global or channel enable.
        /// </summary>
        public const Int32 AT_DDGLite_ControlBit_ChannelEnable = 1 << 0;
        /// <summary>
        /// The remaining control bits apply to the per-channel control byte and can be OR-ed
        /// together. For example, FreeRun | Invert gives 0x12.
        /// </summary>
        public const Int32 AT_DDGLite_ControlBit_FreeRun = 1 << 1;
        /// <summary>
        /// DisableOnFrame is bit 2 (0x04), RestartOnFire bit 3 (0x08) and EnableOnFire bit 5
        /// (0x20), so ChannelEnable | EnableOnFire gives 0x21.
        /// </summary>
        public const Int32 AT_DDGLite_ControlBit_DisableOnFrame = 1 << 2;
        public const Int32 AT_DDGLite_ControlBit_RestartOnFire = 1 << 3;
        public const Int32 AT_DDGLite_ControlBit_Invert = 1 << 4;
        public const Int32 AT_DDGLite_ControlBit_EnableOnFire = 1 << 5;
        /// <summary>
        /// Polarity values for SetDDGExternalOutputPolarity / GetDDGExternalOutputPolarity.
        /// </summary>
        public const Int32 AT_DDG_POLARITY_POSITIVE = 0; // Output positive going pulse
        /// <summary>
        /// SetDDGExternalOutputPolarity takes a uint. Passing this constant needs no cast because 1
        /// is a non-negative constant, while an int variable holding it would need (uint).
        /// </summary>
        public const Int32 AT_DDG_POLARITY_NEGATIVE = 1; // Output negative going pulse
        /// <summary>
        /// Termination values for SetExternalTriggerTermination.
        /// </summary>
        public const Int32 AT_DDG_TERMINATION_50OHMS = 0;
        /// <summary>
        /// Passed to SetExternalTriggerTermination and read back by GetExternalTriggerTermination,
        /// both of which use uint.
        /// </summary>
        public const Int32 AT_DDG_TERMINATION_HIGHZ = 1;
        /// <summary>
        /// Step modes for SetDDGStepMode and SetDDGStepCoefficients. OFF is 100, not the next value
        /// after LINEAR (3), so a range check such as "mode &lt;= 3" would treat OFF as invalid.
        /// </summary>
        public const Int32 AT_STEPMODE_CONSTANT = 0; // Gate step is in fixed steps
        public const Int32 AT_STEPMODE_EXPONENTIAL = 1; // Gate step increases exponentially
        public const Int32 AT_STEPMODE_LOGARITHMIC = 2; // Gate step increases logarithmically
        public const Int32 AT_STEPMODE_LINEAR = 3; // Gate step is a linear increasing
        /// <summary>
        /// SetDDGStepMode's parameter is a uint, so this constant reaches it as 100.
        /// </summary>
        public const Int32 AT_STEPMODE_OFF = 100;
        /// <summary>
        /// Gate modes for SetGateMode. These are plain values from 0 to 5, not bit flags, and must
        /// not be combined.
        /// </summary>
        public const Int32 AT_GATEMODE_FIRE_AND_GATE = 0;
        public const Int32 AT_GATEMODE_FIRE_ONLY = 1;
        public const Int32 AT_GATEMODE_GATE_ONLY = 2;
        public const Int32 AT_GATEMODE_CW_ON = 3;
        public const Int32 AT_GATEMODE_CW_OFF = 4;
        /// <summary>
        /// SetGateMode takes an Int32, so these values pass unchanged, and GetGateMode reads the
        /// same values back.
        /// </summary>
        public const Int32 AT_GATEMODE_DDG = 5;


        /// <summary>
        /// There are two vertical speed counts. This one pairs with GetVerticalSpeed (Int32 speed)
        /// and SetVerticalSpeed, while GetNumberVSSpeeds pairs with GetVSSpeed (float speed) and
        /// SetVSSpeed.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberVerticalSpeeds(Int32* number);

        /// <summary>
        /// Count for GetVSAmplitudeString, GetVSAmplitudeValue and SetVSAmplitude, which all take
        /// an index.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberVSAmplitudes(Int32* number);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetNumberVSSpeeds(Int32* speeds);

        /// <summary>
        /// 32-bit oldest-frame read, public unlike the 16-bit pointer form below.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetOldestImage(Int32* arr, uint size);

        /// <summary>
        /// Private, so code outside this class reaches it only through GetOldestImage16(ref
        /// ushort[]) further down.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static unsafe extern uint GetOldestImage16(ushort* arr, uint size);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetPhosphorStatus(Int32* piFlag);

        /// <summary>
        /// Each address comes back as a 32-bit uint, while GetVirtualDMAAddress below writes
        /// pointer-sized values through void**.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetPhysicalDMAAddress(uint* Address1, uint* Address2);

        /// <summary>
        /// Two floats, x then y.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetPixelSize(float* xSize, float* ySize);

        /// <summary>
        /// Returns a float gain for an index. GetNumberPreAmpGains gives the count and
        /// SetPreAmpGain selects an index.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetPreAmpGain(Int32 index, float* gain);

        /// <summary>
        /// Same index, buffer, length pattern as GetAmpDesc.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetPreAmpGainText(Int32 index, char* name, Int32 length);

        /// <summary>
        /// Two exposure floats, in the order SetDualExposureTimes takes them.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetDualExposureTimes(float* exposure1, float* exposure2);

        /// <summary>
        /// sensor is a text pointer going in, for example from fixed on a string, and the result
        /// arrives through QE. wavelength and mode go in by value.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetQE(char* sensor, float wavelength, uint mode, float* QE);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetReadOutTime(float* ReadOutTime);

        /// <summary>
        /// Read form of SetRegisterDump, with the mode arriving through an Int32 pointer.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetRegisterDump(Int32* mode);

        /// <summary>
        /// Two float bounds, min then max.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetRingExposureRange(float* fpMin, float* fpMax);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetSDK3Handle(Int32* Handle);

        /// <summary>
        /// The argument order is channel, horizontal shift, amplifier, pre-amp.
        /// IsPreAmpGainAvailable takes channel, amplifier, index, pa, so amplifier is third here
        /// but second there.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetSensitivity(Int32 channel, Int32 horzShift, Int32 amplifier, Int32 pa, float* sensitivity);

        /// <summary>
        /// Closing time comes first, then opening, the same order SetShutter and SetShutterEx take
        /// them.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetShutterMinTimes(Int32* minclosingtime, Int32* minopeningtime);

        /// <summary>
        /// 64-bit result, like GetTotalNumberImagesAcquired and GetNumberNewImages.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetSizeOfCircularBuffer(Int64* index);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetSlotBusDeviceFunction(Int32* dwslot, Int32* dwBus, Int32* dwDevice, Int32* dwFunction);

        /// <summary>
        /// Six uint outputs, each needing its own address, like GetHardwareVersion.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetSoftwareVersion(uint* eprom, uint* coffile, uint* vxdrev, uint* vxdver, uint* dllrev, uint* dllver);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetSpoolProgress(Int32* index);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetStartUpTime(float* time);

        /// <summary>
        /// Has two results: the uint return code and an Int32 written through the pointer.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetStatus(Int32* status);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetTECStatus(Int32* piFlag);

        /// <summary>
        /// Integer form through an Int32 pointer. The float form is private and is reached through
        /// GetTemperatureF(ref float).
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetTemperature(Int32* temperature);

        /// <summary>
        /// Private. Code outside the class uses the public GetTemperatureF(ref float) overload,
        /// which C# tells apart by its ref float parameter.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static unsafe extern uint GetTemperatureF(float* temperature);

        /// <summary>
        /// Integer bounds, min then max, of the same Int32 type SetTemperature takes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetTemperatureRange(Int32* mintemp, Int32* maxtemp);

        /// <summary>
        /// One call fills four float outputs, sensor first and cooler volts last.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetTemperatureStatus(float* SensorTemp, float* TargetTemp, float* AmbientTemp, float* CoolerVolts);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetTotalNumberImagesAcquired(Int64* index);

        /// <summary>
        /// Takes the line index as an Int32, bounded by GetNumberIO, and SetIODirection takes the
        /// same index.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetIODirection(Int32 index, Int32* iDirection);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetIOLevel(Int32 index, Int32* iLevel);

        /// <summary>
        /// Unlike GetControllerCardModel, this call takes the buffer size explicitly as a uint.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetVersionInfo(AT_VersionInfoId arr, char* szVersionInfo, uint ui32BufferLen);

        /// <summary>
        /// Returns an integer speed for an index, counted by GetNumberVerticalSpeeds.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetVerticalSpeed(Int32 index, Int32* speed);

        /// <summary>
        /// Two pointer-sized outputs, so the caller passes the addresses of two void* locals.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetVirtualDMAAddress(void** Address1, void** Address2);


        /// <summary>
        /// Character buffer length to pass to GetControllerCardModel.
        /// </summary>
        public const Int32 AT_CONTROLLER_CARD_MODEL_LEN = 80;

        /// <summary>
        /// No length goes with the buffer, so the caller alone decides its size.
        /// GetVSAmplitudeFromString takes such text back and writes the index.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetVSAmplitudeString(int index, char* text);

        /// <summary>
        /// Reverse lookup of GetVSAmplitudeString: text goes in and the index comes out through an
        /// int pointer.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetVSAmplitudeFromString(char* text, int* index);

        /// <summary>
        /// Returns the integer value for an index, beside the string form above.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetVSAmplitudeValue(Int32 index, Int32* value);

        /// <summary>
        /// Returns a float speed for an index, counted by GetNumberVSSpeeds and selected by
        /// SetVSSpeed.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetVSSpeed(Int32 index, float* speed);

        /// <summary>
        /// address is an Int16 (2 bytes), and size accompanies the text buffer. GPIBSend below
        /// takes no size.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GPIBReceive(Int32 id, Int16 address, char* text, Int32 size);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GPIBSend(Int32 id, Int16 address, char* text);

        /// <summary>
        /// For a read, data must hold at least nbytes bytes, and I2CBurstWrite takes the same shape
        /// for writing.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint I2CBurstRead(byte i2cAddress, Int32 nbytes, byte* data);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint I2CBurstWrite(byte i2cAddress, Int32 nbytes, byte* data);

        /// <summary>
        /// One byte comes out through pdata, while I2CWrite passes its byte by value instead.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint I2CRead(byte deviceID, byte intAddress, byte* pdata);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint I2CReset();

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint I2CWrite(byte deviceID, byte intAddress, byte data);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint IdAndorDll();

        /// <summary>
        /// An Int32 port goes in and the state comes out. OutAuxPort takes the state by value.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint InAuxPort(Int32 port, Int32* state);

        /// <summary>
        /// Pointer form. The parameterless overload below builds its argument on the stack.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint Initialize(char* dir);

        /// <summary>
        /// Lets callers initialise without an unsafe block of their own, since the signature has no
        /// pointer types. It builds a one-character string holding only the terminator and passes
        /// its address.
        /// </summary>
        public static unsafe uint Initialize()
        {
            // One char of stack memory, released when this method returns, so the pointer is valid
            // only for the call made below.
            char* dir = stackalloc char[1];
            // The terminator is written explicitly, so the buffer holds a zero-length string.
            dir[0] = '\0';
            // Overload resolution sends the char* argument to the import rather than back to this
            // method.
            return Initialize(dir);
        }

        /// <summary>
        /// Same char* argument shape as Initialize.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint InitializeDevice(char* dir);

        /// <summary>
        /// The answer comes back only in the returned code.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint IsAmplifierAvailable(Int32 iamp);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint IsCoolerOn(Int32* iCoolerStatus);

        /// <summary>
        /// Takes the mode by value and answers in the returned code. SetCountConvertMode takes the
        /// same Int32.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint IsCountConvertModeAvailable(Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint IsInternalMechanicalShutter(Int32* InternalShutter);

        /// <summary>
        /// The parameter order is channel, amplifier, index, pa, and the Int32 status output is
        /// separate from the returned code.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint IsPreAmpGainAvailable(Int32 channel, Int32 amplifier, Int32 index, Int32 pa, Int32* status);

        /// <summary>
        /// Static native query that returns a driver code. AndorCapabilities has an instance method
        /// of the same name that only tests bits of its stored ulTriggerModes mask and returns a
        /// bool.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint IsTriggerModeAvailable(Int32 iTriggerMode);

        /// <summary>
        /// Ten arguments, five of them pointers (arr, coeff, output, start, step). Each pointer
        /// needs memory that stays in place for the call.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint Merge(Int32* arr, Int32 nOrder, Int32 nPoint, Int32 nPixel, float* coeff, Int32 fit, Int32 hbin, Int32* output, float* start, float* step);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint OutAuxPort(Int32 port, Int32 state);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint PrepareAcquisition();

        /// <summary>
        /// path and palette are char* text arguments, for example from fixed on strings, and ymin
        /// and ymax go in by value.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveAsBmp(char* path, char* palette, Int32 ymin, Int32 ymax);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveAsCommentedSif(char* path, char* comment);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveAsEDF(char* szPath, Int32 iMode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveAsFITS(char* szFileTitle, Int32 typ);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveAsRaw(char* szFileTitle, Int32 typ);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveAsSif(char* path);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveAsSPC(char* path);

        /// <summary>
        /// SaveAsTiffEx below takes the same four arguments plus a mode at the end.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveAsTiff(char* path, char* palette, Int32 position, Int32 typ);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveAsTiffEx(char* path, char* palette, Int32 position, Int32 typ, Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveEEPROMToFile(char* cFileName);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SaveToClipBoard(char* palette);

        /// <summary>
        /// devNum is the same kind as for GetID, counted by GetNumberDevices.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SelectDevice(Int32 devNum);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SendSoftwareTrigger();

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetAccumulationCycleTime(float time);

        /// <summary>
        /// The IntPtr carries a raw handle. An IntPtr does not keep the owning object reachable, so
        /// that object, such as an EventWaitHandle, must stay alive and undisposed for as long as
        /// the driver holds the handle. SafeWaitHandle.DangerousGetHandle yields the raw value.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetAcqStatusEvent(IntPtr statusEvent);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetAcquisitionMode(Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetAcquisitionType(Int32 typ);

        /// <summary>
        /// Takes a channel index bounded by GetNumberADChannels.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetADChannel(Int32 channel);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetAdvancedTriggerModeState(Int32 iState);

        /// <summary>
        /// An Int32 buffer with a uint size, the same shape GetBackground uses for reading.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetBackground(Int32* arr, uint size);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetBaselineClamp(Int32 state);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetBaselineOffset(Int32 offset);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetCameraLinkMode(Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetCameraStatusEnable(Int32 Enable);

        /// <summary>
        /// Both counts are uint, while SetNumberKinetics and SetNumberAccumulations take Int32
        /// counts.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetChargeShifting(uint NumberRows, uint NumberRepeats);

        /// <summary>
        /// numAreas goes in by value, and areas points to an Int32 array.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetComplexImage(Int32 numAreas, Int32* areas);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetCoolerMode(Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetCountConvertMode(Int32 Mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetCountConvertWavelength(float wavelength);

        /// <summary>
        /// Three Int32 values, the last one named reserved. SetIsolatedCropMode below takes height,
        /// width and two binning values.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetCropMode(Int32 active, Int32 cropHeight, Int32 reserved);

        /// <summary>
        /// Takes a handle from GetCameraHandle, not a camera position. The Driver likewise follows
        /// GetCameraHandle with SetCurrentCamera on its SDK object.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetCurrentCamera(Int32 cameraHandle);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetCustomTrackHBin(Int32 bin);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDataType(Int32 typ);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetDACOutput(Int32 iOption, Int32 iResolution, Int32 iValue);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDACOutputScale(Int32 iScale);

        /// <summary>
        /// Five bytes by value.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGAddress(byte t0, byte t1, byte t2, byte t3, byte address);

        /// <summary>
        /// Each of these setters takes the uint output index first, then plain uint values. The Get
        /// forms above read the same settings back through pointers.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGExternalOutputEnabled(uint uiIndex, uint uiEnabled);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGExternalOutputPolarity(uint uiIndex, uint uiPolarity);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGExternalOutputStepEnabled(uint uiIndex, uint uiEnabled);

        /// <summary>
        /// Takes the delay before the width, the order GetDDGExternalOutputTime writes them.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGExternalOutputTime(uint uiIndex, uint uiDelay, uint uiWidth);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGGain(Int32 gain);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGGateStep(double step);

        /// <summary>
        /// Both times are uint. With the picosecond unit given for GetDDGGateTime, the largest
        /// value, 4,294,967,295 ps, is about 4.29 ms.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGGateTime(uint uiDelay, uint uiWidth);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGInsertionDelay(Int32 state);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGIntelligate(Int32 state);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGIOC(Int32 state);

        /// <summary>
        /// A double by value, the same type GetDDGIOCFrequency writes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGIOCFrequency(double frequency);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGIOCNumber(uint numberPulses);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGIOCPeriod(uint period);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGIOCTrigger(uint trigger);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGOpticalWidthEnabled(uint uiEnabled);

        /// <summary>
        /// Takes a Byte by value. An Int32 constant such as AT_DDGLite_ControlBit_GlobalEnable
        /// converts implicitly because it is a constant within byte range.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGLiteGlobalControlbyte(Byte control);

        /// <summary>
        /// A combination of constants such as FreeRun | Invert (0x12) is itself a constant and
        /// converts to Byte without a cast. A byte value assembled at run time in an int variable
        /// needs (byte).
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGLiteControlbyte(AT_DDGLiteChannelId channel, Byte control);

        /// <summary>
        /// Float delay per channel, read back by GetDDGLiteInitialDelay.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGLiteInitialDelay(AT_DDGLiteChannelId channel, float fDelay);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGLitePulseWidth(AT_DDGLiteChannelId channel, float fWidth);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGLiteInterPulseDelay(AT_DDGLiteChannelId channel, float fDelay);

        /// <summary>
        /// uint pulse count per channel, the counterpart of GetDDGLitePulsesPerExposure.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGLitePulsesPerExposure(AT_DDGLiteChannelId channel, uint ui32Pulses);

        /// <summary>
        /// Optical gate - Sets the step coefficients for programmatic stepping of the optical gate.
        /// </summary>
        /// <param name="mode">Stepping mode to be queried.</param>
        /// <param name="p1">Function dependent coefficient (defn. of function)</param>
        /// <param name="p2">Function dependent coefficient (see function). (linear i.e. slope)</param>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGStepCoefficients(uint mode, double p1, double p2);

        /// <summary>
        /// Optical gate - Sets the stepping mode to be used by the gate
        /// </summary>
        /// <param name="mode">Stepping mode to be queried.</param>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGStepMode(uint mode);

        /// <summary>
        /// Sets the DDG timings - deprecated use SetDDGGateTime
        /// Sets timings as if in free run as if the shutter is on and set to auto.
        /// </summary>
        /// <param name="t0">Time in nanoseconds that will taken to open the shutter.</param>
        /// <param name="t1">nanoseconds after being triggered that the gate will open.</param>
        /// <param name="t2">Time in nanoseconds that the pulse width of TTL Step and Delay will last.</param>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGTimes(double t0, double t1, double t2);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGTriggerMode(Int32 mode);

        /// <summary>
        /// Optical gate - Sets the ICCD gate stepping parameters when a ramp is selected, otherwise not required for fixed step.
        /// </summary>
        /// <param name="mode">Stepping mode to be queried.</param>
        /// <param name="p1">Function dependent coefficient (defn. of function)</param>
        /// <param name="p2">Function dependent coefficient (see function). (linear i.e. slope)</param>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDDGVariableGateStep(Int32 mode, double p1, double p2);

        /// <summary>
        /// address is an Int16, as in the GPIB calls, while board and typ are Int32.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDelayGenerator(Int32 board, Int16 address, Int32 typ);

        /// <summary>
        /// Takes an Int32 image count and float seconds, while GetImagesPerDMA reads a uint count.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDMAParameters(Int32 MaxImagesPerDMA, float SecondsPerDMA);

        /// <summary>
        /// The same handle lifetime rule as SetAcqStatusEvent applies: the owning event object must
        /// stay alive while the driver holds the handle.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDriverEvent(IntPtr driverEvent);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetEMAdvanced(Int32 state);

        /// <summary>
        /// The gain is an Int32, matching the Int32 bounds from GetEMGainRange.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetEMCCDGain(Int32 gain);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetEMClockCompensation(Int32 EMClockCompensationFlag);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetEMGainMode(Int32 mode);

        /// <summary>
        /// A float by value. GetMaximumExposure returns a float bound of the same type, and
        /// GetAcquisitionTimings has an exposure output.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetExposureTime(float time);

        /// <summary>
        /// Takes the AT_DDG_TERMINATION values as a uint.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetExternalTriggerTermination(uint uiTermination);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFanMode(Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFastExtTrigger(Int32 mode);

        /// <summary>
        /// SetFastKineticsEx below has the same six leading parameters in the same order and adds
        /// offset at the end.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFastKinetics(Int32 exposedRows, Int32 seriesLength, float time, Int32 mode, Int32 hbin, Int32 vbin);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFastKineticsEx(Int32 exposedRows, Int32 seriesLength, float time, Int32 mode, Int32 hbin, Int32 vbin, Int32 offset);

        /// <summary>
        /// Takes an Int32 mode, while Filter_SetMode further down is a separate entry point with a
        /// uint mode.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFilterMode(Int32 mode);

        /// <summary>
        /// Six parameters mixing Int32 and float in fixed order: width, sensitivity, range, accept,
        /// smooth, noise.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFilterParameters(Int32 width, float sensitivity, Int32 range, float accept, Int32 smooth, Int32 noise);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFKVShiftSpeed(Int32 index);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFPDP(Int32 state);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFrameTransferMode(Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFrontEndEvent(IntPtr driverEvent);

        /// <summary>
        /// Horizontal bin first, then vertical, the same order SetImage starts with.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFullImage(Int32 hbin, Int32 vbin);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetFVBHBin(Int32 bin);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetGain(Int32 gain);

        /// <summary>
        /// Three floats by value: delay, width, step.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetGate(float delay, float width, float step);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetGateMode(Int32 gatemode);

        /// <summary>
        /// Turns on and off High Capacity readout mode.
        ///      
        /// High Capacity can be turned on (state = 1) or off (state = 0). If on,
        /// sensor is readout at maximum horizontal shift speed. Otherwise normal
        /// high sensitive mode is used.
        /// </summary>
        /// <param name="state">0 to turn OFF High Capacity, 1 to turn ON</param>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetHighCapacity(Int32 state);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetHorizontalSpeed(Int32 index);

        /// <summary>
        /// Takes typ and index with no channel argument, unlike GetHSSpeed and GetNumberHSSpeeds.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetHSSpeed(Int32 typ, Int32 index);

        /// <summary>
        /// The order is horizontal bin, vertical bin, horizontal start, horizontal end, vertical
        /// start, vertical end. A region with x 1 to 1024 at bin 1 and y 1 to 256 at bin 256 is
        /// passed as (1, 256, 1, 1024, 1, 256).
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetImage(Int32 hbin, Int32 vbin, Int32 hstart, Int32 hend, Int32 vstart, Int32 vend);

        /// <summary>
        /// Horizontal flag first, then vertical.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetImageFlip(Int32 iHFlip, Int32 iVFlip);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetImageRotate(Int32 iRotate);

        /// <summary>
        /// The order is cropheight, cropwidth, then vbin before hbin, the reverse of the binning
        /// order in SetImage and SetFullImage.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetIsolatedCropMode(Int32 active, Int32 cropheight, Int32 cropwidth, Int32 vbin, Int32 hbin);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetKineticCycleTime(float time);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetMCPGain(Int32 gain);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetMCPGating(Int32 gating);

        /// <summary>
        /// Takes an IntPtr window handle. In WPF, WindowInteropHelper(window).Handle gives one once
        /// the window has been shown.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetMessageWindow(IntPtr wnd);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetMetaData(Int32 state);

        /// <summary>
        /// number, height and offset go in by value. bottom and gap are Int32 pointers, so the
        /// caller provides memory for them.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetMultiTrack(Int32 number, Int32 height, Int32 offset, Int32* bottom, Int32* gap);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetMultiTrackHBin(Int32 bin);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetMultiTrackHRange(Int32 iStart, Int32 iEnd);

        /// <summary>
        /// Ten Int32 values in a fixed order. Swapping two of them still compiles, so the argument
        /// order has to be checked by hand.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetMultiTrackScan(Int32 trackHeight, Int32 numberTracks, Int32 iSIHStart, Int32 iSIHEnd, Int32 trackHBinning, Int32 trackVBinning, Int32 trackGap, Int32 trackOffset, Int32 trackSkip, Int32 numberSubFrames);

        /// <summary>
        /// Both SetNextAddress forms take an Int32 data pointer followed by four Int32 values.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetNextAddress(Int32* data, Int32 lowAdd, Int32 highAdd, Int32 length, Int32 physical);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetNextAddress16(Int32* data, Int32 lowAdd, Int32 highAdd, Int32 length, Int32 physical);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetNumberAccumulations(Int32 number);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetNumberKinetics(Int32 number);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetNumberPrescans(Int32 iNumber);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetOutputAmplifier(Int32 typ);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetOverlapMode(Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetPCIMode(Int32 mode, Int32 value);

        /// <summary>
        /// Takes an Int32 state. SetPhotonCountingThreshold takes min and max, and
        /// SetPhotonCountingDivisions takes a count with an array.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetPhotonCounting(Int32 state);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetPhotonCountingThreshold(Int32 min, Int32 max);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetPhosphorEvent(IntPtr driverEvent);

        /// <summary>
        /// noOfDivisions is a uint while divisions points to Int32 values, so a count from
        /// GetNumberPhotonCountingDivisions fits directly.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetPhotonCountingDivisions(uint noOfDivisions, Int32* divisions);

        /// <summary>
        /// Two Int32 values, bit depth then colour mode.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetPixelMode(Int32 bitdepth, Int32 colormode);

        /// <summary>
        /// Takes an index of the kind GetPreAmpGain and GetPreAmpGainText use.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetPreAmpGain(Int32 index);

        /// <summary>
        /// Two floats, in the order GetDualExposureTimes writes them.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDualExposureTimes(float expTime1, float expTime2);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetDualExposureMode(Int32 mode);

        /// <summary>
        /// Private, so only code inside this class can call it. numTracks goes by value and areas
        /// is an Int32 pointer.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static unsafe extern uint SetRandomTracks(Int32 numTracks, Int32* areas);

        /// <summary>
        /// Takes the ReadMode_ values defined at the end (0 to 4), not the ReadModes capability
        /// bits. ReadModes.SingleTrack is 4, so passing it here would equal ReadMode_Image.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetReadMode(Int32 mode);

        /// <summary>
        /// Takes a uint mode, unlike SetReadMode's Int32 mode.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetReadoutRegisterPacking(uint mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetRegisterDump(Int32 mode);

        /// <summary>
        /// times holds numTimes floats. GetMaximumNumberRingExposureTimes and GetRingExposureRange
        /// report a count and a float range.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetRingExposureTimes(Int32 numTimes, float* times);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetSaturationEvent(IntPtr saturationEvent);

        /// <summary>
        /// typ and mode come first, then closing time before opening time, the order
        /// GetShutterMinTimes uses for its outputs.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetShutter(Int32 typ, Int32 mode, Int32 closingtime, Int32 openingtime);

        /// <summary>
        /// Configures the shutter TTL signal for external optical gate.
        /// </summary>
        /// <param name="extmode">0 = open shutter on external signal high. 1 = open shutter on external signal low.</param>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetShutterEx(Int32 typ, Int32 mode, Int32 closingtime, Int32 openingtime, Int32 extmode);

        /// <summary>
        /// Eight Int32 arguments. The last two are named dummy but still need values.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetShutters(Int32 typ, Int32 mode, Int32 closingtime, Int32 openingtime, Int32 exttype, Int32 extmode, Int32 dummy1, Int32 dummy2);

        /// <summary>
        /// Takes a text pointer. SaveAsCommentedSif takes a comment directly alongside the path.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetSifComment(char* comment);

        /// <summary>
        /// Centre and height, both Int32.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetSingleTrack(Int32 centre, Int32 height);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetSingleTrackHBin(Int32 bin);

        /// <summary>
        /// path is a char* in the middle of the list, while active, method and framebuffersize are
        /// Int32 values.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint SetSpool(Int32 active, Int32 method, char* path, Int32 framebuffersize);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetSpoolThreadCount(Int32 count);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetStorageMode(Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetTECEvent(IntPtr driverEvent);

        /// <summary>
        /// Takes a whole-number target. GetTemperatureRange returns Int32 bounds of the same type.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetTemperature(Int32 temperature);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetTemperatureEvent(IntPtr temperatureEvent);

        /// <summary>
        /// Takes an Int32 mode, the same type IsTriggerModeAvailable takes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetTriggerMode(Int32 mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetTriggerInvert(Int32 mode);

        /*
         *Gets the minimum and maximum values of the current trigger level, which could have been set by SetTriggerLevel. TTL, DDG and KERIV must be supported. 
        */
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint GetTriggerLevelRange(float* minimum, float* maximum);

        /// <summary>
        /// Takes a float level, while GetTriggerLevelRange above reports a float minimum and
        /// maximum.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetTriggerLevel(float f_level);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetIODirection(Int32 index, Int32 iDirection);

        /// <summary>
        /// Index and level, both Int32, the write form of GetIOLevel.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetIOLevel(Int32 index, Int32 iLevel);

        /// <summary>
        /// The same IntPtr lifetime rule as the other event setters applies.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetUserEvent(IntPtr userEvent);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetUSGenomics(Int32 width, Int32 height);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetVerticalRowBuffer(Int32 rows);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetVerticalSpeed(Int32 index);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetVirtualChip(Int32 state);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetVSAmplitude(Int32 index);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint SetVSSpeed(Int32 index);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint ShutDown();

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint StartAcquisition();

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint UnMapPhysicalAddress();

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint WaitForAcquisition();

        /// <summary>
        /// cameraHandle comes from GetCameraHandle, the same value SetCurrentCamera takes.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint WaitForAcquisitionByHandle(Int32 cameraHandle);

        /// <summary>
        /// A handle plus an Int32 timeout (iTimeOutMs). WaitForAcquisitionTimeOut below takes only
        /// the timeout.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint WaitForAcquisitionByHandleTimeOut(Int32 cameraHandle, Int32 iTimeOutMs);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint WaitForAcquisitionTimeOut(Int32 iTimeOutMs);

        /// <summary>
        /// Three colour planes as ushort pointers, two float pointers and the address of a
        /// WhiteBalanceInfo: six pointers in total.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint WhiteBalance(ushort* wRed, ushort* wGreen, ushort* wBlue, float* fRelR, float* fRelB, WhiteBalanceInfo* info);

        /// <summary>
        /// A name plus an explicit length, like OA_AddMode, OA_WriteToFile and OA_DeleteMode.
        /// OA_EnableMode and the other name-only calls pass no length.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_Initialize(char* pcFilename, uint uiFileNameLen);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_EnableMode(char* pcModeName);

        /// <summary>
        /// Two text pointers, the mode name and the parameter-list buffer, with no buffer length
        /// passed.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_GetModeAcqParams(char* pcModeName, char* pcListOfParams);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_GetUserModeNames(char* pcListOfModes);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_GetPreSetModeNames(char* pcListOfModes);

        /// <summary>
        /// Return uint counts through pointers, alongside the name-list calls above, which fill one
        /// text buffer without a length.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_GetNumberOfUserModes(uint* puiNumberOfModes);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_GetNumberOfPreSetModes(uint* puiNumberOfModes);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_GetNumberOfAcqParams(char* pcModeName, uint* puiNumberOfParams);

        /// <summary>
        /// Two strings, each followed by its uint length.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_AddMode(char* pcModeName, uint uiModeNameLen, char* pcModeDescription, uint uiModeDescriptionLen);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_WriteToFile(char* pcFileName, uint uiFileNameLen);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_DeleteMode(char* pcModeName, uint uiModeNameLen);

        /// <summary>
        /// Mode name and parameter name go in as text, then the value by value. OA_SetFloat and
        /// OA_SetString share the first two arguments, and the string form adds a length.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_SetInt(char* pcModeName, char* pcModeParam, Int32 iIntValue);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_SetFloat(char* pcModeName, char* pcModeParam, float fFloatValue);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_SetString(char* pcModeName, char* pcModeParam, char* pcStringValue, uint uiStringLen);

        /// <summary>
        /// Read forms of the OA setters, with the same two text arguments and the value written
        /// through a pointer. OA_GetString also takes the buffer length.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_GetInt(char* pcModeName, char* pcModeParam, Int32* iIntValue);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_GetFloat(char* pcModeName, char* pcModeParam, float* fFloatValue);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint OA_GetString(char* pcModeName, char* pcModeParam, char* pcStringValue, uint uiStringLen);

        /// <summary>
        /// Takes a uint mode, separate from SetFilterMode's Int32 mode.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint Filter_SetMode(uint mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint Filter_GetMode(uint* mode);

        /// <summary>
        /// Takes a float threshold by value. Filter_GetThreshold reads it through a float pointer.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint Filter_SetThreshold(float threshold);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint Filter_GetThreshold(float* threshold);

        /// <summary>
        /// The averaging calls use int (Int32), unlike the uint mode of Filter_SetMode.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint Filter_SetDataAveragingMode(int mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint Filter_GetDataAveragingMode(int* mode);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint Filter_SetAveragingFrameCount(int frames);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint Filter_GetAveragingFrameCount(int* frames);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern uint Filter_SetAveragingFactor(int averagingFactor);

        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint Filter_GetAveragingFactor(int* averagingFactor);

        /// <summary>
        /// Input and output image pointers come first, then the output buffer size as an Int32,
        /// then the processing values, with height before width at the end.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint PostProcessNoiseFilter(Int32* pInputImage, Int32* pOutputImage, Int32 iOutputBufferSize, Int32 iBaseline, Int32 iMode, float fThreshold, Int32 iHeight, Int32 iWidth);

        /// <summary>
        /// The same leading pattern as PostProcessNoiseFilter, with image count, baseline, mode,
        /// gain, QE and sensitivity in between. Height again comes before width.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint PostProcessCountConvert(Int32* pInputImage, Int32* pOutputImage, Int32 iOutputBufferSize, Int32 iNumImages, Int32 iBaseline, Int32 iMode, Int32 iEmGain, float fQE, float fSensitivity, Int32 iHeight, Int32 iWidth);

        /// <summary>
        /// pfThreshold is a float pointer next to iNumberOfThresholds, after the same input, output
        /// and size arguments.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint PostProcessPhotonCounting(Int32* pInputImage, Int32* pOutputImage, Int32 iOutputBufferSize, Int32 iNumImages, Int32 iNumframes, Int32 iNumberOfThresholds, float* pfThreshold, Int32 iHeight, Int32 iWidth);

        /// <summary>
        /// Ends with frame count and averaging factor after height and width, while the other
        /// post-process calls end with width.
        /// </summary>
        [DllImport("atmcd64d.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static unsafe extern uint PostProcessDataAveraging(Int32* pInputImage, Int32* pOutputImage, Int32 iOutputBufferSize, Int32 iNumImages, Int32 iAveragingFilterMode, Int32 iHeight, Int32 iWidth, Int32 iFrameCount, Int32 iAveragingFactor);
        #endregion

        /// <summary>
        /// The DateTime is built from the fields of the SYSTEMTIME argument passed in.
        /// </summary>
        public static DateTime GetDateTimeFromSystemTime(SYSTEMTIME stime)
        {
            // The DateTime constructor throws ArgumentOutOfRangeException if any field is out of
            // range, for example a month of 0 in an all-zero SYSTEMTIME.
            return new DateTime(stime.wYear, stime.wMonth, stime.wDay, stime.wHour, stime.wMinute, stime.wSecond, stime.wMilliseconds);
        }

        #region "Custom functions"
        //---------- Custom dll calls - to help with pinned memory problems ---------
        public static unsafe uint GetAcquiredData16(ref ushort[] arr)
        {
            // The driver writes into unmanaged memory instead of a pinned managed array. The
            // pixels are copied out afterwards, and the memory is released by FreeAll before
            // returning.
            UnmanagedMemory unmanagedMemory = new UnmanagedMemory();
            // Two bytes per ushort pixel. For example, a 1024-pixel array needs 2048 bytes.
            var pBuffer = (ushort*)unmanagedMemory.Allocate(2 * arr.Length);
            // The driver is given the element count, not the byte count, so the buffer must hold
            // arr.Length ushorts.
            var result = GetAcquiredData16(pBuffer, (uint)arr.Length);
            // The array is filled only on success. After a failure the caller's array keeps its
            // previous contents.
            if (result == DRV_SUCCESS)
            {
                // Copies element by element from unmanaged memory into the caller's array. The
                // array reference is not replaced, only its contents.
                for (int i = 0; i < arr.Length; i++) arr[i] = pBuffer[i];
            }
            // After FreeAll, pBuffer no longer points at owned memory, so nothing may read through
            // it past this point.
            unmanagedMemory.FreeAll();
            // The raw driver code is returned unchanged, so success is DRV_SUCCESS, as for the
            // pointer form.
            return result;
        }

        //AndorCapabilities New class - wrapper for the Capabilities processing
        public unsafe static AndorCapabilities GetCapabilities()
        {
            // Starts with every field zero and is returned as is when the driver call fails, so
            // the result is never null.
            AndorCapabilities aCap = new AndorCapabilities();

            // Default all-zero value, replaced from unmanaged memory only on success.
            AndorCaps aCaps = new AndorCaps();
            //Camera Capabilities
            UnmanagedMemory unmanagedMemory = new UnmanagedMemory();
            // The native struct is written into unmanaged memory and then marshalled into a
            // managed copy. That copy stays valid after FreeAll.
            var pCap = (AndorCaps*)unmanagedMemory.Allocate(sizeof(AndorCaps));
            // The struct carries its own size: twelve UInt32 fields make 48 bytes, written into
            // the first field before the call.
            pCap->ulSize = (UInt32)sizeof(AndorCaps);
            // The AndorCaps* argument selects the private import, and this public method has no
            // parameters, so the two do not clash.
            var ret = GetCapabilities(pCap);

            // The status is dropped here, so callers of the parameterless form receive only the
            // object.
            if (ret == DRV_SUCCESS)
            {
                // Marshal.PtrToStructure copies the fields in declaration order. This relies on
                // AndorCaps matching the native field layout exactly.
                aCaps = (AndorCaps)Marshal.PtrToStructure((IntPtr)pCap, typeof(AndorCaps));
                
                // Copied field by field into the public class, so callers never see the private
                // struct type.
                aCap = new AndorCapabilities()
                {
                    ulSize = aCaps.ulSize,
                    ulAcqModes = aCaps.ulAcqModes,
                    ulReadModes = aCaps.ulReadModes,
                    ulTriggerModes = aCaps.ulTriggerModes,
                    ulCameraType = aCaps.ulCameraType,
                    ulPixelMode = aCaps.ulPixelMode,
                    ulSetFunctions = aCaps.ulSetFunctions,
                    ulGetFunctions = aCaps.ulGetFunctions,
                    ulFeatures = aCaps.ulFeatures,
                    ulPCICard = aCaps.ulPCICard,
                    ulEMGainCapability = aCaps.ulEMGainCapability,
                    ulFTReadModes = aCaps.ulFTReadModes
                };
            }
            // Runs on both the success and the failure path, so the unmanaged block is always
            // released before return.
            unmanagedMemory.FreeAll();
            // A fresh object on success, otherwise the zeroed one from the start.
            return aCap; 
        }

        //GetHeadModel Custom
        public unsafe static String GetHeadModel()
        {
            // Left null when the driver reports failure.
            String name = null;

            // Each call gets its own allocator, so concurrent calls do not share a buffer.
            UnmanagedMemory unmanagedMemory = new UnmanagedMemory();
            // 1024-byte scratch buffer for the driver to write the name into.
            char* headModel = (char*)unmanagedMemory.Allocate(1024);
            //Get Head Model Name
            var ret = GetHeadModel(headModel);
            // Reads the buffer as an 8-bit ANSI string up to the first zero byte, even though the
            // pointer is typed as a UTF-16 char pointer.
            if (ret == DRV_SUCCESS) name = Marshal.PtrToStringAnsi((IntPtr)headModel);
            // PtrToStringAnsi has already copied the text into a managed string, so freeing the
            // buffer leaves name intact.
            unmanagedMemory.FreeAll();

            return name;
        }

        //GetAllImages16 - Reads the whole circular buffer.
        public unsafe static uint GetAllImages16(Int32 imageLength, out List<ushort[]> arr)
        {
            // An out parameter must be assigned on every path. It starts as null and stays null
            // for any code other than DRV_SUCCESS from the image read.
            arr = null;
            // A frame length below 1 is rejected before any driver call, and arr is left null.
            if (imageLength < 1) return DRV_ERROR_BUFFSIZE;

            // Placeholder, overwritten by each driver result before it is used.
            UInt32 ret = 0;

            // Holds 0 until the driver writes through its address.
            Int64 l_First = new Int64();

            // The total acquired count is read here, but l_First is overwritten below with the
            // frame count. Only the GetNumberNewImages status is checked.
            ret = wrapper.GetTotalNumberImagesAcquired(&l_First);
            // first and last are stack locals, so taking their addresses needs no fixed statement.
            Int64 first = new Int64();
            Int64 last = new Int64();
            // Fills first and last with the index range that the later GetImages16 call requests.
            // Its status replaces the earlier one in ret.
            ret = wrapper.GetNumberNewImages(&first, &last);

            // Throws instead of returning a status when the index query fails or reports fewer
            // than one frame (last - first < 0). Callers must catch this.
            if (ret != DRV_SUCCESS || ((last - first) < 0)) throw new Exception("No frames acquired");
                      
            // Inclusive frame count. For example, first = 5 and last = 9 gives 5 frames.
            l_First = last - first + 1;

            // Allocated only after the throw above, so that path has nothing to release.
            UnmanagedMemory unmanagedMemory = new UnmanagedMemory();
            // Buffer size in bytes: 2 bytes per pixel × pixels per frame × frames. For example,
            // 1024 pixels and 5 frames give 10240 bytes. The product is computed in int, so very
            // large requests overflow.
            int maxArrSize = (imageLength * 2) * (int)(l_First);
            // Sized in bytes by maxArrSize, and typed as ushort* so that indexing steps 2 bytes
            // per element.
            var pBuffer = (ushort*)unmanagedMemory.Allocate(maxArrSize);

            // Both start at 0 and are written by the driver during the read.
            Int64 validfirst = 0;
            Int64 validlast = 0;

            // Requests first to last with a size of imageLength × frames elements, 1024 × 5 = 5120
            // in the earlier example, which matches the 10240-byte buffer.
            ret = GetImages16(first, last, pBuffer, (ulong)(imageLength * l_First), &validfirst, &validlast);

            // Only a successful read creates the list, otherwise arr remains null.
            if (ret == DRV_SUCCESS)
            {
                // The number of frames copied out is taken from the valid range reported by the
                // driver, not from the requested range.
                int numScans = (int)(validlast - validfirst + 1);
                // The capacity is numScans. List throws ArgumentOutOfRangeException for a negative
                // capacity, which happens when validlast is more than one below validfirst.
                arr = new List<ushort[]>(numScans);
                for (int s = 0; s < numScans; s++)
                {
                    // Frames sit back to back in the buffer, so frame s starts at element s ×
                    // imageLength.
                    ushort[] newScan = new ushort[imageLength];
                    // Example: frame 2, pixel 3 with imageLength 1024 reads element 2 × 1024 + 3 =
                    // 2051.
                    for (int p = 0; p < imageLength; p++)
                        newScan[p] = pBuffer[s * imageLength + p];
                    // Each frame is its own array, so the list holds numScans independent copies.
                    arr.Add(newScan);
                }
            }
            // Runs whether or not the read succeeded. The copied arrays stay valid afterwards.
            unmanagedMemory.FreeAll();

            // Returns the GetImages16 code. A failed GetNumberNewImages has already thrown
            // instead.
            return ret;
        }

        /// <summary>
        /// Copies the newest frame into the caller's array, sized by arr.Length. A null array
        /// returns DRV_ERROR_BUFFSIZE without calling the driver.
        /// </summary>
        public static unsafe uint GetMostRecentImage16(ref ushort[] arr)
        {
            // The null check returns before any allocation, so nothing needs freeing on that path.
            if (arr == null) return DRV_ERROR_BUFFSIZE;

            UnmanagedMemory unmanagedMemory = new UnmanagedMemory();

            // The byte size is 2 × arr.Length, while the element count arr.Length is what goes to
            // the driver.
            var pBuffer = (ushort*)unmanagedMemory.Allocate(2 * arr.Length);
            // The ushort* argument selects the public pointer import of the same name.
            var result = GetMostRecentImage16(pBuffer, (uint)arr.Length);
            // The caller's array is overwritten only on success.
            if (result == DRV_SUCCESS)
            {
                // Copies arr.Length elements, the same count the driver received as size.
                for (int i = 0; i < arr.Length; i++) arr[i] = pBuffer[i];
            }
            unmanagedMemory.FreeAll();
            return result;
        }

        /// <summary>
        /// Same contract as GetMostRecentImage16, but reads the oldest frame still held by the
        /// driver.
        /// </summary>
        public static unsafe uint GetOldestImage16(ref ushort[] arr)
        {
            // Same null check as GetMostRecentImage16, returning before allocation.
            if (arr == null) return DRV_ERROR_BUFFSIZE;

            UnmanagedMemory unmanagedMemory = new UnmanagedMemory();

            // Same sizing as GetMostRecentImage16, 2 bytes per element, for example 2048 bytes for
            // 1024 pixels.
            var pBuffer = (ushort*)unmanagedMemory.Allocate(2 * arr.Length);
            // Calls the private pointer import, which this overload makes reachable from outside
            // the class.
            var result = GetOldestImage16(pBuffer, (uint)arr.Length);
            if (result == DRV_SUCCESS)
            {
                for (int i = 0; i < arr.Length; i++) arr[i] = pBuffer[i];
            }
            unmanagedMemory.FreeAll();
            return result;
        }

        /// <summary>
        /// The output value is assigned whatever the status, so after a failed call it may be the
        /// initial 0. Check the returned code before using the temperature.
        /// </summary>
        public static unsafe uint GetTemperatureF(ref float temperature)
        {
            // Local float that starts at 0 and whose address goes to the driver.
            float t1 = 0;
            // Taking &t1 needs no fixed statement because t1 is a stack local.
            uint ret = wrapper.GetTemperatureF(&t1);
            temperature = t1;
            return ret;
        }

        // value names for GetCapabilites()->ulAcqModes
        public enum AcqModes
        {
            /// <summary>
            /// The bits match the AC_ACQMODE_ constants one for one (Single 0x1 up to Overlap
            /// 0x40). Without [Flags], ToString on a combined value such as (AcqModes)0x5 gives
            /// "5", not a list of names.
            /// </summary>
            Single = 0x00000001,
            Video = 0x00000002,
            Accumulate = 0x00000004,
            Kinetic = 0x00000008,
            FrameTransfer = 0x00000010,
            FastKinetics = 0x00000020,
            Overlap = 0x00000040
        }

        // value names for GetCapabilites()->ulTriggerModes
        public enum TriggerModes
        {

            /// <summary>
            /// The values match the AC_TRIGGERMODE_ constants, and ExternalExposure (0x20) is also
            /// the AC_TRIGGERMODE_BULB bit.
            /// </summary>
            Internal = 0x00000001,
            External = 0x00000002,
            ExternalFullVerticalBinning = 0x00000004,
            Continuous = 0x00000008,
            ExternalStart = 0x00000010,
            ExternalExposure = 0x00000020,
            Inverted = 0x00000040,
            ExternalChargeShifting = 0x00000080,
        }


        // value names for AndorCapabilities.ReadModes
        public enum ReadModes
        {
            /// <summary>
            /// Capability bits matching the AC_READMODE_ constants, used by IsReadModeAvailable and
            /// IsFtReadModeAvailable. They are not SetReadMode arguments.
            /// </summary>
            FullImage = 0x00000001,
            SubImage = 0x00000002,
            SingleTrack = 0x00000004,
            FullVerticalBinning = 0x00000008,
            Multitrack = 0x00000010,
            RandomTrack = 0x00000020,
            MultiTrackScan = 0x00000040
        }

        // enum names for AndorCapabilities.CameraType
        public enum eCameraType
        {
            /// <summary>
            /// The values 0 to 22 match the AC_CAMERATYPE_ constants one for one, so a constant and
            /// the member with the same name share a number.
            /// </summary>
            AC_CAMERATYPE_PDA = 0,
            AC_CAMERATYPE_IXON = 1,
            AC_CAMERATYPE_ICCD = 2,
            AC_CAMERATYPE_EMCCD = 3,
            AC_CAMERATYPE_CCD = 4,
            AC_CAMERATYPE_ISTAR = 5,
            AC_CAMERATYPE_VIDEO = 6,
            AC_CAMERATYPE_IDUS = 7,
            AC_CAMERATYPE_NEWTON = 8,
            AC_CAMERATYPE_SURCAM = 9,
            AC_CAMERATYPE_USBICCD = 10,
            AC_CAMERATYPE_LUCA = 11,
            AC_CAMERATYPE_RESERVED = 12,
            AC_CAMERATYPE_IKON = 13,
            AC_CAMERATYPE_INGAAS = 14,
            AC_CAMERATYPE_IVAC = 15,
            AC_CAMERATYPE_UNPROGRAMMED = 16,
            AC_CAMERATYPE_CLARA = 17,
            AC_CAMERATYPE_USBISTAR = 18,
            AC_CAMERATYPE_SIMCAM = 19,
            AC_CAMERATYPE_NEO = 20,
            AC_CAMERATYPE_IXONULTRA = 21,
            AC_CAMERATYPE_VOLMOS = 22
        }

        #endregion

        #region "Struct definitions"
        /// <summary>
        /// Managed image of the driver's capability struct. Field order and the all-UInt32 types
        /// must not change, or GetCapabilities will read shifted values. For example, 12 fields of
        /// 4 bytes each make 48 bytes.
        /// </summary>
        private struct AndorCaps
        {
            /// <summary>
            /// First field, set to sizeof(AndorCaps) before the call. The other eleven are read
            /// back after it.
            /// </summary>
            public UInt32 ulSize;
            public UInt32 ulAcqModes;
            public UInt32 ulReadModes;
            public UInt32 ulTriggerModes;
            public UInt32 ulCameraType;
            public UInt32 ulPixelMode;
            public UInt32 ulSetFunctions;
            public UInt32 ulGetFunctions;
            public UInt32 ulFeatures;
            public UInt32 ulPCICard;
            public UInt32 ulEMGainCapability;
            //new in SDK2
            public UInt32 ulFTReadModes;
        }

        /// <summary>
        /// Field order matches the Win32 SYSTEMTIME layout: eight 16-bit fields, 16 bytes in total.
        /// It is passed by pointer to the timing calls.
        /// </summary>
        public struct SYSTEMTIME
        {
            public ushort wYear;
            /// <summary>
            /// The DateTime constructor in GetDateTimeFromSystemTime needs 1 to 12 here and a wDay
            /// that is valid for that month and year.
            /// </summary>
            public ushort wMonth;
            /// <summary>
            /// GetDateTimeFromSystemTime does not pass this field on, and DateTime works out its
            /// own day of week.
            /// </summary>
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            /// <summary>
            /// DateTime accepts 0 to 999 for the milliseconds.
            /// </summary>
            public ushort wMilliseconds;
        }

        /// <summary>
        /// Passed by pointer to DemosaicImage. The fields are private, so this type cannot be
        /// filled in from outside this struct as written.
        /// </summary>
        public struct ColorDemosaicInfo
        {
            /// <summary>
            /// Six Int32 fields, 24 bytes, laid out in declaration order.
            /// </summary>
            private Int32 iX;
            private Int32 iY;
            private Int32 iAlgorithm;
            private Int32 iXPhase;
            private Int32 iYPhase;
            private Int32 iBackground;
        }

        /// <summary>
        /// Passed by pointer to WhiteBalance. The field order forms the native layout and must stay
        /// as shown.
        /// </summary>
        public struct WhiteBalanceInfo
        {
            /// <summary>
            /// Nine Int32 fields, 36 bytes, with iSize first, like ulSize in AndorCaps.
            /// </summary>
            private Int32 iSize;
            private Int32 iX;
            private Int32 iY;
            private Int32 iAlgorithm;
            private Int32 iROI_left;
            private Int32 iROI_right;
            private Int32 iROI_top;
            private Int32 iROI_bottom;
            private Int32 iOperation;
        }

        /// <summary>
        /// Public copy of the capability bit fields, with helpers for testing them. An instance
        /// built after a failed read has all fields at zero.
        /// </summary>
        public class AndorCapabilities
        {
            /// <summary>
            /// Copied from the native struct. Unlike AndorCaps, this class is freely created and
            /// changed, and its layout plays no part in marshalling.
            /// </summary>
            public UInt32 ulSize;
            public UInt32 ulAcqModes;
            public UInt32 ulReadModes;
            public UInt32 ulTriggerModes;
            public UInt32 ulCameraType;
            /// <summary>
            /// Tested with the AC_PIXELMODE_ constants: depth bits sit in the low byte and colour
            /// bits start at 0x010000, so 0x010004 means 16-bit RGB.
            /// </summary>
            public UInt32 ulPixelMode;
            /// <summary>
            /// Tested with the AC_SETFUNCTION_ constants. No helper here wraps it, so callers write
            /// (ulSetFunctions &amp; AC_SETFUNCTION_TEMPERATURE) != 0 themselves, which compiles
            /// because the constant converts to uint.
            /// </summary>
            public UInt32 ulSetFunctions;
            /// <summary>
            /// Tested with the AC_GETFUNCTION_ constants. The same capability can use a different
            /// bit here than in ulSetFunctions.
            /// </summary>
            public UInt32 ulGetFunctions;
            /// <summary>
            /// Tested with the AC_FEATURES_ constants. For example, 0x0C has SPOOLING (0x04) and
            /// SHUTTER (0x08) set.
            /// </summary>
            public UInt32 ulFeatures;
            public UInt32 ulPCICard;
            /// <summary>
            /// Holds the AC_EMGAIN_ bits, 0x1 to 0x8.
            /// </summary>
            public UInt32 ulEMGainCapability;
            //new in SDK2
            public UInt32 ulFTReadModes;

            public bool IsAcqModeAvailable(AcqModes mode)
            {
                // True if any bit of the given flag is set. For example, ulAcqModes = 0x0D with
                // Kinetic (0x8) gives true.
                return (ulAcqModes & (uint)mode) != 0;
            }

            /// <summary>
            /// Example: ulReadModes 0x0B with FullVerticalBinning (0x8) gives 0x8, so true. With
            /// SingleTrack (0x4) it gives 0, so false.
            /// </summary>
            public bool IsReadModeAvailable(ReadModes mode)
            {
                return (ulReadModes & (uint)mode) != 0;
            }

            /// <summary>
            /// Checks the frame-transfer read mode mask, which is kept separately from ulReadModes.
            /// A mode can therefore appear in one mask and not the other.
            /// </summary>
            public bool IsFtReadModeAvailable(ReadModes mode)
            {
                return (ulFTReadModes & (uint)mode) != 0;
            }

            /// <summary>
            /// Example: ulTriggerModes 0x03 has Internal and External set, so External (0x2) tests
            /// true and ExternalStart (0x10) tests false.
            /// </summary>
            public bool IsTriggerModeAvailable(TriggerModes mode)
            {
                return (ulTriggerModes & (uint)mode) != 0;
            }

            public eCameraType GetCameraType()
            {
                // A plain cast, so a value with no named member still produces an eCameraType
                // holding the raw number.
                return (eCameraType)ulCameraType;
            }

            public string GetCameraTypeString()
            {
                // For example, value 8 gives "NEWTON". A value with no enum name, such as 23,
                // gives the digits "23", because ToString falls back to the number.
                return GetCameraType().ToString().Replace("AC_CAMERATYPE_", "");
            }
        }
        #endregion

        #region "Defines"        
        /// <summary>
        /// Driver status codes. The functions return uint while these constants are Int32.
        /// Comparisons still work because every value is positive.
        /// </summary>
        public const Int32 DRV_ERROR_CODES = 20001;
        /// <summary>
        /// The only general success code. The temperature calls report their state through the
        /// DRV_TEMP codes below instead.
        /// </summary>
        public const Int32 DRV_SUCCESS = 20002;
        /// <summary>
        /// Codes 20003 to 20015 follow DRV_SUCCESS one by one. No constant here has the value
        /// 20016.
        /// </summary>
        public const Int32 DRV_VXDNOTINSTALLED = 20003;
        public const Int32 DRV_ERROR_SCAN = 20004;
        public const Int32 DRV_ERROR_CHECK_SUM = 20005;
        public const Int32 DRV_ERROR_FILELOAD = 20006;
        public const Int32 DRV_UNKNOWN_FUNCTION = 20007;
        public const Int32 DRV_ERROR_VXD_INIT = 20008;
        public const Int32 DRV_ERROR_ADDRESS = 20009;
        public const Int32 DRV_ERROR_PAGELOCK = 20010;
        public const Int32 DRV_ERROR_PAGEUNLOCK = 20011;
        public const Int32 DRV_ERROR_BOARDTEST = 20012;
        public const Int32 DRV_ERROR_ACK = 20013;
        public const Int32 DRV_ERROR_UP_FIFO = 20014;
        public const Int32 DRV_ERROR_PATTERN = 20015;

        /// <summary>
        /// Codes ending in 00, 17, 33, 49, 65 or 80 (for example 20017, 20033) act as group headers
        /// for the codes that follow them.
        /// </summary>
        public const Int32 DRV_ACQUISITION_ERRORS = 20017;
        /// <summary>
        /// The acquisition group runs from 20018 to 20029 under the 20017 header. 20030 to 20032
        /// have no constant here.
        /// </summary>
        public const Int32 DRV_ACQ_BUFFER = 20018;
        public const Int32 DRV_ACQ_DOWNFIFO_FULL = 20019;
        public const Int32 DRV_PROC_UNKONWN_INSTRUCTION = 20020;
        public const Int32 DRV_ILLEGAL_OP_CODE = 20021;
        public const Int32 DRV_KINETIC_TIME_NOT_MET = 20022;
        public const Int32 DRV_ACCUM_TIME_NOT_MET = 20023;
        public const Int32 DRV_NO_NEW_DATA = 20024;
        public const Int32 DRV_PCI_DMA_FAIL = 20025;
        public const Int32 DRV_SPOOLERROR = 20026;
        public const Int32 DRV_SPOOLSETUPERROR = 20027;
        public const Int32 DRV_FILESIZELIMITERROR = 20028;
        public const Int32 DRV_ERROR_FILESAVE = 20029;

        /// <summary>
        /// DRV_TEMPERATURE_CODES and DRV_TEMP_CODES share 20033, so a switch cannot list both names
        /// as separate cases.
        /// </summary>
        public const Int32 DRV_TEMPERATURE_CODES = 20033;
        public const Int32 DRV_TEMPERATURE_OFF = 20034;
        public const Int32 DRV_TEMPERATURE_NOT_STABILIZED = 20035;
        public const Int32 DRV_TEMPERATURE_STABILIZED = 20036;
        public const Int32 DRV_TEMPERATURE_NOT_REACHED = 20037;
        public const Int32 DRV_TEMPERATURE_OUT_RANGE = 20038;
        public const Int32 DRV_TEMPERATURE_NOT_SUPPORTED = 20039;
        public const Int32 DRV_TEMPERATURE_DRIFT = 20040;
        /// <summary>
        /// The DRV_TEMP_ names are aliases with the same values as DRV_TEMPERATURE_. For example,
        /// both DRV_TEMP_STABILIZED and DRV_TEMPERATURE_STABILIZED are 20036, so either may be
        /// compared.
        /// </summary>
        public const Int32 DRV_TEMP_CODES = 20033;
        public const Int32 DRV_TEMP_OFF = 20034;
        public const Int32 DRV_TEMP_NOT_STABILIZED = 20035;
        public const Int32 DRV_TEMP_STABILIZED = 20036;
        public const Int32 DRV_TEMP_NOT_REACHED = 20037;
        public const Int32 DRV_TEMP_OUT_RANGE = 20038;
        public const Int32 DRV_TEMP_NOT_SUPPORTED = 20039;
        public const Int32 DRV_TEMP_DRIFT = 20040;

        /// <summary>
        /// General errors 20050 to 20055 follow the 20049 header.
        /// </summary>
        public const Int32 DRV_GENERAL_ERRORS = 20049;
        public const Int32 DRV_INVALID_AUX = 20050;
        public const Int32 DRV_COF_NOTLOADED = 20051;
        public const Int32 DRV_FPGAPROG = 20052;
        public const Int32 DRV_FLEXERROR = 20053;
        public const Int32 DRV_GPIBERROR = 20054;
        public const Int32 DRV_EEPROMVERSIONERROR = 20055;

        /// <summary>
        /// DRV_DATATYPE (20064) sits just before the driver-errors header 20065, not after it.
        /// </summary>
        public const Int32 DRV_DATATYPE = 20064;
        public const Int32 DRV_DRIVER_ERRORS = 20065;
        public const Int32 DRV_P1INVALID = 20066;
        public const Int32 DRV_P2INVALID = 20067;
        public const Int32 DRV_P3INVALID = 20068;
        public const Int32 DRV_P4INVALID = 20069;
        public const Int32 DRV_INIERROR = 20070;
        public const Int32 DRV_COFERROR = 20071;
        /// <summary>
        /// DRV_ACQUIRING and DRV_IDLE fall numerically inside the 20065 to 20079 run, so a range
        /// test over those codes also catches them.
        /// </summary>
        public const Int32 DRV_ACQUIRING = 20072;
        public const Int32 DRV_IDLE = 20073;
        public const Int32 DRV_TEMPCYCLE = 20074;
        public const Int32 DRV_NOT_INITIALIZED = 20075;
        /// <summary>
        /// P5INVALID and P6INVALID (20076, 20077) follow NOT_INITIALIZED, not P4INVALID (20069).
        /// </summary>
        public const Int32 DRV_P5INVALID = 20076;
        public const Int32 DRV_P6INVALID = 20077;
        public const Int32 DRV_INVALID_MODE = 20078;
        public const Int32 DRV_INVALID_FILTER = 20079;

        public const Int32 DRV_I2CERRORS = 20080;
        public const Int32 DRV_I2CDEVNOTFOUND = 20081;
        public const Int32 DRV_I2CTIMEOUT = 20082;
        /// <summary>
        /// P7INVALID to P11INVALID (20083 to 20087) follow the I2C codes, apart from P1 to P6.
        /// </summary>
        public const Int32 DRV_P7INVALID = 20083;
        public const Int32 DRV_P8INVALID = 20084;
        public const Int32 DRV_P9INVALID = 20085;
        public const Int32 DRV_P10INVALID = 20086;
        public const Int32 DRV_P11INVALID = 20087;

        /// <summary>
        /// 20088 has no constant here. This run goes on up to 20101.
        /// </summary>
        public const Int32 DRV_USBERROR = 20089;
        public const Int32 DRV_IOCERROR = 20090;
        public const Int32 DRV_VRMVERSIONERROR = 20091;
        public const Int32 DRV_GATESTEPERROR = 20092;
        public const Int32 DRV_USB_INTERRUPT_ENDPOINT_ERROR = 20093;
        public const Int32 DRV_RANDOM_TRACK_ERROR = 20094;
        public const Int32 DRV_INVALID_TRIGGER_MODE = 20095;
        public const Int32 DRV_LOAD_FIRMWARE_ERROR = 20096;
        public const Int32 DRV_DIVIDE_BY_ZERO_ERROR = 20097;
        public const Int32 DRV_INVALID_RINGEXPOSURES = 20098;
        public const Int32 DRV_BINNING_ERROR = 20099;
        public const Int32 DRV_INVALID_AMPLIFIER = 20100;
        public const Int32 DRV_INVALID_COUNTCONVERT_MODE = 20101;

        /// <summary>
        /// These three codes sit in a separate 20990 block, out of sequence with the others.
        /// </summary>
        public const Int32 DRV_ERROR_NOCAMERA = 20990;
        public const Int32 DRV_NOT_SUPPORTED = 20991;
        public const Int32 DRV_NOT_AVAILABLE = 20992;

        /// <summary>
        /// These mapping codes, 20115 to 20118, are declared after the 20990 block but are
        /// numerically lower.
        /// </summary>
        public const Int32 DRV_ERROR_MAP = 20115;
        public const Int32 DRV_ERROR_UNMAP = 20116;
        public const Int32 DRV_ERROR_MDL = 20117;
        public const Int32 DRV_ERROR_UNMDL = 20118;
        /// <summary>
        /// Also returned by the managed helpers in this class when they are given a null array or a
        /// frame length below 1, before the driver is called.
        /// </summary>
        public const Int32 DRV_ERROR_BUFFSIZE = 20119;
        /// <summary>
        /// No constant here has the value 20120, between BUFFSIZE and NOHANDLE.
        /// </summary>
        public const Int32 DRV_ERROR_NOHANDLE = 20121;

        public const Int32 DRV_GATING_NOT_AVAILABLE = 20130;
        public const Int32 DRV_FPGA_VOLTAGE_ERROR = 20131;

        /// <summary>
        /// OW codes run from 20150 to 20155, and MSTIMINGS follows at 20156.
        /// </summary>
        public const Int32 DRV_OW_CMD_FAIL = 20150;
        public const Int32 DRV_OWMEMORY_BAD_ADDR = 20151;
        public const Int32 DRV_OWCMD_NOT_AVAILABLE = 20152;
        public const Int32 DRV_OW_NO_SLAVES = 20153;
        public const Int32 DRV_OW_NOT_INITIALIZED = 20154;
        public const Int32 DRV_OW_ERROR_SLAVE_NUM = 20155;
        public const Int32 DRV_MSTIMINGS_ERROR = 20156;

        /// <summary>
        /// One unbroken run of 23 OA codes, 20173 to 20195.
        /// </summary>
        public const Int32 DRV_OA_NULL_ERROR = 20173;
        public const Int32 DRV_OA_PARSE_DTD_ERROR = 20174;
        public const Int32 DRV_OA_DTD_VALIDATE_ERROR = 20175;
        public const Int32 DRV_OA_FILE_ACCESS_ERROR = 20176;
        public const Int32 DRV_OA_FILE_DOES_NOT_EXIST = 20177;
        public const Int32 DRV_OA_XML_INVALID_OR_NOT_FOUND_ERROR = 20178;
        public const Int32 DRV_OA_PRESET_FILE_NOT_LOADED = 20179;
        public const Int32 DRV_OA_USER_FILE_NOT_LOADED = 20180;
        public const Int32 DRV_OA_PRESET_AND_USER_FILE_NOT_LOADED = 20181;
        public const Int32 DRV_OA_INVALID_FILE = 20182;
        public const Int32 DRV_OA_FILE_HAS_BEEN_MODIFIED = 20183;
        public const Int32 DRV_OA_BUFFER_FULL = 20184;
        public const Int32 DRV_OA_INVALID_STRING_LENGTH = 20185;
        public const Int32 DRV_OA_INVALID_CHARS_IN_NAME = 20186;
        public const Int32 DRV_OA_INVALID_NAMING = 20187;
        public const Int32 DRV_OA_GET_CAMERA_ERROR = 20188;
        public const Int32 DRV_OA_MODE_ALREADY_EXISTS = 20189;
        public const Int32 DRV_OA_STRINGS_NOT_EQUAL = 20190;
        public const Int32 DRV_OA_NO_USER_DATA = 20191;
        public const Int32 DRV_OA_VALUE_NOT_SUPPORTED = 20192;
        public const Int32 DRV_OA_MODE_DOES_NOT_EXIST = 20193;
        public const Int32 DRV_OA_CAMERA_NOT_SUPPORTED = 20194;
        public const Int32 DRV_OA_FAILED_TO_GET_MODE = 20195;

        public const Int32 DRV_PROCESSING_FAILED = 20211;

        // Defines for GetCapabilites()->ulAcqModes
        public const Int32 AC_ACQMODE_SINGLE = 0x1;
        public const Int32 AC_ACQMODE_VIDEO = 0x2;
        public const Int32 AC_ACQMODE_ACCUMULATE = 0x4;
        public const Int32 AC_ACQMODE_KINETIC = 0x8;
        public const Int32 AC_ACQMODE_FRAMETRANSFER = 0x10;
        public const Int32 AC_ACQMODE_FASTKINETICS = 0x20;
        public const Int32 AC_ACQMODE_OVERLAP = 0x40;

        // Defines for GetCapabilites()->ulReadModes
        public const Int32 AC_READMODE_FULLIMAGE = 0x1;
        public const Int32 AC_READMODE_SUBIMAGE = 0x2;
        public const Int32 AC_READMODE_SINGLETRACK = 0x4;
        public const Int32 AC_READMODE_FVB = 0x8;
        public const Int32 AC_READMODE_MULTITRACK = 0x10;
        public const Int32 AC_READMODE_RANDOMTRACK = 0x20;
        public const Int32 AC_READMODE_MULTITRACKSCAN = 0x40;

        // Defines for GetCapabilites()->ulTriggerModes
        public const Int32 AC_TRIGGERMODE_INTERNAL = 0x1;
        public const Int32 AC_TRIGGERMODE_EXTERNAL = 0x2;
        public const Int32 AC_TRIGGERMODE_EXTERNAL_FVB_EM = 0x04;
        public const Int32 AC_TRIGGERMODE_CONTINUOUS = 0x8;
        public const Int32 AC_TRIGGERMODE_EXTERNALSTART = 0x10;
        public const Int32 AC_TRIGGERMODE_EXTERNALEXPOSURE = 0x20;
        public const Int32 AC_TRIGGERMODE_INVERTED = 0x40;
        public const Int32 AC_TRIGGERMODE_EXTERNAL_CHARGESHIFTING = 0x80;
        /// <summary>
        /// Same bit as AC_TRIGGERMODE_EXTERNALEXPOSURE (0x20). Testing either name tests the same
        /// capability.
        /// </summary>
        public const Int32 AC_TRIGGERMODE_BULB = 0x20; // same as AC_TRIGGERMODE_EXTERNALEXPOSURE

        // Defines for GetCapabilites()->ulCameraType
        public const Int32 AC_CAMERATYPE_PDA = 0;
        public const Int32 AC_CAMERATYPE_IXON = 1;
        public const Int32 AC_CAMERATYPE_ICCD = 2;
        public const Int32 AC_CAMERATYPE_EMCCD = 3;
        public const Int32 AC_CAMERATYPE_CCD = 4;
        public const Int32 AC_CAMERATYPE_ISTAR = 5;
        public const Int32 AC_CAMERATYPE_VIDEO = 6;
        public const Int32 AC_CAMERATYPE_IDUS = 7;
        public const Int32 AC_CAMERATYPE_NEWTON = 8;
        public const Int32 AC_CAMERATYPE_SURCAM = 9;
        public const Int32 AC_CAMERATYPE_USBICCD = 10;
        public const Int32 AC_CAMERATYPE_LUCA = 11;
        public const Int32 AC_CAMERATYPE_RESERVED = 12;
        public const Int32 AC_CAMERATYPE_IKON = 13;
        public const Int32 AC_CAMERATYPE_INGAAS = 14;
        public const Int32 AC_CAMERATYPE_IVAC = 15;
        public const Int32 AC_CAMERATYPE_UNPROGRAMMED = 16;
        public const Int32 AC_CAMERATYPE_CLARA = 17;
        public const Int32 AC_CAMERATYPE_USBISTAR = 18;
        public const Int32 AC_CAMERATYPE_SIMCAM = 19;
        public const Int32 AC_CAMERATYPE_NEO = 20;
        public const Int32 AC_CAMERATYPE_IXONULTRA = 21;
        public const Int32 AC_CAMERATYPE_VOLMOS = 22;

        // Defines for GetCapabilites()->ulPixelMode
        public const Int32 AC_PIXELMODE_8BIT = 0x000001;
        public const Int32 AC_PIXELMODE_14BIT = 0x000002;
        public const Int32 AC_PIXELMODE_16BIT = 0x000004;
        public const Int32 AC_PIXELMODE_32BIT = 0x000008;
        /// <summary>
        /// MONO is 0, so (ulPixelMode &amp; AC_PIXELMODE_MONO) is always 0. Mono is indicated by
        /// neither the RGB nor the CMY bit (0x010000 / 0x020000) being set.
        /// </summary>
        public const Int32 AC_PIXELMODE_MONO = 0x000000;
        /// <summary>
        /// RGB and CMY occupy bits 16 and 17, clear of the depth bits, so 0x020002 reads as 14-bit
        /// CMY.
        /// </summary>
        public const Int32 AC_PIXELMODE_RGB = 0x010000;
        public const Int32 AC_PIXELMODE_CMY = 0x020000;

        // Defines for GetCapabilites()->ulSetFunctions
        public const Int32 AC_SETFUNCTION_VREADOUT = 0x01;
        public const Int32 AC_SETFUNCTION_HREADOUT = 0x02;
        public const Int32 AC_SETFUNCTION_TEMPERATURE = 0x04;
        public const Int32 AC_SETFUNCTION_MCPGAIN = 0x08;
        public const Int32 AC_SETFUNCTION_EMCCDGAIN = 0x10;
        public const Int32 AC_SETFUNCTION_BASELINECLAMP = 0x20;
        public const Int32 AC_SETFUNCTION_VSAMPLITUDE = 0x40;
        public const Int32 AC_SETFUNCTION_HIGHCAPACITY = 0x80;
        public const Int32 AC_SETFUNCTION_BASELINEOFFSET = 0x0100;
        public const Int32 AC_SETFUNCTION_PREAMPGAIN = 0x0200;
        public const Int32 AC_SETFUNCTION_CROPMODE = 0x0400;
        public const Int32 AC_SETFUNCTION_DMAPARAMETERS = 0x0800;
        public const Int32 AC_SETFUNCTION_HORIZONTALBIN = 0x1000;
        public const Int32 AC_SETFUNCTION_MULTITRACKHRANGE = 0x2000;
        public const Int32 AC_SETFUNCTION_RANDOMTRACKNOGAPS = 0x4000;
        public const Int32 AC_SETFUNCTION_EMADVANCED = 0x8000;
        /// <summary>
        /// GATEMODE at 0x00010000 starts the upper half of the set-function mask, and REGISTERPACK
        /// at 0x02000000 is the highest set-function bit defined here.
        /// </summary>
        public const Int32 AC_SETFUNCTION_GATEMODE = 0x00010000;
        public const Int32 AC_SETFUNCTION_DDGTIMES = 0x00020000;
        public const Int32 AC_SETFUNCTION_IOC = 0x00040000;
        public const Int32 AC_SETFUNCTION_INTELLIGATE = 0x00080000;
        public const Int32 AC_SETFUNCTION_INSERTION_DELAY = 0x00100000;
        public const Int32 AC_SETFUNCTION_GATESTEP = 0x00200000;
        public const Int32 AC_SETFUNCTION_TRIGGERTERMINATION = 0x00400000;
        public const Int32 AC_SETFUNCTION_EXTENDEDNIR = 0x00800000;
        public const Int32 AC_SETFUNCTION_SPOOLTHREADCOUNT = 0x01000000;
        public const Int32 AC_SETFUNCTION_REGISTERPACK = 0x02000000;
        /// <summary>
        /// GAIN and ICCDGAIN are aliases of MCPGAIN (0x08) in the set-function mask.
        /// </summary>
        public const Int32 AC_SETFUNCTION_GAIN = 0x8;
        public const Int32 AC_SETFUNCTION_ICCDGAIN = 0x08;

        // Defines for GetCapabilites()->ulGetFunctions
        public const Int32 AC_GETFUNCTION_TEMPERATURE = 0x01;
        public const Int32 AC_GETFUNCTION_TARGETTEMPERATURE = 0x02;
        public const Int32 AC_GETFUNCTION_TEMPERATURERANGE = 0x04;
        public const Int32 AC_GETFUNCTION_DETECTORSIZE = 0x08;
        public const Int32 AC_GETFUNCTION_MCPGAIN = 0x10;
        public const Int32 AC_GETFUNCTION_EMCCDGAIN = 0x20;
        public const Int32 AC_GETFUNCTION_HVFLAG = 0x40;
        public const Int32 AC_GETFUNCTION_GATEMODE = 0x80;
        public const Int32 AC_GETFUNCTION_DDGTIMES = 0x0100;
        public const Int32 AC_GETFUNCTION_IOC = 0x0200;
        public const Int32 AC_GETFUNCTION_INTELLIGATE = 0x0400;
        public const Int32 AC_GETFUNCTION_INSERTION_DELAY = 0x0800;
        public const Int32 AC_GETFUNCTION_GATESTEP = 0x1000;
        public const Int32 AC_GETFUNCTION_PHOSPHORSTATUS = 0x2000;
        public const Int32 AC_GETFUNCTION_MCPGAINTABLE = 0x4000;
        public const Int32 AC_GETFUNCTION_BASELINECLAMP = 0x8000;
        /// <summary>
        /// GAIN and ICCDGAIN are aliases of MCPGAIN (0x10) in the get-function mask. The same
        /// capability has a different bit in the set mask (0x08).
        /// </summary>
        public const Int32 AC_GETFUNCTION_GAIN = 0x10;
        public const Int32 AC_GETFUNCTION_ICCDGAIN = 0x10;

        // Defines for GetCapabilites()->ulFeatures
        public const Int32 AC_FEATURES_POLLING = 0x01;
        public const Int32 AC_FEATURES_EVENTS = 0x02;
        public const Int32 AC_FEATURES_SPOOLING = 0x04;
        public const Int32 AC_FEATURES_SHUTTER = 0x08;
        public const Int32 AC_FEATURES_SHUTTEREX = 0x10;
        public const Int32 AC_FEATURES_EXTERNAL_I2C = 0x20;
        public const Int32 AC_FEATURES_SATURATIONEVENT = 0x40;
        public const Int32 AC_FEATURES_FANCONTROL = 0x80;
        public const Int32 AC_FEATURES_MIDFANCONTROL = 0x0100;
        public const Int32 AC_FEATURES_TEMPERATUREDURINGACQUISITION = 0x0200;
        public const Int32 AC_FEATURES_KEEPCLEANCONTROL = 0x0400;
        public const Int32 AC_FEATURES_DDGLITE = 0x0800;
        public const Int32 AC_FEATURES_FTEXTERNALEXPOSURE = 0x1000;
        public const Int32 AC_FEATURES_KINETICEXTERNALEXPOSURE = 0x2000;
        public const Int32 AC_FEATURES_DACCONTROL = 0x4000;
        public const Int32 AC_FEATURES_METADATA = 0x8000;
        public const Int32 AC_FEATURES_IOCONTROL = 0x00010000;
        public const Int32 AC_FEATURES_PHOTONCOUNTING = 0x00020000;
        public const Int32 AC_FEATURES_COUNTCONVERT = 0x00040000;
        public const Int32 AC_FEATURES_DUALMODE = 0x00080000;
        public const Int32 AC_FEATURES_OPTACQUIRE = 0x00100000;
        public const Int32 AC_FEATURES_REALTIMESPURIOUSNOISEFILTER = 0x00200000;
        public const Int32 AC_FEATURES_POSTPROCESSSPURIOUSNOISEFILTER = 0x00400000;
        public const Int32 AC_FEATURES_DUALPREAMPGAIN = 0x00800000;
        public const Int32 AC_FEATURES_DEFECT_CORRECTION = 0x01000000;
        public const Int32 AC_FEATURES_STARTOFEXPOSURE_EVENT = 0x02000000;
        public const Int32 AC_FEATURES_ENDOFEXPOSURE_EVENT = 0x04000000;
        /// <summary>
        /// CAMERALINK (0x08000000) is the highest feature bit defined here.
        /// </summary>
        public const Int32 AC_FEATURES_CAMERALINK = 0x08000000;

        // Defines for GetCapabilites()->ulEMGainCapability
        public const Int32 AC_EMGAIN_8BIT = 0x0001;
        public const Int32 AC_EMGAIN_12BIT = 0x0002;
        public const Int32 AC_EMGAIN_LINEAR12 = 0x0004;
        public const Int32 AC_EMGAIN_REAL12 = 0x0008;

        // Defines for SetReadMode()
        public const Int32 ReadMode_FullVerticalBinning = 0;
        /// <summary>
        /// Plain mode values 0 to 4 for SetReadMode rather than bits. ReadMode_Image is 4, while
        /// the capability bit ReadModes.FullImage is 1.
        /// </summary>
        public const Int32 ReadMode_MultiTrack = 1;
        public const Int32 ReadMode_RandomTrack = 2;
        public const Int32 ReadMode_SingleTrack = 3;
        public const Int32 ReadMode_Image = 4;


        #endregion
    }
}
