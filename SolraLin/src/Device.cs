/*
 * Drives a serial-attached line sensor through a text protocol in which each command gets one
 * reply line. OpenPort opens the port and sends an identification query to choose between the
 * LF210 and TSL1401CL paths, and commands then go through SendCommand, which a lock serializes. On
 * the LF210 path the device reports positions itself. On the TSL1401CL path the raw pixel line is
 * read, optionally rebalanced by laser power, binned, smoothed, shifted to a zero baseline and
 * fitted with a Gaussian to give a signed position. The processed profile is left in lastData for
 * a display to pick up.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Windows;
using System.Threading;

namespace SolraLin
{
	/// <summary>
	/// Selects the command path; sensorType starts as LF210 and becomes TSL1401CL only when the
	/// identification reply equals that text.
	/// </summary>
	public enum eType
	{
		LF210,
		TSL1401CL
	}

    public class Device
    {
		/// <summary>
		/// Stays null until OpenPort runs; while it is null, SendCommand returns null and
		/// ClearBuffer throws.
		/// </summary>
		public SerialPort port = null;
        string portName = "";
        object lockObject = "";
		eType sensorType = eType.LF210;

		/// <summary>
		/// Most recent processed TSL1401CL profile; ServiceControl's worker draws it and then sets
		/// it back to null.
		/// </summary>
		public double[] lastData = null;
		/// <summary>
		/// Number of adjacent pixels summed per bin in GetSpotPosition; values below 2 leave the
		/// data unbinned.
		/// </summary>
		public int binning = 1;
		public bool adjustLaserPowerAuto = false;
		public double laserPowerPercentValue = 100;
		/// <summary>
		/// Working laser level for automatic adjustment; it moves in steps of 10 within 1 to 100,
		/// and SetLaserIntensityPercent resets it.
		/// </summary>
		public double autoLaserPowerPercentValue = 100;
		/// <summary>
		/// Reference spot position captured by SetTarget on the TSL1401CL path; GetDelta returns
		/// null while it is unset.
		/// </summary>
		int? targetPos = null;

		public Device ()
		{
		}

		public Device (string portName)
			: this ()
		{
			this.portName = portName;
		}

		public eType SensorType => sensorType;

		/// <summary>
		/// Returns true at once if a port is already open, keeping that port even when another name
		/// is passed. Otherwise it opens at 115200 baud, 8N1, with carriage-return line ends and a
		/// 5 s read timeout, and any failure, such as an unknown or busy port, returns false.
		/// </summary>
		public bool OpenPort (string portName)
        {
            try
            {
                if (port != null && port.IsOpen)
					return true;

                this.portName = portName;

                port = new SerialPort (portName, 115200, Parity.None, 8, StopBits.One) { NewLine = "\r", ReadTimeout = 5000, WriteTimeout = 1000 };

				port.Open ();

				if (SendCommand ("*IDN?") == "TSL1401CL")
					sensorType = eType.TSL1401CL;

				// check the device, TSL1401CL
				if (SendCommand ("*IDN?") == "TSL1401CL")
					sensorType = eType.TSL1401CL;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Exceptions from closing are swallowed; the port object stays assigned, so a later
        /// OpenPort finds it closed and creates a new one.
        /// </summary>
        public void ClosePort ()
        {
            try
            {
				if (port != null)
				{
					port.Close ();
				}
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Both buffers are emptied first so that the line read back belongs to this command and
        /// not to earlier traffic. WriteLine appends the carriage return, and ReadLine blocks for
        /// up to the 5 s read timeout; a timeout, a closed or null port or any other exception
        /// yields null.
        /// </summary>
        public string SendCommand (string command)
        {
            lock (lockObject)
            {
                try
                {
                    port.DiscardInBuffer ();
                    port.DiscardOutBuffer ();

                    port.WriteLine (command);

                    string res = port.ReadLine ();
					return res;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

		// communication with the TSL1401 sensor
		public double[] ReadFromTSL1401CL ()
		{
            // The reply to "ca" is one comma-separated line of integer pixel values; a value that
            // is not an integer makes int.Parse throw out of this method.
            string data = SendCommand ("ca");

            if (string.IsNullOrEmpty (data))
                return null;

		    var items = data.Split (new char[] { ',' });
			int len = items.Length;

			if (len > 0)
			{
				double[] dataItems = new double[len];

				for (int i = 0; i < len; i++)
					dataItems[i] = int.Parse (items [i]);

				var lstItems = dataItems.ToList ();
				// Reversing puts the pixels in the opposite order to the reply, so the last value
				// received becomes index 0.
				lstItems.Reverse ();
				dataItems = lstItems.ToArray ();

				return dataItems;
			}
			else
				return null;
		}

		public bool IsDataAvailable
		{
			get
			{
				try
				{
					// Returns false for a closed or null port because the exception is caught.
					return port.BytesToRead > 0;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Reads one line without taking the lock; returns an empty string, not null, on timeout or
		/// error.
		/// </summary>
		public string GetBuffer ()
		{
			try
			{
				return port.ReadLine ();
			}
			catch (Exception)
			{
				return "";
			}
		}

		public void ClearBuffer ()
		{
			port.DiscardInBuffer ();
			port.DiscardOutBuffer ();
		}

		/// <summary>
		/// For TSL1401CL the status is fixed text and no command is sent, so this path never
		/// returns null.
		/// </summary>
		public string GetStatus ()
		{
			if (sensorType == eType.LF210)
				return SendCommand ("?");
			else if (sensorType == eType.TSL1401CL)
				return "Sensor: TSL1401CL ok";
			else
				return "none";
		}

		/// <summary>
		/// On TSL1401CL the target comes from a fresh spot reading; if that reading fails,
		/// targetPos becomes null.
		/// </summary>
		public string SetTarget ()
		{
			if (sensorType == eType.LF210)
				return SendCommand ("target");
			else if (sensorType == eType.TSL1401CL)
			{
				// get target value
				targetPos = GetSpotPosition ();
				return "";
			}
			return "";
		}

		/// <summary>
		/// LF210 averages averageCounts replies to "delta" and truncates: replies 10, 11 and 13
		/// give 34 / 3 = 11.33, returned as 11. A missing or non-numeric reply throws inside
		/// int.Parse and the method returns null. TSL1401CL subtracts the stored target from the
		/// current position.
		/// </summary>
		public int? GetDelta (int averageCounts = 1)
		{
			try
			{
				if (sensorType == eType.LF210)
				{
					double val = 0;

					for (int i = 0; i < averageCounts; i++)
						val += int.Parse (SendCommand ("delta"));

					val /= averageCounts;
					return (int)val;
				}
				else if (sensorType == eType.TSL1401CL)
				{
					// get delta
					int? pos = GetSpotPosition ();

					if (pos != null && targetPos != null)
						return pos.Value - targetPos.Value;
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null on any failure; a null TSL1401CL read throws at Min or during processing,
		/// and the catch below turns that into null.
		/// </summary>
		public int? GetSpotPosition ()
		{
			try
			{
				if (sensorType == eType.LF210)
					return int.Parse (SendCommand ("pos"));
				else if (sensorType == eType.TSL1401CL)
				{
					// get spot position
					var data = ReadFromTSL1401CL ();

					// adjust laser intensity based on data ragne (peldara: 500 - 500*2^16)
					if (adjustLaserPowerAuto)
					{
						double min = data.Min (); //443
						double max = data.Max (); // 4043
						double range = max - min;
						double avg = data.Average (x => x);

						int counter = 0;

						// Makes at most two corrections per call, each one step of 10 percent
						// toward a min-to-max spread between 5000 and 10000. Each correction is
						// followed by a 50 ms pause and a fresh read, so the new level takes
						// effect before it is judged.
						while (counter < 2 && (range < 5000 || range > 10000))
						{
							// value range is to low
							if (range < 5000)
							{
								autoLaserPowerPercentValue += 10;

								if (autoLaserPowerPercentValue > 100)
									autoLaserPowerPercentValue = 100;
							}
							else if (range > 10000)
							{
								autoLaserPowerPercentValue -= 10;

								if (autoLaserPowerPercentValue < 1)
									autoLaserPowerPercentValue = 1;
							}

							// Maps the percentage onto the 0 to 4095 scale; for example, 60
							// percent gives 2457.
							SetLaserIntensity ((int)(4095 * autoLaserPowerPercentValue / 100));

							Thread.Sleep (50);

							data = ReadFromTSL1401CL ();
							// adjust laser intensity based on data ragne (peldara: 500 - 500*2^16)
							min = data.Min (); //443
							max = data.Max (); // 4043
							range = max - min;
							avg = data.Average (x => x);
							counter ++;
						}

					}

					// binning
					data = Math.Binning (data, binning);

					// smoothing
					data = Math.Smoothing (data, 6);

					// position correction, correct sensor base value 
					double min2 = data.Min ();
					for (int i = 0; i < data.Length; i++)
					{
						// Afterwards the smallest sample is 0, so the peak search and the fit work
						// on height above the baseline.
						data [i] -= min2;
					}

					// save buffer
					lastData = data;

					// search spot data
					var loc = Math.SearchMaxPeakPosition (data);

					if (loc != null)
					{
						// use curve fitting 
						var fitData = VistaControl.Math.NumericalMethods.Fit.FitSingleCurve (data, (int)loc.Value.X, new VistaControl.Math.Curves.Gaussian ());

						// fitData[1] is scaled as a position along the profile: 0 maps to -65535
						// and the profile length to +65535. With 128 samples and 96.0 this gives
						// (int)98302.5 - 65535 = 32767.
						int index = (int)(131070 * (fitData [1] / data.Length)) - 65535;
						return index;
					}
				}

				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public string LaserOn ()
		{
			return SendCommand ("laser e");
		}

		public string LaserOff ()
		{
			return SendCommand ("laser d");
		}

		/// <summary>
		/// Stores the percentage as both the manual and the automatic level, so auto adjustment
		/// starts from it; 50 percent gives (int)2047.5 = 2047.
		/// </summary>
		public string SetLaserIntensityPercent (double percentValue)
		{
			laserPowerPercentValue = percentValue;

			autoLaserPowerPercentValue = percentValue;

			return SetLaserIntensity ((int)(4095 * percentValue / 100));
		}

		/// <summary>
		/// Clamps to 1..4095, then integer-divides by 16, so the device receives 0 to 255: 4095
		/// sends "laser 255" and 2047 sends "laser 127".
		/// </summary>
		public string SetLaserIntensity (int intensity)
		{
			if (intensity < 1)
				intensity = 1;

			if (intensity > 4095)
				intensity = 4095;

			intensity /= 16;
			return SendCommand ("laser " + intensity.ToString ());
		}

		public string ServoModeOn ()
		{
			return SendCommand ("mode,1");
		}

		public string ServoModeOff ()
		{
			return SendCommand ("mode,2");
		}

		public string TestModeOn ()
		{
			return SendCommand ("test,1");
		}

		public string TestModeOff ()
		{
			return SendCommand ("test,0");
		}

		public string GetKPValue ()
		{
			return SendCommand ("kp");
		}

		/// <summary>
		/// Values outside the range are clamped, not rejected, so 2500 sends "kp 2000".
		/// </summary>
		public string SetKPValue (int value)
		{
			// range: -2000 - 2000
			if (value < -2000)
				value = -2000;

			if (value > 2000)
				value = 2000;

			return SendCommand ("kp " + value.ToString ());
		}

		public string GetKDValue ()
		{
			return SendCommand ("kd");
		}

		public string SetKDValue (int value)
		{
			// range: -10000 - 10000
			if (value < -10000)
				value = -10000;

			if (value > 10000)
				value = 10000;

			return SendCommand ("kd " + value.ToString ());
		}

		public string GetKIValue ()
		{
			return SendCommand ("ki");
		}

		public string SetKIValue (int value)
		{
			// range: -1000 - 1000
			if (value < -1000)
				value = -1000;

			if (value > 1000)
				value = 1000;

			return SendCommand ("ki " + value.ToString ());
		}
    }
}
