namespace TorleTo.Interop.Arc.Monochromator
{
    using System.Runtime.InteropServices;
    using System.Text;
    using TorleTo.SpectralDevices;

    /// <summary>
    /// Describes the Arc Slit API.
    /// </summary>
    public sealed class Slit
    {
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Mono_Slit_Home(int Mono_Enum, int Slit_Pos, out int Error_Code);
        
        /// <summary>
        /// Native slit position and type are zero-based ints; the wrappers shift them by one to and
        /// from the managed enums.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Slit_Type(int Mono_Enum, int Slit_Pos, out int Slit_Type, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Slit_Width(int Mono_Enum, int Slit_Pos, out int Slit_Width, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Slit_Max(int Mono_Enum, int Slit_Pos, out int Slit_Width, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_Slit_Width(int Mono_Enum, int Slit_Pos, int Slit_Width, out int Error_Code);

        /// <summary>
        /// This reports the time a change to the given width would take; the width itself is not
        /// changed.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Slit_Width_ProcessTime(int Mono_Enum, int Slit_Pos, int Slit_Width, out int processTime, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Slit_BandPass(int Mono_Enum, int Slit_Pos, out double BandPass, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_Slit_BandPass(int Mono_Enum, int Slit_Pos, double BandPass, out int Error_Code);

        /// <summary>
        /// The buffer size argument tells the native side how many characters it may write into the
        /// StringBuilder.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Slit_Type_CharStr(int Mono_Enum, int Slit_Pos, StringBuilder sbSlit_TypeStr, int sbSlit_TypeStr_sz, out int Error_Code);

        /// <summary>
        /// The name lookup takes only a slit number and no monochromator enum.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Mono_Slit_Name_CharStr(int Slit_Num, StringBuilder sbSlit_NameStr, int sbSlit_NameStr_sz, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Calc_Mono_Slit_BandPass(int Mono_Enum, int Slit_Pos, double SlitWidth, out double BandPass, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Double_Intermediate_Slit(int Mono_Enum, out int Slit_Pos, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Exit_Slit(int Mono_Enum, out int Slit_Pos, out int Error_Code);

        /// <summary>
        /// The native call reports -1 for the shutter type when there is none.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Slit_Shutter_Type(int Mono_Enum, int Shutter_Pos, out int Shutter_Type, out int Error_Code);

        /// <summary>
        /// Resets the slit movement system of the monochromator.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="slitPosition">The slit position.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the monochromator is homed; otherwise <c>false</c>.</returns>
        public bool Home(int monoEnum, int slitPosition, out int errorCode)
        {
            // Unlike the location-based methods, slitPosition goes through raw with no minus one.
            return ARC_Mono_Slit_Home(monoEnum, slitPosition, out errorCode);
        }

        /// <summary>
        /// Gets the slit type.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="location">The optical port location.</param>
        /// <param name="slitType">Receives the type of the specified slit.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the slit type is retrieved; otherwise <c>false</c>.</returns>
        public bool GetType(int monoEnum, OpticalPortLocation location, out OpticalPortType slitType, out int errorCode)
        {
            int type;
            // The enum is one-based and native positions are zero-based, so for example a location
            // of 1 becomes slit position 0.
            bool result = ARC_get_Mono_Slit_Type(monoEnum, (int)location - 1, out type, out errorCode);

            // The type is shifted back by one for the one-based enum even when the call fails, so
            // a failed call can still yield a mapped value; check result first.
            slitType = (OpticalPortType)(type + 1);

            return result;
        }

        /// <summary>
        /// Returns the slit width in micrometers.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="location">The optical port location.</param>
        /// <param name="slitWidth">Receives the slit width.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the slit width is retrieved; otherwise <c>false</c>.</returns>
        public bool GetWidth(int monoEnum, OpticalPortLocation location, out int slitWidth, out int errorCode)
        {
            // The location is shifted from one-based to zero-based as in GetType.
            return ARC_get_Mono_Slit_Width(monoEnum, (int)location - 1, out slitWidth, out errorCode);
        }

        /// <summary>
        /// Returns the maximum slit width of the slit in micrometers.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="location">The optical port location.</param>
        /// <param name="slitWidth">Receives the maximum slit width in micrometers.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if maximum slit width is retrieved; otherwise <c>false</c>.</returns>
        public bool GetMax(int monoEnum, OpticalPortLocation location, out int slitWidth, out int errorCode)
        {
            // The location is shifted to zero-based.
            return ARC_get_Mono_Slit_Max(monoEnum, (int)location - 1, out slitWidth, out errorCode);
        }

        /// <summary>
        /// Sets the slit width in micrometers.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="location">The optical port location.</param>
        /// <param name="slitWidth">The slit width to set.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the slit width is set; otherwise <c>false</c>.</returns>
        public bool SetWidth(int monoEnum, OpticalPortLocation location, int slitWidth, out int errorCode)
        {
            // The width is an integer in micrometers and the location is shifted to zero-based.
            return ARC_set_Mono_Slit_Width(monoEnum, (int)location - 1, slitWidth, out errorCode);
        }

        /// <summary>
        /// Gets the number of milliseconds the change in slit width will take to process.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="location">The optical port location.</param>
        /// <param name="slitWidth">The micrometer slit width coordinate.</param>
        /// <param name="processTime">Receives the number of milliseconds that the calculation will take to process.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the processing time and operation are successful; otherwise <c>false</c>.</returns>
        public bool GetWidthProcessTime(int monoEnum, OpticalPortLocation location, int slitWidth, out int processTime, out int errorCode)
        {
            // The location is shifted to zero-based; the width is passed unchanged.
            return ARC_get_Mono_Slit_Width_ProcessTime(monoEnum, (int)location - 1, slitWidth, out processTime, out errorCode);
        }

        /// <summary>
        /// Returns the estimated bandpass in nanometers of the slit if maximally opened.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="slitPosition">The slit position.</param>
        /// <param name="bandPass">Receives the approximated bandpass in nanometers of the slit.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if bandpass is retrieved; otherwise <c>false</c>.</returns>
        public bool GetBandPass(int monoEnum, int slitPosition, out double bandPass, out int errorCode)
        {
            // Position is raw here, not an OpticalPortLocation, so no offset is applied.
            return ARC_get_Mono_Slit_BandPass(monoEnum, slitPosition, out bandPass, out errorCode);
        }

        /// <summary>
        /// Sets the estimated bandpass in nanometers of the slit.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="slitPosition">The slit position.</param>
        /// <param name="bandPass">The approximated bandpass in nanometers to set.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if bandpass is set; otherwise <c>false</c>.</returns>
        public bool SetBandPass(int monoEnum, int slitPosition, double bandPass, out int errorCode)
        {
            // Position is passed raw with no offset.
            return ARC_set_Mono_Slit_BandPass(monoEnum, slitPosition, bandPass, out errorCode);
        }

        /// <summary>
        /// Gets the slit type description.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="slitPosition">The slit position.</param>
        /// <param name="slitType">Points to a valid <see cref="StringBuilder"/> to which to copy the description of the type of the specified slit.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the slit type description is retrieved; otherwise <c>false</c>.</returns>
        public bool GetTypeDescription(int monoEnum, int slitPosition, StringBuilder slitType, out int errorCode)
        {
            // A null buffer fails with code 1003 before the native call, so Capacity is never read
            // on null.
            if (slitType == null)
                {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
                }

            // Capacity, not Length, gives the writable size, so the caller must size the builder
            // before calling.
            return ARC_get_Mono_Slit_Type_CharStr(monoEnum, slitPosition, slitType, slitType.Capacity, out errorCode);
        }

        /// <summary>
        /// Gets the slit description.
        /// </summary>
        /// <param name="slitLocation">The slit location.</param>
        /// <param name="slitName">Points to a valid <see cref="StringBuilder"/> to which to copy the description of the specified slit.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the slit description is retrieved; otherwise <c>false</c>.</returns>
        public bool GetDescription(OpticalPortLocation slitLocation, StringBuilder slitName, out int errorCode)
        {
                // A null buffer returns code 1003 with no native call.
                if (slitName == null)
                    {
                    errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                    return false;
                    }

            // The location is shifted to zero-based, and Capacity bounds the native write.
            return ARC_Mono_Slit_Name_CharStr((int)slitLocation - 1, slitName, slitName.Capacity, out errorCode);
        }

        /// <summary>
        /// Gets the estimated bandpass of a slit if it were set to a specified width.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="slitPosition">The slit position.</param>
        /// <param name="slitWidth">The slit width in micrometers.</param>
        /// <param name="bandPass">Receives the approximated bandpass in nanometers of the slit.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if bandpass is calculated; otherwise <c>false</c>.</returns>
        public bool CalcBandPass(int monoEnum, int slitPosition, double slitWidth, out double bandPass, out int errorCode)
        {
            // The width is a double here, while SetWidth takes an int; the position goes through
            // raw.
            return ARC_Calc_Mono_Slit_BandPass(monoEnum, slitPosition, slitWidth, out bandPass, out errorCode);
        }

        /// <summary>
        /// Returns the intermediate slit position.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="slitPosition">Receives the intermediate slit position.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the double-intermediate slit position is retrieved; otherwise <c>false</c>.</returns>
        public bool GetDoubleIntermediateSlit(int monoEnum, out int slitPosition, out int errorCode)
        {
            // The position is returned raw, with no plus-one shift.
            return ARC_get_Mono_Double_Intermediate_Slit(monoEnum, out slitPosition, out errorCode);
        }

        /// <summary>
        /// Returns the active exit slit.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="slitLocation">Receives the exit slit location.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the exit slit location is retrieved; otherwise <c>false</c>.</returns>
        public bool GetExitSlit(int monoEnum, out OpticalPortLocation slitLocation, out int errorCode)
        {
            // Zero-initialised to match the other conversions, although the out call assigns it.
            int location = 0;
            bool result = ARC_get_Mono_Exit_Slit(monoEnum, out location, out errorCode);

            // The native zero-based slit is shifted to the one-based enum, so slit 0 maps to
            // location 1, even when the call fails.
            slitLocation = (OpticalPortLocation)(location + 1);

            return result;
        }

        /// <summary>
        /// Gets the type of shutter associated with the specified slit.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="location">The optical port location.</param>
        /// <param name="shutterType">Receives a <see cref="System.Nullable{OpticalPortShutterType}"/> that describes the shutter type; otherwise <c>null</c>.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the shutter type is retrieved; otherwise <c>false</c>.</returns>
        public bool GetShutterType(int monoEnum, OpticalPortLocation location, out OpticalPortShutterType? shutterType, out int errorCode)
        {
            int type;
            bool result = ARC_get_Mono_Slit_Shutter_Type(monoEnum, (int)location - 1, out type, out errorCode);

            // -1 means no shutter and maps to null; any other value is shifted by one into the
            // enum.
            if (type != -1)
                {
                shutterType = (OpticalPortShutterType)(type + 1);
                }
            else
                {
                shutterType = null;
                }

            return result;
        }
    }
}
