/*
 * Plugs a USB camera family into the application's detector driver framework through the wrapper
 * calls. Open sets up the camera interface, loads the plug-in settings, lists the cameras and
 * creates the settings control. Close saves those settings and closes every detector.
 * GetAvailableDetectors polls for connected cameras and briefly connects to each one to build a
 * Detector, taking persisted identity from any application detector with the same name.
 * SearchDetectors repeats that listing, then opens each detector to read its properties and save
 * its settings. The status field is shared by every wrapper call that takes a status.
 */
using System;

using System.Drawing;
using System.Resources;
using System.Windows.Controls;


using System.Threading;
using PeldaRa;
using PeldaRa.Library;
using PeldaRa.Controls;

using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;
using System.IO;
using File = System.IO.File;
using System.Windows.Media;

namespace DetectorGarrilia
{
    public class Driver : DetectorDriverBase
    {
		/// <summary>
		/// Passed by ref to each status-taking wrapper call, which overwrites it; no code in this
		/// class reads it.
		/// </summary>
		private int status;

        public Driver()
		{			
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'garrilia' Driver");	
		}

        #region DetectorDriverBase
		public override string DriverName
		{
			get { return "garrilia Driver"; }
		}

		public override string Description
		{
			get { return "Driver for garrilia Cameras"; }
		}

        public override bool Open()
        {
			try
            {
				// The log file is deleted on every open so that each session starts a new log. Any
				// exception, such as a locked file, is swallowed so that opening continues.
				File.Delete(AppDomain.CurrentDomain.BaseDirectory + @"PlugIns\garrilia_logfile.txt");
            }
			catch (Exception)
            {
            }
            try
            {                				
				// The interface setup runs before the IsOpen check, so a second Open still calls
				// it, then returns true without reloading or re-listing.
				Boolean res = wrapper.SetupCameraInterface(wrapper.ConnectionType.USB, "", ref status, 0);
				if (res)
                {
					if (IsOpen)
						return true;
						
					// Settings must be loaded before listing, because GetAvailableDetectors reads
					// Global.Settings.FastBoot.
					Global.LoadSettings();

                    GetAvailableDetectors();

                    // IsOpen becomes true only after listing succeeds. An exception on the way is
                    // reported to the user interface and gives false.
                    IsOpen = true;									
										
                    SettingsControl = new DriverSettingsControl();
                    
					return true;
                }
				return false;
            }
            catch (Exception e)
            {
                Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error 'Open Driver'", e.Message, DriverName);
                return false;
            }			
        }	
		
		public override bool Close()
        {
			// Plug-in settings are saved first, then each detector is closed.
			Global.SaveSettings();

            foreach (Detector d in Detectors)
                d.Close();
			
			return true;
        }

		public override void GetAvailableDetectors()
		{
			Boolean res;
			int handle;

			// Existing detectors are closed before the list is cleared, so no connection is
			// dropped while still open.
			foreach (Detector d in Detectors)
				d.Close();

			Detectors.Clear();

            int numCameras = 0;
            // With FastBoot off, the call blocks for 22 seconds before polling starts.
            if (!Global.Settings.FastBoot)
                System.Threading.Thread.Sleep(22000);
			// start is a deadline 15 seconds ahead. The loop polls without pausing until a count
			// above zero appears; on timeout numCameras stays 0 and no detector is added.
			DateTime start = DateTime.Now.AddSeconds(15);
			while (DateTime.Now < start)
            {
                int num = wrapper.GetNumberOfConnectedCams();
				if (num > 0)
                {
					numCameras = num;
                    break;
                }
            }

            int h = -1;
            string type = "";			
			Logfile.AddString("garrilia_logfile.txt", string.Format("numCameras: {0}", numCameras));
            if (numCameras > 0)
            {                
                // Camera indexes run from 0 to numCameras - 1, and each index serves as the
                // detector's handle. type is filled by ConnectCamera for each camera.
                for (int i = 0; i < numCameras; i++)
                {
                    handle = i;
                    res = wrapper.ConnectCamera(ref h, ref type, ref status, handle);
					if (res)
                    {
                        Logfile.AddString("garrilia_logfile.txt", string.Format("handle ({0}) - ok", handle));
                        // SerialNumber starts as "0" and changes only when a matching known
                        // detector supplies one.
                        int serialnumber = 0;
                        string name = type;
                        // The name is "garrilia_" plus the reported type, so a type "X" gives
                        // "garrilia_X". Two cameras of one type get the same name.
                        string dname = "garrilia_" + name;
                        Detector d = new Detector()
                        {
                            handle = handle,
                            SerialNumber = serialnumber.ToString(),
                            Name = dname,
                            Type = name,
                            Parent = this
                        };
                        d.DisplayName = d.Name;
                        DetectorBase dd = null;
                        // The match is by name, and the first hit wins. Its GUID, serial number,
                        // type, size, usage and display name carry over, so the application
                        // recognises the detector again.
                        foreach (DetectorBase item in Application.Hardware.Detectors)
                        {
                            if (item.Name == d.Name)
                            {
                                dd = item;
                                break;
                            }
                        }
                        if (dd != null)
                        {
                            d.GUID = dd.GUID;
							d.DriverName = DriverName;
                            d.SerialNumber = dd.SerialNumber;
                            d.DetectorType = dd.DetectorType;
                            d.Size = dd.Size;
                            d.Usage = dd.Usage;
                            d.DisplayName = dd.DisplayName;
                        }
                        Detectors.Add(d);
                        // Each camera is disconnected right after it is listed. A failed
                        // disconnect is only logged, and the detector stays in the list.
                        if (!wrapper.DisconnectCamera(ref status, handle))
                        {
                            Logfile.AddString("garrilia_logfile.txt", string.Format("DisconnectCamera ({0}) - failed", handle));
                        }
                    }
                }                
            }
		}

		/// <summary>
		/// Open detectors are closed first. GetAvailableDetectors also closes and rebuilds the
		/// list.
		/// </summary>
		public override void SearchDetectors()
		{
			foreach (Detector d in Detectors)
			{
				if (d.IsOpen)
					d.Close();
			}

			GetAvailableDetectors();

			foreach (Detector d in Detectors)
			{
				// A detector that fails to open keeps only the data gathered while listing.
				if (d.Open())
				{
					// This resets the display name to Name, overriding any name carried over from
					// a known detector.
					d.DisplayName = d.Name;
					d.ReadoutProperties();					

					d.SaveSettings();

					d.Close();
				}
			}
		}
        #endregion


	}
}
