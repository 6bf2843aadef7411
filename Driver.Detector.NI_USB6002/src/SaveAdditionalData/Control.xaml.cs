using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Driver.Detector.NI_USB6002;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Document;
using Frame = PeldaRa.Document.Frame;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.PlugInSystem;

namespace SaveAdditionalData
{
	/// <summary>
	///     Interaction logic for Control.xaml
	/// </summary>
	public partial class Control : PlugInBase
	{
		/// <summary>
		/// Holds the first connected device whose driver name contains "USB6002"; stays null when
		/// none is found, so every later use checks it first.
		/// </summary>
		private Detector camera = null;

		#region Constructor

		/// <summary>
		///     Initializes a new instance of the Control class.
		/// </summary>
		public Control()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Event-Handler

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.ctrlActivatePlugin.IsChecked = Global.Settings.ActivatePlugin;

			// Only the first match in the returned list is used, even when several devices are
			// connected.
			var devs = this.Application.Hardware.GetConnectedDetectors().Where(obj => obj.DriverName.Contains("USB6002"));
			var devsList = devs.ToList();
			if(devsList.Count <= 0)
			{
				MessageBox.Show("No USB6002 defined! Please connect a suitable device to the computer and readout it in 'Devices'");
				return;
			}

			this.camera = (Detector)devsList[0];
			if(this.camera != null)
			{
				this.camera.Open();
				this.camera.SettingsControl.Init(this.camera);
				this.dockSettings.Content = this.camera.SettingsControl;
				
				// Called with null arguments so the stored activation state registers or clears
				// the acquisition hooks at load time without a click.
				this.ctrlActivatePlugin_Click(null, null);
				// Applies the stored settings to the device so a task exists before the first
				// acquisition reads from it.
				this.ActivateSettings();
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// remove this panel's methods from move control
			AcquisitionControl.MethodsAfterInit.Remove(this.AfterInit);
			// These lists are static and shared, so only this panel's hooks are removed and hooks
			// added by any other plug-in stay.
			AcquisitionControl.MethodsAfterAcquisition.Remove(this.AfterAcquisition);

			// remove control for visualization
			if(this.dockSettings.Content != null)
			{
				// Settings are written back before the settings control is detached from this
				// panel.
				this.camera.SettingsControl.SaveSettings();

				this.RemoveLogicalChild(this.dockSettings.Content);
				this.dockSettings.Content = null;
			}

			// save settings
			Global.Settings.ActivatePlugin = this.ctrlActivatePlugin.IsChecked.Value;
			Global.SaveSettings();
		}


		private void ctrlActivatePlugin_Click(object sender, RoutedEventArgs e)
		{
			// Export methods are cleared on every toggle, both when activating and when
			// deactivating.
			DocumentFile.MethodsExport.Clear(); // clear existing properties

			if(this.ctrlActivatePlugin.IsChecked.GetValueOrDefault())
			{
				// connect to the move methods
				AcquisitionControl.MethodsAfterInit.Add(this.AfterInit);
				AcquisitionControl.MethodsAfterAcquisition.Add(this.AfterAcquisition);
			}
			else
			{
				// remove this panel's methods from move control
				AcquisitionControl.MethodsAfterInit.Remove(this.AfterInit);
				AcquisitionControl.MethodsAfterAcquisition.Remove(this.AfterAcquisition);
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			this.ActivateSettings();
		}


		private void ActivateSettings()
		{
			if(this.camera != null && this.camera.SettingsControl != null)
			{
				this.camera.SettingsControl.SaveSettings();
				this.camera.SetupAcquisition();
			}
		}
		#endregion 

		public bool AfterInit(DetectorBase det)
		{
			return true;
		}
		public bool AfterAcquisition(Document document, Frame frame)
		{
			if(this.camera != null)
			{
				Frame f = this.camera.AcquireFrame();
				if(f != null)
				{
					// The device frame is 1 x 1, so pixel (0, 0) holds the single reading.
					frame.ValueCustom = f.GetValueAt(0, 0);
					// The unit follows the signal type; for any index other than 0 or 1 the unit
					// on the frame stays unchanged.
					switch(this.camera.Settings.InputSignalIndex)
					{
						case 0:		frame.UnitCustom = "Volts"; break;
						case 1:		frame.UnitCustom = "Amps"; break;
					}
					
				}
			}
			// Always returns true, so a failed read never stops the acquisition sequence.
			return true;
		}

	}
}
