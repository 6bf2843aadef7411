using System;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows;
using System.Security.Cryptography;
using PeldaRa.Library.Tools;


namespace Detector.Tektronics
{
    /// <summary>
    /// The Detector Driver of the specific detector type
    /// </summary>
    public class Driver: DetectorDriverBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Driver"/> class.
        /// </summary>
        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow(@"Init 'Tektronix' Driver");
        }

        /// <summary>
        /// Gets the name of the driver.
        /// </summary>
        /// <value>
        /// The name of the driver.
        /// </value>
        public override string DriverName
        {
            get { return "Tektronix Oscilloscope Driver"; }

        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public override string Description
        {
            get { return "Driver for Tektronix TDS3000B Oscilloscope"; }
        }

        /// <summary>
        /// Opens the driver.
        /// </summary>
        public override bool Open()
        {
            // Search Cameras
            SearchDetectors();

            // Always reports success; SearchDetectors reports its own errors.
            return true;
        }

 
        /// <summary>
        /// Closes the driver.
        /// </summary>
        public override bool Close()
        {
            return true;
        }

        /// <summary>
        /// Searches all cameras.
        /// </summary>
        public override void SearchDetectors()
        {
            // close and delete all cameras
            foreach (Detector ccd in Detectors) ccd.Close();
            // Existing detectors are closed before the list is cleared, so a repeated search
            // leaves no connections open.
            Detectors.Clear();

            try
            {
                // Exactly one detector is always added without probing the network; the scope
                // address is read from settings at Open.
                Detector detector = new Detector();
                detector.Name = @"Tektronix TDS3052B";
                detector.Type = "TDS3052B";
                detector.Parent = this;
                detector.DisplayName = detector.Name;

                Detectors.Add(detector);

                DetectorBase existingDetector = null;

                // Matched by name against detectors the host already knows, so GUID, usage and
                // display name carry over and saved configurations still refer to it.
                foreach (DetectorBase d in Application.Hardware.Detectors)
                {
                    if(d.Name==detector.Name)
                    {
                        existingDetector = d;
                        break;
                    }
                }

                if(existingDetector!=null)
                {
                    detector.GUID = existingDetector.GUID;
                    detector.DriverName = existingDetector.DriverName;
                    detector.SerialNumber = existingDetector.SerialNumber;
                    detector.DetectorType = existingDetector.DetectorType;
                    detector.Size = existingDetector.Size;
                    detector.Usage = existingDetector.Usage;
                    detector.DisplayName = existingDetector.DisplayName;
                }

            }
            catch (Exception ex)
            {
              // On error the message is shown and Detectors keeps whatever was added before the
              // failure.
              MessageBox.Show(ex.Message);
            }
        }
    }
}
