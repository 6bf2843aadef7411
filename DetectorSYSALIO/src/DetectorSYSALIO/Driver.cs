/*
 * Finds SYSALIO cameras by opening SDK handles in board order, then wraps each handle in a
 * Detector that keeps it. Each Detector gets its serial number and name from the SDK. When the
 * host already knows a detector of the same name, that detector's GUID and display data carry
 * over, so the host sees the same device. SearchDetectors closes, rescans and opens every camera
 * found, saving its settings, while Open only rescans.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PeldaRa.Hardware.Detector;

namespace DetectorSYSALIO
{
    /// <summary>
    /// Enumerates SYSALIO cameras through the SDK and creates one Detector per opened handle.
    /// </summary>
    public class Driver : DetectorDriverBase
    {
        public Driver() : base()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'SYSALIO Detector' Driver");
        }

        public override string DriverName
        {
            get
            {
                return "SYSALIO Camera Driver";
            }
        }

        public override string Description
        {
            get
            {
                return DriverName;
            }
        }

        /// <summary>
        /// Returns true even when no camera is found.
        /// </summary>
        public override bool Open()
        {
            GetAvailableDetectors();

            return true;
        }

        /// <summary>
        /// Leaves the detectors and their handles as they are.
        /// </summary>
        public override bool Close()
        {
            return true;
        }

        public override void GetAvailableDetectors()
        {
            // Closing first releases the handles of the previous scan before the list is rebuilt.
            foreach (Detector det in Detectors) det.Close();
            Detectors.Clear();

            int numDetectors = 0;
            uint error = 0;
            List<IntPtr> handles = new List<IntPtr>();

            // Boards are tried from 0 up to 15, and the first failing index ends the scan, so a
            // camera after a gap is not found.
            for (ushort iBoard = 0; iBoard < 16; iBoard++)
            {
                IntPtr handle = IntPtr.Zero;

                error = sysalio.sdk.SYSALIO_SDK.SYSALIO_OpenCamera(ref handle, iBoard);
                if (error == 0)
                {
                    handles.Add(handle);
                    numDetectors++;
                }
                else
                {
                    break;
                }
            }


            if (numDetectors > 0)
            {                
                foreach (IntPtr h in handles)
                {
                    try
                    {

                        sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_CameraType ct = new sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_CameraType();
                        // wSize is set to the marshalled size of the struct before the call.
                        ct.wSize = (ushort)System.Runtime.InteropServices.Marshal.SizeOf(ct);
                        error = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraType(h, ref ct);
                        if (error != 0) throw new sysalio.Camera_Exception(error);

                        //get camera name
                        byte[] nameBuffer = new byte[260];
                        // The 260-byte buffer starts zeroed, so trimming '\0' afterwards leaves
                        // just the ASCII name.
                        error = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCameraName(h, (sbyte[])(object)nameBuffer, (ushort)nameBuffer.Length);
                        if (error != 0) throw new sysalio.Camera_Exception(error);



                        int iSerial = (int)ct.dwSerialNumber;
                        string name = Encoding.ASCII.GetString(nameBuffer).Trim('\0');
                        string type = name;
                        // The handle passes to the Detector here, and the Detector uses it in Open
                        // and closes it in Close.
                        Detector det = new Detector() { handle = h, SerialNumber = iSerial.ToString(), Name = name ?? "", Type = type, Parent = this, GUID = Guid.NewGuid() };
                        det.DisplayName = det.Name;

                        DetectorBase? detA = null;
                        // Matches by exact, case-sensitive name and takes the first hit.
                        foreach (DetectorBase d in Application.Hardware.Detectors)
                        {
                            if (d.Name == det.Name)
                            {
                                detA = d;
                                break;
                            }
                        }

                        // Keeps identity and display data stable across scans. The Size assignment
                        // has no effect, because Detector.Size ignores its setter.
                        if (detA != null)
                        {
                            det.GUID = detA.GUID;
                            det.DriverName = DriverName;
                            det.SerialNumber = detA.SerialNumber;
                            det.DetectorType = detA.DetectorType;
                            det.Size = detA.Size;
                            det.Usage = detA.Usage;
                            det.DisplayName = detA.DisplayName;
                        }
                        Detectors.Add(det);
                    }
                    catch (sysalio.Camera_Exception ex)
                    {
                        // An SDK error for one camera shows a message box and skips only that
                        // camera.
                        System.Windows.MessageBox.Show(ex.Message, "Error SYSALIO Camera");
                    }
                }

            }
        }

        /// <summary>
        /// Saves settings for each camera that opens, which writes its XML file into the cameras
        /// settings folder.
        /// </summary>
        public override void SearchDetectors()
        {
            foreach (Detector det in Detectors)
            {
                if (det.IsOpen) det.Close();
            }

            GetAvailableDetectors();
            
            foreach (Detector det in Detectors)
            {
                if (det.Open())
                {
                    det.DisplayName = det.Name;
                    det.SaveSettings();
                }
            }
        }
    }
}
