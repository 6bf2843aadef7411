/*
 * Presents the camera to the host as a detector driver. Open loads the plug-in's global settings
 * and enumerates. GetAvailableDetectors opens a probe Detector to read the serial number, builds
 * the name Raptor_Ninox_ plus that serial, copies identity and usage from a host detector of the
 * same name, and adds one unopened entry. SearchDetectors re-enumerates and then opens each entry.
 */
using System;
using System.Windows;
using PeldaRa.Library.Tools;
using PeldaRa.Hardware.Detector;

namespace GalneTec.Ninox
{
    public class Driver : DetectorDriverBase 
    {
        #region fields
        PeldaRa.Library.Tools.UnmanagedMemory memory = new PeldaRa.Library.Tools.UnmanagedMemory();
        private bool isOpen = false;
        private Int32 camID = 1;


        #endregion

        #region overrides
        public Driver()
        {

        }

        public override String DriverName => "Raptor Photonics-Ninox Driver";

        public override String Description => DriverName;

        public override Boolean Open()
        {
            // A repeated Open neither reloads settings nor re-enumerates.
            if (isOpen)
                return true;
            Global.LoadSettings();
            GetAvailableDetectors();
            isOpen = true;
            return true;
        }

        public override Boolean Close()
        {
            foreach (var d in Detectors)
            {
                if (d.IsOpen)
                    d.Close();
            }
            isOpen = false;
            return true;
        }

        public override void GetAvailableDetectors()
        {
            // Errors while closing are ignored, so enumeration always starts from an empty list.
            try
            {
                foreach (var d in Detectors)
                    d.Close();
            }
            catch
            {
            }
            Detectors.Clear();

            // Probe instance only; if its Open fails, the list stays empty. It is closed again
            // once the entry has been added.
            Detector det = new Detector();
            if (det.Open())
            {
                string detName = "Raptor_Ninox_" + det.SerialNumber;
                DetectorBase existing = null;
                // Matching by name keeps the host's GUID, startup and usage choices for the same
                // serial number across enumerations.
                foreach (var d in Application.Hardware.Detectors)
                {
                    if (d.Name == detName)
                    {
                        existing = d;
                        break;
                    }   
                }
                var newDetector = new Detector()
                {
                    Name = detName,
                    DisplayName = detName,
                    Parent = this
                };
                if (existing != null)
                {
                    newDetector.GUID = existing.GUID;
                    newDetector.DriverName = existing.DriverName;
                    newDetector.SerialNumber = existing.SerialNumber;
                    newDetector.DetectorType = existing.DetectorType;
                    newDetector.Size = existing.Size;
                    newDetector.OpenAtStartup = existing.OpenAtStartup;
                    newDetector.Usage = existing.Usage;
                    newDetector.DisplayName = existing.DisplayName;
                }
                
                Detectors.Add(newDetector);
                det.Close();
            }
        }

        public override void SearchDetectors()
        {
            foreach (var d in Detectors)
            {
                if (d.IsOpen)
                    d.Close();
            }

            GetAvailableDetectors();
            foreach (var d in this.Detectors)
            {
                // Only detectors that open have DisplayName reset to Name.
                if (d.Open())
                {
                    d.DisplayName = d.Name;
                }
            }
        }

        #endregion
    }
}
