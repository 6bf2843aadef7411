/*
 * Builds a per-pixel scale for a detector's horizontal axis for a monochromator identified by an
 * integer handle, by wrapping six native pixel-map functions that differ only in output unit. Each
 * public method allocates a managed double array sized to the requested pixel count. It hands that
 * array to its native function, which fills it through [Out] marshaling, and passes the native
 * error code back through an out parameter. The class holds no fields, so calls share no state and
 * may be made in any order or repeated. Five wrappers return nothing, while the
 * relative-wavenumber one returns the native success flag.
 */
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Monochromator
{
    /// <summary>
    /// Used to set custom pixel scaling for wavelength display
    /// </summary>
    public sealed class CcdPixel
    {
        #region Private externals

        /// <summary>
        /// Maps detector pixels to nanometres for the given monochromator handle. Inputs are the
        /// pixel size in microns, the horizontal pixel count, and left/right adjustments in percent
        /// plus a centre adjustment in pixels.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Pixel_Map_nm", CharSet = CharSet.Ansi)]
        private static extern void ARC_get_Mono_Pixel_Map_nm(
                                    int Mono_Enum,
                                    double Pixel_Size_um,
                                    int Number_X_Pixels,
                                    double Left_Adj_Percent,
                                    double Center_Adj_Pixels,
                                    double Right_Adj_Percent,
                                    [Out] double[] Pixel_Map,
                                    out int Error_Code);

        /// <summary>
        /// Same parameters as the nanometre version, with the result in angstroms.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Pixel_Map_ang", CharSet = CharSet.Ansi)]
        private static extern void ARC_get_Mono_Pixel_Map_ang(
                                    int Mono_Enum,
                                    double Pixel_Size_um,
                                    int Number_X_Pixels,
                                    double Left_Adj_Percent,
                                    double Center_Adj_Pixels,
                                    double Right_Adj_Percent,
                                    [Out] double[] Pixel_Map,
                                    out int Error_Code);

        /// <summary>
        /// Same parameters, with the result in electron volts.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Pixel_Map_eV", CharSet = CharSet.Ansi)]
        private static extern void ARC_get_Mono_Pixel_Map_eV(
                                    int Mono_Enum,
                                    double Pixel_Size_um,
                                    int Number_X_Pixels,
                                    double Left_Adj_Percent,
                                    double Center_Adj_Pixels,
                                    double Right_Adj_Percent,
                                    [Out] double[] Pixel_Map,
                                    out int Error_Code);

        /// <summary>
        /// Same parameters, with the result in microns.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Pixel_Map_micron", CharSet = CharSet.Ansi)]
        private static extern void ARC_get_Mono_Pixel_Map_micron(
                                    int Mono_Enum,
                                    double Pixel_Size_um,
                                    int Number_X_Pixels,
                                    double Left_Adj_Percent,
                                    double Center_Adj_Pixels,
                                    double Right_Adj_Percent,
                                    [Out] double[] Pixel_Map,
                                    out int Error_Code);

        /// <summary>
        /// Same parameters, with the result in absolute wavenumbers.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Pixel_Map_absCM", CharSet = CharSet.Ansi)]
        private static extern void ARC_get_Mono_Pixel_Map_absCM(
                                    int Mono_Enum,
                                    double Pixel_Size_um,
                                    int Number_X_Pixels,
                                    double Left_Adj_Percent,
                                    double Center_Adj_Pixels,
                                    double Right_Adj_Percent,
                                    [Out] double[] Pixel_Map,
                                    out int Error_Code);

        /// <summary>
        /// Relative wavenumbers need the laser line in nanometres as a reference. This is the only
        /// pixel map import that returns a U1 success flag.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Pixel_Map_relCM")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Pixel_Map_relCM(int Mono_Enum,
                                    double Pixel_Size_um,
                                    int Number_X_Pixels,
                                    double Laser_Line_nm,
                                    double Left_Adj_Percent,
                                    double Center_Adj_Pixels,
                                    double Right_Adj_Percent,
                                    [Out] double[] Pixel_Map,
                                    out int Error_Code);
        #endregion

        #region Public methods

        /// <summary>
        /// Check errorCode after the call, because this wrapper and its native function return no
        /// flag.
        /// </summary>
        public void GetPixelMapNanometers(
                                        int monoEnum, 
                                        double pixelSizeMicrons, 
                                        int numberOfXPixels, 
                                        double leftAdjustPercentage, 
                                        double centerAdjustPixels,
                                        double rightAdjustPercentage,
                                        out double[] pixelMap,
                                        out int errorCode)
        {
           // The array length is the same value passed to the native call as Number_X_Pixels, so
           // the buffer holds one double per pixel: for 1024 pixels that is indices 0 to 1023, or
           // 8192 bytes. A negative count makes this allocation throw OverflowException before any
           // native call, so no error code is produced. A count of zero gives an empty array.
           pixelMap = new double[numberOfXPixels];
           // Marshaling is positional, so the argument order must match the native signature
           // exactly. The three adjustment arguments are all doubles, so swapping any two would
           // still compile but would silently change the resulting scale.
           ARC_get_Mono_Pixel_Map_nm(
                                    monoEnum, 
                                    pixelSizeMicrons, 
                                    numberOfXPixels, 
                                    leftAdjustPercentage,
                                    centerAdjustPixels, 
                                    rightAdjustPercentage,
                                    pixelMap,
                                    out errorCode);
        }

        /// <summary>
        /// Angstrom counterpart of GetPixelMapNanometers, with identical inputs and allocation. It
        /// returns nothing, so the caller must read errorCode to tell success from failure.
        /// </summary>
        public void GetPixelMapAngstrom(
                                        int monoEnum, 
                                        double pixelSizeMicrons,
                                        int numberOfXPixels,
                                        double leftAdjustPercentage,
                                        double centerAdjustPixels,
                                        double rightAdjustPercentage,
                                        out double[] pixelMap,
                                        out int errorCode)
        {
            // Sized from numberOfXPixels for the same reason as in the nanometre version. A
            // negative count throws here, before the native function is reached.
            pixelMap = new double[numberOfXPixels];
            // Left and right adjustments are percentages, while the centre adjustment is a count
            // of pixels. Passing a percentage where the pixel value belongs is not caught by the
            // type system because all three are doubles.
            ARC_get_Mono_Pixel_Map_ang(
                                    monoEnum,
                                    pixelSizeMicrons,
                                    numberOfXPixels,
                                    leftAdjustPercentage,
                                    centerAdjustPixels,
                                    rightAdjustPercentage,
                                    pixelMap,
                                    out errorCode);
        }

        /// <summary>
        /// Electron-volt counterpart of the nanometre wrapper. The inputs are unchanged; only the
        /// unit of the values written into pixelMap differs, and success is again known only from
        /// errorCode.
        /// </summary>
        public void GetPixelMapElectronVolt(
                                            int monoEnum, 
                                            double pixelSizeMicrons, 
                                            int numberOfXPixels, 
                                            double leftAdjustPercentage, 
                                            double centerAdjustPixels, 
                                            double rightAdjustPercentage,
                                            out double[] pixelMap, 
                                            out int errorCode)
        {
            // One element per horizontal pixel, so pixelMap[i] holds the energy for pixel i once
            // the native call has filled the array.
            pixelMap = new double[numberOfXPixels];
            // The array reference is passed to the native function, and the filled values are read
            // back from that same array after the call.
            ARC_get_Mono_Pixel_Map_eV(
                                        monoEnum, 
                                        pixelSizeMicrons, 
                                        numberOfXPixels, 
                                        leftAdjustPercentage,
                                        centerAdjustPixels, 
                                        rightAdjustPercentage, 
                                        pixelMap,
                                        out errorCode);
        }

        /// <summary>
        /// Micron counterpart of the nanometre wrapper. pixelSizeMicrons is still the physical
        /// pixel size on the detector, separate from the unit of the returned map, even though both
        /// are in microns here.
        /// </summary>
        public void GetPixelMapMicron(int monoEnum, 
                                        double pixelSizeMicrons, 
                                        int numberOfXPixels,
                                        double leftAdjustPercentage,
                                        double centerAdjustPixels,
                                        double rightAdjustPercentage,
                                        out double[] pixelMap,
                                        out int errorCode)
        {
            // The allocation length and the count passed to the native function come from the same
            // parameter, which keeps the buffer the size the native function is told it is.
            pixelMap = new double[numberOfXPixels];
            // errorCode is assigned by the native out parameter. After a successful allocation it
            // is always set before this method returns.
            ARC_get_Mono_Pixel_Map_micron(
                                        monoEnum, 
                                        pixelSizeMicrons, 
                                        numberOfXPixels,
                                        leftAdjustPercentage,
                                        centerAdjustPixels, 
                                        rightAdjustPercentage, 
                                        pixelMap,
                                        out errorCode);
        }

        /// <summary>
        /// Check errorCode after the call, because no success flag is returned.
        /// </summary>
        public void GetPixelMapAbsoluteCM(
                                        int monoEnum,
                                        double pixelSizeMicrons,
                                        int numberOfXPixels,
                                        double leftAdjustPercentage,
                                        double centerAdjustPixels,
                                        double rightAdjustPercentage,
                                        out double[] pixelMap,
                                        out int errorCode)
        {
            // Absolute-wavenumber map, sized like the others at one double per pixel, so a
            // 2048-pixel detector yields a 2048-element array.
            pixelMap = new double[numberOfXPixels];
            // Absolute wavenumbers need no reference line, so the parameter list matches the other
            // void wrappers exactly and omits the laser line that the relative version takes.
            ARC_get_Mono_Pixel_Map_absCM(
                                        monoEnum, 
                                        pixelSizeMicrons, 
                                        numberOfXPixels,
                                        leftAdjustPercentage,
                                        centerAdjustPixels, 
                                        rightAdjustPercentage, 
                                        pixelMap,
                                        out errorCode);
        }

        /// <summary>
        /// Returns the native flag. laserLineNanometers sets the zero point of the relative scale.
        /// </summary>
        public bool GetMonoPixelMapRelativeCM(
                                            int monoEnum, 
                                            double pixelSizeMicrons, 
                                            int numberOfXPixels,
                                            double laserLineNanometers, 
                                            double leftAdjustPercentage,
                                            double centerAdjustPixels,
                                            double rightAdjustPercentage,
                                            out double[] pixelMap,
                                            out int errorCode)
        {
            // Allocated before the call, so pixelMap is assigned whether the native function
            // returns true or false. The caller therefore always gets an array of the requested
            // length alongside the flag and errorCode.
            pixelMap = new double[numberOfXPixels];
            // Unlike the other five, the laser line sits fourth, between the pixel count and the
            // left adjustment, to follow the native parameter order. Moving it to match the other
            // wrappers would shift every later double by one position. The one-byte bool
            // marshaling on the import lets the native result be returned directly as the method's
            // value.
            return ARC_get_Mono_Pixel_Map_relCM(
                                                monoEnum, 
                                                pixelSizeMicrons, 
                                                numberOfXPixels, 
                                                laserLineNanometers, 
                                                leftAdjustPercentage,
                                                centerAdjustPixels,
                                                rightAdjustPercentage,
                                                pixelMap,
                                                out errorCode);
        }

        #endregion
    }
}
