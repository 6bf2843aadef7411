/*
 * Runs a wavelength-scanning experiment with a CCD detector: at each spectrometer position one
 * integrated intensity is recorded, and the results build a one-row spectrum that is saved to a
 * file. Settings live in Global.Settings.Scanning. They are copied into the controls by
 * UpdateControls, read back by SaveSettings, and exchanged as XML through the plug-in settings
 * string. Pressing start builds the list of positions and the result document, then attaches
 * handlers to the acquisition control's begin, end and exit events. The begin handler moves the
 * spectrometer, the end handler stores a value and advances posCnt, and the exit handler adds
 * metadata, writes the file and opens it. These handlers share posCnt, specPositionArray, setup
 * and docControl.Document, so a start method must run before the acquisition thread raises events.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using Math = PeldaRa.Library.Math;

namespace PeldaRa.PlugIns.Acquisition.CCD.Scanning
{
	/// <summary>
	/// Interaction logic for PlugInControl.xaml
	/// </summary>
	public partial class PlugInControl : Library.PlugInSystem.PlugInBase
	{
		private IAcquisitionControl docWindow =													null;
		/// <summary>
		/// Stays null when the window is null or is not an AcquisitionControl. In that case
		/// UpdateControls and the load/unload hooks do nothing, and the experiment buttons return
		/// early.
		/// </summary>
		private AcquisitionControl acqControl =													null;
		private Hardware.Setup.Setup setup =													null;
		/// <summary>
		/// Scan positions in nanometres, one per point, indexed by posCnt.
		/// </summary>
		private double[] specPositionArray =													null;
		/// <summary>
		/// Result document with one column per scan position and a single row.
		/// </summary>
		private Document.Document newDoc =														null;
		/// <summary>
		/// Index of the next result column. The begin handler reads it, the end handler advances
		/// it, and each start resets it to 0.
		/// </summary>
		private int posCnt =																	0;
		private Math.Unit unit =																Math.Unit.Nanometer;

		/// <summary>
		/// In point-by-point mode start and end hold the controls' displayed values; in continuous
		/// mode they hold the Wavelength values. Both modes order them so that start &lt;= end.
		/// </summary>
		private double start;
		private double end;
		/// <summary>
		/// Always stored as a non-negative step width.
		/// </summary>
		private double step;
		private double speed;

		public PlugInControl(IAcquisitionControl docWindow)
		{
			this.InitializeComponent();
			this.docWindow =																	docWindow;
			// The as cast yields null for any other IAcquisitionControl, which disables the
			// features that need the concrete control.
			if (docWindow != null)				acqControl =									docWindow as AcquisitionControl;
		}

		#region IPlugInBase

		public override string Identifier
		{
			get
			{
				// SetSettingsFromString compares this identifier to decide whether incoming
				// settings belong to this plug-in.
				return Global.Settings.Scanning.Identifier;
			}
		}

		/// <summary>
		/// Serializes the current scanning settings to an XML string. Any serializer failure
		/// returns an empty string, which SetSettingsFromString accepts as a no-op.
		/// </summary>
		public override string GetSettingsString()
		{
			try
			{
				XmlSerializer xs =																new XmlSerializer(typeof(SettingsScanning));
				TextWriter wr =																	new StringWriter();
				xs.Serialize(wr, Global.Settings.Scanning);
				wr.Close();
				return wr.ToString();
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Returns true for empty input and for well-formed settings, even if those carry another
		/// identifier and are ignored. It returns false only when deserialization throws.
		/// </summary>
		public override bool SetSettingsFromString(String settings)
		{
			if (String.IsNullOrEmpty(settings))													return true;
			try
			{
				XmlSerializer xs =																new XmlSerializer(typeof(SettingsScanning));
				TextReader reader =																new StringReader(settings);
				SettingsScanning set =															(SettingsScanning)xs.Deserialize(reader);
				reader.Close();

				// Replacing the whole settings object only on a matching identifier keeps another
				// plug-in's settings from overwriting these.
				if (Global.Settings.Scanning.Identifier ==										set.Identifier)
				{
					Global.Settings.Scanning =													set;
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

		#region Private Methods

		/// <summary>
		/// Copies the stored settings into the controls. It needs acqControl because the laser
		/// wavelength and display unit come from the selected setup.
		/// </summary>
		private void UpdateControls()
		{
			if (acqControl == null)																return;
			ctrlFileSelection.Filename =														Global.Settings.Scanning.Filename;
			// Laserwave and Unit are assigned before the Wavelength values, so both are in place
			// when the wavelengths are set.
			ctrlExperimentWavelengthFrom.Laserwave = acqControl.SettingsControl.SelectedSetup.LaserWavelength;
			ctrlExperimentWavelengthFrom.Unit =													acqControl.SettingsControl.SelectedUnit;
			ctrlExperimentWavelengthTo.Laserwave =												acqControl.SettingsControl.SelectedSetup.LaserWavelength;
			ctrlExperimentWavelengthTo.Unit =													acqControl.SettingsControl.SelectedUnit;

			ctrlExperimentWavelengthFrom.Wavelength =											Global.Settings.Scanning.From;
			ctrlExperimentWavelengthTo.Wavelength =												Global.Settings.Scanning.To;
			ctrlIntegral.Value =																Global.Settings.Scanning.Integral;

			// Detached because setting SelectedIndex would fire ctrlMode_SelectionChanged, which
			// calls this method again.
			ctrlMode.SelectionChanged -=														ctrlMode_SelectionChanged;
			// The cast ties combo-box item order to the numeric values of ScanningMode.
			ctrlMode.SelectedIndex =															(int)Global.Settings.Scanning.Mode;
			// One numeric box serves both modes: as a step in the current unit for StepByStep, and
			// as a speed in nm/min for Continious.
			switch (Global.Settings.Scanning.Mode)
			{
				case ScanningMode.StepByStep:
					lblStepSpeed.Text =															"Step";
					ctrlStepLabel.Text =														" " + Library.Enumerations.GetEnumDescription(ctrlExperimentWavelengthTo.Unit);
					ctrlWavelengthStep.Value =													Global.Settings.Scanning.Step;
					break;
				case ScanningMode.Continious:
					lblStepSpeed.Text =															"Speed";
					ctrlStepLabel.Text =														" nm/min";
					ctrlWavelengthStep.Value =													Global.Settings.Scanning.Speed;
					break;
			}
			ctrlMode.SelectionChanged +=														ctrlMode_SelectionChanged;
		}

		/// <summary>
		/// Reverse of UpdateControls. The shared numeric box is written to Step or Speed depending
		/// on the mode, and the other field keeps its previous value.
		/// </summary>
		private void SaveSettings()
		{
			Global.Settings.Scanning.Filename =													ctrlFileSelection.Filename;
			Global.Settings.Scanning.From =														ctrlExperimentWavelengthFrom.Wavelength;
			Global.Settings.Scanning.To =														ctrlExperimentWavelengthTo.Wavelength;
			Global.Settings.Scanning.Integral =													ctrlIntegral.Value;
			Global.Settings.Scanning.Mode =														(ScanningMode)ctrlMode.SelectedIndex;
			switch (Global.Settings.Scanning.Mode)
			{
				case ScanningMode.StepByStep:
					Global.Settings.Scanning.Step =												ctrlWavelengthStep.Value;
					break;
				case ScanningMode.Continious:
					Global.Settings.Scanning.Speed =											ctrlWavelengthStep.Value;
					break;
			}
		}

		#endregion

		#region Continious Mode

		/// <summary>
		/// Prepares a continuous sweep. It moves to the start wavelength before the thread starts,
		/// and the begin handler then drives toward the end wavelength. It returns true in every
		/// case.
		/// </summary>
		private bool Continious_Start()
		{
			// For a non-nanometre unit, Step becomes the nanometre distance between From and the
			// point one box value beyond the From value.
			if (ctrlExperimentWavelengthFrom.Unit !=											Math.Unit.Nanometer)
			{
				double from =																	Global.Settings.Scanning.From;
				double to =																		Math.Conversion.ChangeUnit(ctrlExperimentWavelengthFrom.Value + ctrlWavelengthStep.Value,
																									ctrlExperimentWavelengthFrom.Unit,
																									Math.Unit.Nanometer,
																									ctrlExperimentWavelengthFrom.Laserwave);
				Global.Settings.Scanning.Step =													System.Math.Abs(to - from);
			}

			Global.Settings.Scanning.FromString =												ctrlExperimentWavelengthFrom.ToString();
			Global.Settings.Scanning.ToString =													ctrlExperimentWavelengthTo.ToString();
			// Without a detector nothing is set up, yet the method still returns true.
			if (acqControl.SelectedDetector != null)
			{
				SettingsUIBase settings =														acqControl.SelectedDetector.SettingsControl;
				if (settings													!=				null)							settings.SaveSettings();
				statusProgressBar.Value =														0;
				start =																			this.ctrlExperimentWavelengthFrom.Wavelength;
				end =																			this.ctrlExperimentWavelengthTo.Wavelength;
				speed =																			Global.Settings.Scanning.Speed;
				unit =																			this.ctrlExperimentWavelengthFrom.Unit;

				// Swapping means that a From above To still scans upward.
				if (start >																		end)
				{
					double tmp =																start;
					start =																		end;
					end =																		tmp;
				}

				setup =																			this.acqControl.SettingsControl.SelectedSetup;
				// Calculation wavelength is the midpoint of From and To, e.g. From 500 and To 600
				// gives 550.
				setup.WavelengthCalculation =													Global.Settings.Scanning.From + (Global.Settings.Scanning.To - Global.Settings.Scanning.From) / 2.0f;
				Hardware.Setup.Experiment exp =													new Hardware.Setup.Experiment(new Hardware.Setup.ExperimentCCD(start))
																								{
																									Setup =				setup,
																									Hardware =			base.Application.Hardware
																								};
				docControl.Documents.Clear();
				docControl.Document =															newDoc;
				docControl.Update(false);
				// Removing before adding keeps repeated starts from attaching each handler twice.
				acqControl.OnBeginAcquire -=													Continious_OnBeginAcquire;
				acqControl.OnEndAcquire -=														Continious_OnEndAcquire;
				acqControl.OnExitAcquire -=														Continious_OnExitAcquire;
				acqControl.OnBeginAcquire +=													Continious_OnBeginAcquire;
				acqControl.OnEndAcquire +=														Continious_OnEndAcquire;
				acqControl.OnExitAcquire +=														Continious_OnExitAcquire;
				posCnt =																		0;
				// If the run cannot start, the handlers are detached so no later acquisition
				// reaches them.
				if (acqControl.AcquireStartRunFocus(true, true, false))
				{
					setup.SetWavelength(start, true, false);
					acqControl.SelectedDetector.SetParameterValue(eParameters.Exposure, 1, true);
					acqControl.SelectedDetector.SetParameterValue(eParameters.AutoExposure, true, true);
					acqControl.SelectedDetector.SetParameterValue(eParameters.MinShutter, 0.0, true);
					acqControl.StartThread();
					btnStartExperiment.IsEnabled =												false;
					btnStopExperiment.IsEnabled =												true;
				}
				else
				{
					acqControl.OnBeginAcquire -=												Continious_OnBeginAcquire;
					acqControl.OnEndAcquire -=													Continious_OnEndAcquire;
					acqControl.OnExitAcquire -=													Continious_OnExitAcquire;
				}
			}
			return																				true;
		}

		private void Continious_Stop()
		{
			acqControl.OnBeginAcquire -=														Continious_OnBeginAcquire;
			acqControl.OnEndAcquire -=															Continious_OnEndAcquire;
			acqControl.OnExitAcquire -=															Continious_OnExitAcquire;
		}

		/// <summary>
		/// Each acquisition commands a move toward the end wavelength, so frames are taken while
		/// the spectrometer travels.
		/// </summary>
		private void Continious_OnBeginAcquire(AcquireBeginEventArgs e)
		{
			setup.SetWavelength(end, true, false);
		}

		/// <summary>
		/// Reduces each source frame to one number: the value at the centre pixel of row 0 (e.g.
		/// pixel 670 for an xDim of 1340), taken with the configured integral. That value is stored
		/// in column posCnt. Setting Cancel once every destination column is filled ends the
		/// acquisition.
		/// </summary>
		private void Continious_OnEndAcquire(AcquireEventArgs e)
		{
			Document.Document docSource =														acqControl.Document;
			Document.Document docDest =															docControl.Document;

			double val =																		docSource.Frames[0].GetValueWithIntegral(docSource.xDim / 2, 0, Global.Settings.Scanning.Integral, true);

			docDest.Frames[0].SetValueAt(posCnt, 0, val);
			posCnt++;
			if (posCnt >=																		docDest.xDim)						e.Cancel = true;
		
			// The view is updated through the Dispatcher because this handler runs during the
			// acquisition started by StartThread. Send priority queues it ahead of normal UI work.
			Dispatcher.BeginInvoke(new Hardware.Spectrometer.VoidDelegate(()=>
																			{
																				docControl.CurrentView.UpdateData();
																				statusProgressBar.Value =						101.0 * docDest.xDim / posCnt;
																			}
									), System.Windows.Threading.DispatcherPriority.Send);
		}

		/// <summary>
		/// Runs once acquisition ends. On the UI thread it restores the buttons, records the scan
		/// parameters in an "Experiment" info group, writes the result file and opens it in the
		/// application.
		/// </summary>
		private void Continious_OnExitAcquire()
		{
			Dispatcher.BeginInvoke(new VoidDelegate(()=>
															{
																btnStartExperiment.IsEnabled =									true;
																btnStopExperiment.IsEnabled =									false;
																acqControl.OnBeginAcquire -=									PointByPoint_OnBeginAcquire;
																acqControl.OnEndAcquire -=										PointByPoint_OnEndAcquire;
																acqControl.OnExitAcquire -=										PointByPoint_OnExitAcquire;
																if (docControl != null && docControl.Document !=				null)
																{
																	Document.Serializable.Group group =							docControl.Document.Info.AddGroup("Experiment");
																	if (group !=												null)
																	{
																		group.AddItem("Mode:",									"Scanning", true);
																		group.AddItem(			"From",							Global.Settings.Scanning.FromString, true);
																		group.AddItem(			"To",							Global.Settings.Scanning.ToString, true);
																		// Speed is formatted to three decimals, e.g. 12.5
																		// becomes "12.500".
																		group.AddItem(			"Speed",						Global.Settings.Scanning.Speed.ToString("#0.000"), true);
																		// The integral is recorded only when a real detector
																		// type is selected, matching when its input is
																		// shown.
																		if (!(acqControl.SelectedDetector.DetectorType ==			eDetectorType.None))
																				group.AddItem(	"Integral",						Global.Settings.Scanning.Integral.ToString(), true);
																	}
																	// Adds the acquisition setup's metadata groups next
																	// to the experiment group.
																	if (acqControl!= null && acqControl.acquireSetup !=			null)		Document.Serializable.Info.AddGroupsFromSetup(docControl.Document.Info, acqControl.acquireSetup, acqControl.SelectedDetector);
																	// The file is opened only if the binary write
																	// reports success.
																	if (docControl.Document.WriteBinaryFile(Global.Settings.Scanning.Filename))
																	{
																		base.Application.Document.OpenFile(Global.Settings.Scanning.Filename, true, true);
																	}
																}
															}
									));
		}

		#endregion

		#region Point By Point Mode

		/// <summary>
		/// Prepares a step-by-step scan: it computes the positions, builds a calibrated result
		/// document, attaches the handlers and starts the acquisition thread. It returns false only
		/// for a zero step.
		/// </summary>
		private bool PointByPoint_Start()
		{
			// Set for the run and reset to false at the end of PointByPoint_OnExitAcquire.
			acqControl.SettingsControl.SelectedSetup.UseSpecSpecial = true;

			Global.Settings.Scanning.FromString =												ctrlExperimentWavelengthFrom.ToString();
			Global.Settings.Scanning.ToString =													ctrlExperimentWavelengthTo.ToString();
			if (acqControl.SelectedDetector != null)
			{
				SettingsUIBase settings =														acqControl.SelectedDetector.SettingsControl;
				if (settings													!=				null)							settings.SaveSettings();
				statusProgressBar.Value =														0;
				// Positions are stepped in the displayed unit and only later converted to
				// nanometres, so equal steps stay equal in that unit.
				start =																			this.ctrlExperimentWavelengthFrom.Value;
				end =																			this.ctrlExperimentWavelengthTo.Value;
				step =																			System.Math.Abs(Global.Settings.Scanning.Step);
				unit =																			this.ctrlExperimentWavelengthFrom.Unit;

				// From may be above To; swapping, with the step's sign ignored, keeps the positions
				// ascending.
				if (start >																		end)
				{
					double tmp =																start;
					start =																		end;
					end =																		tmp;
				}
				
				setup =																			this.acqControl.SettingsControl.SelectedSetup;
				setup.WavelengthCalculation =													Global.Settings.Scanning.From + (Global.Settings.Scanning.To - Global.Settings.Scanning.From) / 2.0f;
				Hardware.Setup.Experiment exp =													new Hardware.Setup.Experiment(new Hardware.Setup.ExperimentCCD(start))
																								{
																									Setup =				setup,
																									Hardware =			base.Application.Hardware
																								};
				// A zero step would divide by zero in the point count below.
				if (step ==																		0)
				{
					MessageBox.Show("The step-size is zero.",
							"Error",
							MessageBoxButton.OK,
							MessageBoxImage.Error);
																								return															false;
				}

				// Truncation drops any partial step. With start 500, end 510 and step 2.5 the
				// count is 5 (500 to 510); with step 3 it is 4.33, truncated to 4, giving 500,
				// 503, 506 and 509. Equal start and end give a single point.
				double exactSum =																((end - start) / step) + 1;
				int intSum =																	(int)exactSum;
				specPositionArray =																new double[intSum];
				for (int i = 0; i <																intSum; i++)
				{
					double val =																start + i * step;
					// Each position is converted with the setup's laser wavelength, which units
					// measured relative to the laser need.
					specPositionArray[i] =														Math.Conversion.ChangeUnit(val,
																									ctrlExperimentWavelengthFrom.Unit,
																									Math.Unit.Nanometer,
																									ctrlExperimentWavelengthFrom.Laserwave);
				}
				// One column per position and one row, so xDim equals intSum.
				newDoc =																		new Document.Document(intSum, 1);
				Document.xCalibration xcal =													new Document.xCalibration(newDoc, Document.CalibType.Linear, Math.Unit.Nanometer);
				xcal.DisplayUnit =																ctrlExperimentWavelengthFrom.Unit;
				xcal.LaserWave =																ctrlExperimentWavelengthFrom.Laserwave;
				xcal.InterpolationPointArray =													new System.Collections.Generic.List<System.Windows.Point>();
				// Calibration points are 1-based pixel positions: the first point maps to the first
				// scan position and the last (xDim) to the last one, both in nanometres, and
				// GetLinearArray fills the values in between.
				xcal.InterpolationPointArray.Add(												new System.Windows.Point(1, specPositionArray[0]));
				xcal.InterpolationPointArray.Add(												new System.Windows.Point(newDoc.xDim, specPositionArray[intSum - 1]));
				// The linear array derived from the two end points becomes the document's x axis.
				xcal.ValueArray =																xcal.GetLinearArray(true);
				newDoc.xCalibration =															xcal;

				// Replaces whatever the result view showed with the new empty document.
				docControl.Documents.Clear();
				docControl.Document =															newDoc;
				docControl.Update(false);
				acqControl.OnBeginAcquire -=													PointByPoint_OnBeginAcquire;
				acqControl.OnEndAcquire -=														PointByPoint_OnEndAcquire;
				acqControl.OnExitAcquire -=														PointByPoint_OnExitAcquire;
				acqControl.OnBeginAcquire +=													PointByPoint_OnBeginAcquire;
				acqControl.OnEndAcquire +=														PointByPoint_OnEndAcquire;
				acqControl.OnExitAcquire +=														PointByPoint_OnExitAcquire;
				posCnt =																		0;
				if (acqControl.AcquireStartRunFocus(true, true, false))
				{
					// The first position is set before the thread starts. The begin handler sets
					// the same index again, since posCnt is still 0.
					double val =																specPositionArray[posCnt];
					setup.SetWavelength(val, true, false);
					acqControl.SelectedDetector.SetParameterValue(eParameters.Exposure, 1, true);
					acqControl.SelectedDetector.SetParameterValue(eParameters.AutoExposure, true, true);
					acqControl.SelectedDetector.SetParameterValue(eParameters.MinShutter, 0.0, true);
					// The acquisition settings stay locked during the scan and are unlocked in
					// PointByPoint_Stop or at exit.
					acqControl.SettingsControl.IsEnabled =										false;
					acqControl.StartThread();
					btnStartExperiment.IsEnabled =												false;
					btnStopExperiment.IsEnabled =												true;
				}
				else
				{
					acqControl.OnBeginAcquire -=												PointByPoint_OnBeginAcquire;
					acqControl.OnEndAcquire -=													PointByPoint_OnEndAcquire;
					acqControl.OnExitAcquire -=													PointByPoint_OnExitAcquire;
				}
			}
			return																				true;
		}

		/// <summary>
		/// Called after AcquireStop. It detaches the handlers and unlocks the settings.
		/// </summary>
		private void PointByPoint_Stop()
		{
			acqControl.OnBeginAcquire -=														PointByPoint_OnBeginAcquire;
			acqControl.OnEndAcquire -=															PointByPoint_OnEndAcquire;
			acqControl.OnExitAcquire -=															PointByPoint_OnExitAcquire;
			acqControl.SettingsControl.IsEnabled =												true;
		}

		/// <summary>
		/// Moves to the position for the frame about to be taken. posCnt only advances in the end
		/// handler, so each frame pairs with its own position.
		/// </summary>
		private void PointByPoint_OnBeginAcquire(AcquireBeginEventArgs e)
		{
			double val =																		specPositionArray[posCnt];
			setup.SetWavelength(val, true, false);
		}

		/// <summary>
		/// Same reduction as in continuous mode. With 5 positions, the fifth frame brings posCnt to
		/// 5, equal to xDim, and sets Cancel.
		/// </summary>
		private void PointByPoint_OnEndAcquire(AcquireEventArgs e)
		{
			Document.Document docSource =														acqControl.Document;
			Document.Document docDest =															docControl.Document;

			double val =																		docSource.Frames[0].GetValueWithIntegral(docSource.xDim / 2, 0, Global.Settings.Scanning.Integral, true);

			docDest.Frames[0].SetValueAt(posCnt, 0, val);
			posCnt++;
			if (posCnt >=																		docDest.xDim)						e.Cancel = true;
		
			Dispatcher.BeginInvoke(new Hardware.Spectrometer.VoidDelegate(()=>
																			{
																				docControl.CurrentView.UpdateData();
																				statusProgressBar.Value =						101.0 * docDest.xDim / posCnt;
																			}
									), System.Windows.Threading.DispatcherPriority.Send);
		}

		/// <summary>
		/// Same completion steps as in continuous mode, but it records Step instead of Speed and
		/// also unlocks the acquisition settings.
		/// </summary>
		private void PointByPoint_OnExitAcquire()
		{
			Dispatcher.BeginInvoke(new VoidDelegate(()=>
															{
																btnStartExperiment.IsEnabled =									true;
																btnStopExperiment.IsEnabled =									false;
																acqControl.OnBeginAcquire -=									PointByPoint_OnBeginAcquire;
																acqControl.OnEndAcquire -=										PointByPoint_OnEndAcquire;
																acqControl.OnExitAcquire -=										PointByPoint_OnExitAcquire;
																acqControl.SettingsControl.IsEnabled =							true; 
																if (docControl != null && docControl.Document !=				null)
																{
																	Document.Serializable.Group group =							docControl.Document.Info.AddGroup("Experiment");
																	if (group !=												null)
																	{
																		group.AddItem("Mode:",									"Scanning", true);
																		group.AddItem(			"From",							Global.Settings.Scanning.FromString, true);
																		group.AddItem(			"To",							Global.Settings.Scanning.ToString, true);
																		// Records the absolute step in the displayed unit,
																		// formatted to three decimals.
																		group.AddItem(			"Step",							step.ToString("#0.000"), true);
																		if (!(acqControl.SelectedDetector.DetectorType ==			eDetectorType.None))
																				group.AddItem(	"Integral",						Global.Settings.Scanning.Integral.ToString(), true);
																	}
																	if (acqControl != null && acqControl.acquireSetup !=			null)		Document.Serializable.Info.AddGroupsFromSetup(docControl.Document.Info, acqControl.acquireSetup, acqControl.SelectedDetector);
																	if (docControl.Document.WriteBinaryFile(Global.Settings.Scanning.Filename))
																	{
																		base.Application.Document.OpenFile(Global.Settings.Scanning.Filename, true, true);
																	}
																}
															}
									));
			// Invoke blocks until the UI thread has cleared the flag set by PointByPoint_Start.
			System.Windows.Application.Current.Dispatcher.Invoke(new Action(()=>
																{
																	acqControl.SettingsControl.SelectedSetup.UseSpecSpecial =	false;
																}
							));
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Loads the stored settings and shows them, then follows the acquisition control's setup
		/// and unit changes. It hides the integral input when no real detector type is selected,
		/// and blocks the acquisition control from closing while this control is loaded.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			Global.LoadSettings();
			UpdateControls();
			if (acqControl !=																	null)
			{
				acqControl.SettingsControl.SetupChanged +=										SettingsControl_SetupChanged;
				acqControl.SettingsControl.UnitChanged +=										SettingsControl_UnitChanged;
				if (acqControl.SelectedDetector !=												null &&
					acqControl.SelectedDetector.DetectorType ==									eDetectorType.None)		stackIntegral.Visibility = Visibility.Collapsed;
																											else	stackIntegral.Visibility = Visibility.Visible;
				acqControl.CanClose =															false;
			}
		}

		/// <summary>
		/// Undoes the subscriptions and the close lock from UserControl_Loaded, then persists the
		/// controls' values.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (acqControl !=																	null)
			{
				acqControl.SettingsControl.SetupChanged -=										SettingsControl_SetupChanged;
				acqControl.SettingsControl.UnitChanged -=										SettingsControl_UnitChanged;
				acqControl.CanClose =															true;
			}
			SaveSettings();
			Global.SaveSettings();
		}

		/// <summary>
		/// Keeps both wavelength inputs converting with the newly selected setup's laser
		/// wavelength.
		/// </summary>
		private void SettingsControl_SetupChanged(SetupChangedEventArgs e)
		{
			ctrlExperimentWavelengthFrom.Laserwave =											acqControl.SettingsControl.SelectedSetup.LaserWavelength;
			ctrlExperimentWavelengthTo.Laserwave =												acqControl.SettingsControl.SelectedSetup.LaserWavelength;
		}

		private void SettingsControl_UnitChanged(UnitChangedEventArgs e)
		{
			ctrlExperimentWavelengthFrom.Unit =													acqControl.SettingsControl.SelectedUnit;
			ctrlExperimentWavelengthTo.Unit =													acqControl.SettingsControl.SelectedUnit;
			// The step label follows the new unit. It also overwrites the nm/min label shown in
			// continuous mode.
			ctrlStepLabel.Text =																" " + Library.Enumerations.GetEnumDescription(ctrlExperimentWavelengthTo.Unit);
		}

		/// <summary>
		/// Stores the mode first so UpdateControls picks the matching label and value.
		/// </summary>
		private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Global.Settings.Scanning.Mode =														(ScanningMode)ctrlMode.SelectedIndex;
			UpdateControls();
		}

		/// <summary>
		/// Both buttons share this handler and are told apart by their Tag, "start" or "stop".
		/// </summary>
		private void btnExperiment_Click(object sender, RoutedEventArgs e)
		{
			if (sender as																		Control != null)
			{
				Control control =																sender as Control;
				if (control.Tag !=																null)
				{
					// Neither action is possible without the concrete acquisition control and a
					// selected detector.
					if (acqControl ==															null || acqControl.SelectedDetector == null)		return;
					String buttonTag =																(string)control.Tag;
					
					switch (buttonTag)
					{
						case "start":
							// Settings are saved first so the filename check and the mode switch
							// use the current control values.
							SaveSettings();
							if (String.IsNullOrEmpty(Global.Settings.Scanning.Filename))
							{
								MessageBox.Show("Select a filename for acquisition data before starting!",
												"Error",
												MessageBoxButton.OK,
												MessageBoxImage.Error);
								return;
							}
							if (File.Exists(Global.Settings.Scanning.Filename))
							{
								// Answering No cancels the start; Yes goes on and later overwrites
								// the file.
								if (MessageBox.Show("The file '" + Global.Settings.Scanning.Filename + "' exists. Should it be overwritten?",
													"Overwrite file?",
													MessageBoxButton.YesNo,
													MessageBoxImage.Warning)			==									MessageBoxResult.No)						return;
							}
							switch (Global.Settings.Scanning.Mode)
							{
								case ScanningMode.StepByStep:
									PointByPoint_Start();
									break;
								case ScanningMode.Continious:
									break;
							}
							break;
						case "stop":
							// Acquisition is stopped before the mode-specific cleanup detaches the
							// handlers.
							acqControl.AcquireStop();
							switch (Global.Settings.Scanning.Mode)
							{
								case ScanningMode.StepByStep:
									PointByPoint_Stop();
									break;
								case ScanningMode.Continious:
									break;
							}
							break;
					}
				}
			}
		}

		#endregion
	}
}
