using System;
using System.Runtime;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Report diagnostic data about acquisition and operation of a camera device.
    /// The camera as per the Picam diagnostic returns little more
    /// than a string, and this wrapper is most useful in this primitive and minimalistic
    /// state. Nevertheless, this wrapper provides a best-effort al level of interpretation
    /// of that string in the form of most common types and structures. Users should be
    /// careful in their use of these methods. A simple Try..catch fence should be put in
    /// place to get around problems if, for whatever reason, the type returned by the
    /// method is not the type or structure the user expected it to be.
    /// </summary>
    public sealed class Diagnostic
    {
        private static InteropDiagnostics interopDiags = new InteropDiagnostics();
        /// <summary>
        /// Gets the common name of the diagnostic.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Gets the description of the diagnostic.
        /// </summary>
        public String Description { get; private set; }

        /// <summary>
        /// The Type of diagnostic, which determines its "Value" type.
        /// </summary>
        public DiagnosticType DiagnosticType { get; private set; }

        /// <summary>
        /// Gets the access type (read/write/read-write) supported by the diagnostic.
        /// </summary>
        public DiagnosticAccess Access { get; private set; }

        /// <summary>
        /// Organization of this and other diagnostics in the same "folder."
        /// </summary>
        public ReadOnlyCollection<DiagnosticItem> Groups { get; private set; }

        /// <summary>
        /// Passes the specified input and output filenames to the camera device to perform
        /// the diagnostic computation.
        /// </summary>
        /// <param name="inputFile">Name of the input file to pass to the camera device.</param>
        /// <param name="outputFile">Name of the output file where the device should write the results.</param>
        public void Execute(String inputFile, String outputFile)
        {
            Int32 diagnosticErrorCode;
            // Device failures and diagnostic errors are both turned into exceptions by
            // HandleErrors.
            PicamError retError = interopDiags.ExecuteDiagnosticCommand(device_.Handle, id_, inputFile, outputFile, out diagnosticErrorCode);
            HandleErrors(retError, diagnosticErrorCode);
        }

        /// <summary>
        /// Gets the current value of the diagnostic. Depending on the Type of the
        /// diagnostic, the returned value might be an object of a different type.
        /// </summary>
        public Object Value
        {
            get
            {
                Int32 diagnosticErrorCode;

                switch (DiagnosticType)
                {
                    case DiagnosticType.BooleanParameter:
                        {
                            Int32 intValue;
                            PicamError retError = interopDiags.GetDiagnosticIntegerParameterValue(device_.Handle, id_, out intValue, out diagnosticErrorCode);
                            HandleErrors(retError, diagnosticErrorCode);
                            // Boolean diagnostics are stored as integers, and any nonzero value
                            // reads as true.
                            return intValue != 0;
                        }

                    case DiagnosticType.IntegerParameter:
                        {
                            Int32 intValue;
                            PicamError retError = interopDiags.GetDiagnosticIntegerParameterValue(device_.Handle, id_, out intValue, out diagnosticErrorCode);
                            HandleErrors(retError, diagnosticErrorCode);
                            return intValue;
                        }

                    case DiagnosticType.EnumerationParameter:
                        {
                            Int32 intValue;
                            PicamError retError = interopDiags.GetDiagnosticIntegerParameterValue(device_.Handle, id_, out intValue, out diagnosticErrorCode);
                            HandleErrors(retError, diagnosticErrorCode);
                            // Single throws if the device value matches no enumeration, or more
                            // than one.
                            return AvailableEnumerations.Single(d => d.ID == intValue);
                        }

                    case DiagnosticType.FloatingPointParameter:
                        {
                            Double doubleValue;
                            PicamError retError = interopDiags.GetDiagnosticFloatingPointParameterValue(device_.Handle, id_, out doubleValue, out diagnosticErrorCode);
                            HandleErrors(retError, diagnosticErrorCode);
                            return doubleValue;
                        }
                }

                // Reached for any DiagnosticType not handled above.
                throw new InvalidOperationException("Diagnostic is the wrong Type: " + DiagnosticType.ToString());
            }

            set
            {
                Int32 diagnosticErrorCode;

                // bool is checked before Int32 and is written as 1 or 0, matching the read rule.
                if (value is bool)
                {
                    PicamError retError = interopDiags.SetDiagnosticIntegerParameterValue(device_.Handle, id_, ((bool)value) ? 1 : 0, out diagnosticErrorCode);
                    HandleErrors(retError, diagnosticErrorCode);
                }
                else if (value is DiagnosticItem)
                {
                    DiagnosticItem diagnosticItem = (DiagnosticItem)value;
                    PicamError retError = interopDiags.SetDiagnosticIntegerParameterValue(device_.Handle, id_, diagnosticItem.ID, out diagnosticErrorCode);
                    HandleErrors(retError, diagnosticErrorCode);
                }
                else if (value is Int32)
                {
                    PicamError retError = interopDiags.SetDiagnosticIntegerParameterValue(device_.Handle, id_, (Int32)value, out diagnosticErrorCode);
                    HandleErrors(retError, diagnosticErrorCode);
                }
                else if (value is Double)
                {

                    PicamError retError = interopDiags.SetDiagnosticFloatingPointParameterValue(device_.Handle, id_, (Double)value, out diagnosticErrorCode);
                    HandleErrors(retError, diagnosticErrorCode);
                }
                else
                {
                    // A null value throws NullReferenceException here rather than this message.
                    throw new InvalidOperationException("Diagnostic is the wrong Type: " + value.GetType().ToString());
                }
            }
        }
        private ReadOnlyCollection<DiagnosticItem> availableEnumerations_;

        /// <summary>
        /// If the diagnostic is an enumeration diagnostic, gets the list of enumerations.
        /// </summary>
        public ReadOnlyCollection<DiagnosticItem> AvailableEnumerations
        {
            get
            {
                // Enumerations are fetched once and then cached for the lifetime of this object.
                if (availableEnumerations_ != null)
                {
                    return availableEnumerations_;
                }

                List<DiagnosticItem> list = new List<DiagnosticItem>();


                PicamDiagnosticItem[] diagnosticEnumerations;
                PicamError retError = interopDiags.GetDiagnosticEnumerations(device_.Handle, id_, out diagnosticEnumerations);
                // This call has no diagnostic error code, so 0 is passed so that only the
                // PicamError is checked.
                HandleErrors(retError, 0);
                foreach (PicamDiagnosticItem item in diagnosticEnumerations)
                {
                    list.Add(new DiagnosticItem(item.ID, item.Name, item.Description));
                }

                availableEnumerations_ = new ReadOnlyCollection<DiagnosticItem>(list);

                return availableEnumerations_;
            }
        }

        /// <summary>
        /// Gets an appropriate filename for an output file for the diagnostic.
        /// </summary>
        public String SuggestOutputFile()
        {
            Int32 diagnosticErrorCode;
            String filename = String.Empty;
            PicamError retError = interopDiags.SuggestOutputFile(device_.Handle, id_, out filename, out diagnosticErrorCode);
            HandleErrors(retError, diagnosticErrorCode);
            return filename;
        }

        internal static Diagnostic[] GetDiagnostics(CameraDevice device)
        {
            PicamDiagnostic[] picamDiagnostics;
            PicamError retError = interopDiags.GetDiagnostics(device.Handle, out picamDiagnostics);
            HandleErrors(retError, 0);
            
            Diagnostic[] diagnostics = new Diagnostic[picamDiagnostics.Length];
            for (int i = 0; i < picamDiagnostics.Length; i++)
            {
                // Any malformed entry throws from the constructor and aborts the whole list.
                diagnostics[i] = new Diagnostic(device, picamDiagnostics[i]);
            }
            return diagnostics;
        }

        private readonly CameraDevice device_;

        private readonly Int32 id_;

        private Diagnostic(CameraDevice device, PicamDiagnostic picamDiagnostic)
        {
            // Name, description and at least one group are required before any field is assigned.
            if (string.IsNullOrEmpty(picamDiagnostic.Name))
            {
                throw new ArgumentException("Diagnostic Name can not be null or empty");
            }

            if (string.IsNullOrEmpty(picamDiagnostic.Description))
            {
                throw new ArgumentException("Diagnostic Description can not be null or empty");
            }

            if (picamDiagnostic.Groups == null || picamDiagnostic.Groups.Length == 0)
            {
                throw new ArgumentException("Diagnostic must belong to at least one group");
            }

            this.device_ = device;
            this.id_ = picamDiagnostic.ID;
            this.Name = picamDiagnostic.Name;
            this.Description = picamDiagnostic.Description;
            this.DiagnosticType = (DiagnosticType)picamDiagnostic.Type;
            this.Access = (DiagnosticAccess)picamDiagnostic.Access;

            List<DiagnosticItem> list = new List<DiagnosticItem>();
            for (int i = 0; i < picamDiagnostic.Groups.Length; i++)
            {
                list.Add(new DiagnosticItem(picamDiagnostic.Groups[i].ID, picamDiagnostic.Groups[i].Name, picamDiagnostic.Groups[i].Description));
            }
            this.Groups = new ReadOnlyCollection<DiagnosticItem>(list);
        }

        private static void HandleErrors(PicamError piError, Int32 diagnosticError)
        {
            // The PicamError is checked first, so the diagnostic code is examined only when the
            // call itself succeeded.
            if (piError != PicamError.None)
            {
                string temp = string.Format("PICAM Error {0}", piError.ToString());
                throw new System.Exception(temp);
            }
            else if (diagnosticError != 0)
            {
                throw new DiagnosticRuntimeException(diagnosticError);
            }
        }
    }
}
