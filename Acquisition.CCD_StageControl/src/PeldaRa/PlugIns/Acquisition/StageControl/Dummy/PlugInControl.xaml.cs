/*
 * Provides a WPF panel that runs a detector acquisition through the shared acquisition control and
 * then lets the user save the result. The constructor takes the acquisition control from a newly
 * opened acquisition window. Start saves settings and attaches the begin, end and exit handlers.
 * If the run starts, it sets one accumulation with auto-save and starts the acquisition thread.
 * Detector callbacks run on the UI thread, and the exit callback restores the buttons and detaches
 * the handlers. Point-by-point settings round-trip as XML through GetSettingsString and
 * SetSettingsFromString.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Media3D;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Win32;

using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document;
using PeldaRa.Hardware.Setup;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;

namespace PeldaRa.PlugIns.Acquisition.StageControl.Dummy
{
	public partial class PlugInControl : PlugInBase
		{
		/// <summary>
		/// Null when the constructor's window lookup did not give an AcquisitionWindow; each path
		/// that uses it checks this first, directly or through InitExperiment.
		/// </summary>
		private AcquisitionControl acqControl = null;
		private Setup setup = null;
		private PeldaRa.Document.Document newDoc = null;
		private int posCnt = 0;

		public PlugInControl(IAcquisitionControl docWindow)
			{
			InitializeComponent();

			// The result is cast with as, so any other window type leaves acqControl null instead
			// of throwing.
			AcquisitionWindow acqWindow = Application.Acquisition.OpenAcquisitionWindow(true, true) as AcquisitionWindow;
			if (acqWindow != null)
				acqControl = acqWindow.AcquisitionControl;
			}

		private void UpdateControls()
			{
			if (acqControl == null)
				{
				}
			}

		private void SaveControlsSettings()
			{
			Global.SaveSettings();
			}

		/// <summary>
		/// The three handlers are attached before the start call, so they are in place when the run
		/// begins. If AcquireStartRunFocus reports failure they are removed again, leaving the
		/// control as it was. Removing with a new delegate instance works because delegates compare
		/// equal by target and method.
		/// </summary>
		private bool InitExperiment()
			{
			if (acqControl == null)
				return false;
			acqControl.OnBeginAcquire += new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
			acqControl.OnEndAcquire += new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
			acqControl.OnExitAcquire += new DefaultEventHandler(SelectedCamera_OnExitAcquire);
			if (acqControl.AcquireStartRunFocus(true, true, false))
				return true;
			else
				{
				acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
				acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
				acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedCamera_OnExitAcquire);
				return false;
				}
			}
		private bool StartExperiment()
			{
			// Forces a single accumulation and turns on detector auto-save before the acquisition
			// thread is started.
			acqControl.SelectedDetector.SetParameterValue(eParameters.ExposureNoOfAccumulations, 1, true);//Nb of accumulations
			acqControl.SelectedDetector.SetParameterValue(eParameters.DET_DATA_AUTO_SAVE, true, true);
			acqControl.StartThread();
			return true;
			}

		private void OnBeginAcquire(AcquireBeginEventArgs e)
			{
			}

		private void OnEndAcquire(AcquireEventArgs e)
			{
			}

		private void OnExitAcquire()
			{
			}


		#region ParameterChanged

		private void SetupChanged(SetupChangedEventArgs e)
		{
		}
		private void UnitChanged(UnitChangedEventArgs e)
		{
		}
		#endregion


		#region OVERRIDE MEMBERS

		public override string Identifier
			{
			get { return "CCD_Dummy"; }
			}

		/// <summary>
		/// Any serialization exception yields an empty string, which SetSettingsFromString treats
		/// as nothing to restore.
		/// </summary>
		public override string GetSettingsString()
			{
			try
				{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(SettingsPointByPoint));
				TextWriter tw = new StringWriter();
				xmlSerializer.Serialize(tw, Global.Settings.PointByPoint);
				tw.Close();
				return tw.ToString();
				}
			catch
				{
				return "";
				}
			}

		/// <summary>
		/// Returns true for empty input and for settings whose Identifier differs from this
		/// plug-in's, changing nothing in either case; only malformed XML or another exception
		/// gives false.
		/// </summary>
		public override bool SetSettingsFromString(string settings)
			{
			if (string.IsNullOrEmpty(settings))
				return true;

			try
				{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(SettingsPointByPoint));
				TextReader tr = new StringReader(settings);
				SettingsPointByPoint tempSettings = (SettingsPointByPoint)xmlSerializer.Deserialize(tr);
				tr.Close();
				if (this.Identifier == tempSettings.Identifier)
					{
					Global.Settings.PointByPoint = tempSettings;
					UpdateControls();
					}
				return true;
				}
			catch
				{
				return false;
				}
			}

		#endregion

		#region EVENT HANDLERS

		/// <summary>
		/// Setup and unit change subscriptions last only while the control is loaded; Unloaded
		/// removes them and then persists settings.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			UpdateControls();
			if (acqControl != null)
			{
				acqControl.SettingsControl.SetupChanged += new SetupChangedEventHandler(SettingsControl_SetupChanged);
				acqControl.SettingsControl.UnitChanged += new UnitChangedEventHandler(SettingsControl_UnitChanged);
			}
		}
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (acqControl != null)
			{
				acqControl.SettingsControl.SetupChanged -= new SetupChangedEventHandler(SettingsControl_SetupChanged);
				acqControl.SettingsControl.UnitChanged -= new UnitChangedEventHandler(SettingsControl_UnitChanged);
			}
			SaveControlsSettings();
		}
		private void SettingsControl_SetupChanged(SetupChangedEventArgs e)
		{
			SetupChanged(e);
		}
		private void SettingsControl_UnitChanged(UnitChangedEventArgs e)
		{
			UnitChanged(e);
		}

		#region BUTTON: START/STOP

		/// <summary>
		/// Progress is reset and settings saved before init. The buttons switch to the running
		/// state only when InitExperiment succeeds. Stop only asks the control to stop, leaving the
		/// button reset to the exit callback.
		/// </summary>
		private void btnExperiment_Click(object sender, RoutedEventArgs e)
		{
			if (sender == btnStartExperiment)
			{
				statusProgressBar.Value = 0;

				SaveControlsSettings();
				if (InitExperiment())
				{
					btnStartExperiment.IsEnabled = false;
					btnStopExperiment.IsEnabled = true;
					btnFileSave.IsEnabled = false;

					StartExperiment();
				}
			}
			else if (sender == btnStopExperiment)
			{
				if (acqControl != null)
					acqControl.AcquireStop();
			}
		}
		/// <summary>
		/// Invoke with Send priority runs the handler on the UI thread synchronously, so the
		/// raising thread waits until it returns.
		/// </summary>
		private void SelectedCamera_OnBeginAcquire(AcquireBeginEventArgs e)
			{
			Dispatcher.Invoke(new VoidDelegate(delegate
			{
			OnBeginAcquire(e);
			}), System.Windows.Threading.DispatcherPriority.Send);
			}
		private void SelectedDetector_OnEndAcquire(AcquireEventArgs e)
			{
			Dispatcher.Invoke(new VoidDelegate(delegate
				{
				OnEndAcquire(e);
				}), System.Windows.Threading.DispatcherPriority.Send);
			}
		/// <summary>
		/// BeginInvoke queues the work without blocking the caller. On the UI thread the buttons
		/// return to idle and all three acquisition handlers are detached, so the next Start
		/// attaches them once rather than twice.
		/// </summary>
		private void SelectedCamera_OnExitAcquire()
			{
			Dispatcher.BeginInvoke(new PeldaRa.Library.VoidDelegate(delegate{
				btnStartExperiment.IsEnabled = true;
				btnStopExperiment.IsEnabled = false;
				btnFileSave.IsEnabled = true;

				acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
				acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
				acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedCamera_OnExitAcquire);

				this.OnExitAcquire();
				} ));
			}
		#endregion

		#region BUTTON: FILE

		private void btnFile_Click(object sender, RoutedEventArgs e)
		{
			if (sender == btnFileSave)
			{
				// Saving happens only when the document exists and holds data.
				if (docControl.Document != null && docControl.Document.HasData)
				{
					Application.Document.SaveFileAs(docControl.Document, true);
				}
			}
		}

		#endregion

		#endregion
		}
	}
