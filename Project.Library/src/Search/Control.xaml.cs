/*
 * Provides a plug-in panel that searches a spectrum library for entries resembling the active
 * document's spectrum and lists the matches. A search first makes a resampled, normalized copy of
 * the active spectrum (SetLinearizedDocument). It can then score every library entry by peak
 * matching (ComparePeaks) and rescore those entries by comparing whole spectra point by point
 * (CompareSpectra), sorting with CompareSearchResult. A text search instead selects entries by
 * name or formula and scores them by peaks. The shared library object opens its index, peak,
 * spectrum and information files by filename suffix, and panel settings go to and from
 * Global.Settings on load, on each search and on close.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Project.Search
{
	/// <summary>
	/// One candidate library entry. index is its position in the library files, and percent is its
	/// current score: the peak score at first, replaced by the spectrum score when spectra are
	/// compared.
	/// </summary>
	public class SearchResult
	{
		public int NumValidPoints;
		public double LaserWavelength;
		public Project.library.Informations info = null;
		public int index = -1;
		public double percent = 0;
		/// <summary>
		/// Filled with ToArray, so it is a separate array and not the peak file's live list.
		/// </summary>
		public Project.library.Peak[] peakList = null;
		public List<Project.library.Peak> FoundPeaks = new List<Project.library.Peak>();
		public SearchResult()
		{

		}
	}

	/// <summary>
	/// Plug-in that searches a spectrum library for spectra matching the active document.
	/// </summary>
	public partial class Control : PeldaRa.Library.PlugInSystem.PlugInBase
	{
		/// <summary>
		/// Progress window created anew for each search; the compare loops read its Cancel flag to
		/// stop early.
		/// </summary>
		Project.Manage_Library.WindowProcess wndProcess = null;
		internal PeldaRa.Controls.Document.DocumentControl docControl = null;
		public Project.library.Library library = null;
		/// <summary>
		/// documentOriginal is the active document. docLinearized is a clone resampled to the
		/// library's point count and used as the search input.
		/// </summary>
		public PeldaRa.Document.Document documentOriginal = null, docLinearized = null;
		public List<SearchResult> SearchResults = new List<SearchResult>();

		#region Constructor
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public Control()
		{
			InitializeComponent();
		}
		#endregion // Constructor

		#region Method

		/// <summary>
		/// Opens the library, shows its header fields and rebuilds the linearized document. An
		/// empty filename leaves everything unchanged and still returns true.
		/// </summary>
		private bool OpenLibrary(string filename)
		{
			try
			{
				if (!string.IsNullOrEmpty(filename))
				{
					// The field is replaced before Open runs, so a failed open leaves library
					// pointing at the new object while the method returns false.
					library = new Project.library.Library();
					library.Open(filename);

					ctrlInfoVersion.Text = library.IndexFile.Header.libraryVersion.ToString();
					ctrlInfoManufacturer.Text = library.IndexFile.Header.manufacturer;
					ctrlInfoDescription.Text = library.IndexFile.Header.description;
					ctrlInfoCopyright.Text = library.IndexFile.Header.copyright;
					// Remembered so that OnLoaded reopens the same library next time.
					Global.Settings.Search.LastLibrary = filename;
					SetLinearizedDocument();
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Does nothing until both an active document and a library exist. The button handler and
		/// OpenLibrary both call it, so either order of setup works.
		/// </summary>
		private void SetLinearizedDocument()
		{
			if ((documentOriginal != null) && (library != null))
			{
				if (library.SpectrumFile == null) library.SpectrumFile = new Project.library.SpectrumFile(library);
				if (library.SpectrumFile.Open(library.Filename + ".sid"))
				{
					// Only entry 1's header is read, to learn the library's wavenumber range and
					// point count.
					if (library.SpectrumFile.ReadSpectrum(1))
					{
						// Create linearized document for Peak and Spectrum-Search
						double diff = Math.Abs((long)((library.SpectrumFile.Header.ToWavenumbers - library.SpectrumFile.Header.FromWavenumbers) / library.SpectrumFile.Header.NoOfDataPoints));
						// The spacing is truncated to a whole number, so a spacing below one
						// wavenumber per point gives 0 and no linearized document. For example,
						// from 200 to 3200 over 1024 points gives 2.93, truncated to 2.
						if (diff > 0)
						{
							// Cloning leaves the user's document untouched; peaks are cleared and
							// the unit set to relative wavenumbers before resampling.
							docLinearized = documentOriginal.Clone();
							docLinearized.Peaks.Clear();
							docLinearized.xCalibration.DisplayUnit = PeldaRa.Library.Math.Unit.relWavenumber;

							docLinearized.Linearize((int)library.SpectrumFile.Header.NoOfDataPoints, false);
							docLinearized.Frames[0].Normalize(0, 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Scores every library entry against the peaks of doc. Returns null without a document or
		/// library, and an empty list when the peak or spectrum file cannot be opened.
		/// </summary>
		private List<SearchResult> ComparePeaks(PeldaRa.Document.Document doc)
		{
			if ((doc == null) || (library == null)) return null;

			List<SearchResult> originalList = new List<SearchResult>();
			double percent = 0;

			double maxDiffPosition = ctrlPeakSearchMaxDiffPosition.Value;
			double maxDiffPercent = ctrlPeakSearchMaxDiffValuePercent.Value / 100.0;
			int maximumResults = ctrlPeakSearchMaximumResults.Value;
			double overPercent = ctrlPeakSearchResultOverPercent.Value;

			// Get search peaks
			double[] values = doc.GetCalibrationArray(PeldaRa.Library.Math.Unit.relWavenumber);
			// The frame is multiplied by 1000 before the automatic peak search and normalized
			// afterwards. Both steps change the passed document itself, which is docLinearized on
			// the search path.
			doc.Frames[0].MultiplyValue(1000.0f);
			List<System.Windows.Point> points = new List<System.Windows.Point>();
			List<PeldaRa.Document.Peak> peaks = doc.Frames[0].SearchPeaksAutomatic(0, 20);
			doc.Frames[0].Normalize();

			foreach(PeldaRa.Document.Peak peak in peaks) points.Add(new Point(peak.PixelPosition, peak.Value));

			// Change peaks to Project.library.Peak
			List<Project.library.Peak> origPeakList = new List<Project.library.Peak>();
			double min = doc.Frames[0].MinValue;
			double max = doc.Frames[0].MaxValue;
			foreach (Point point in points)
			{
				// Peaks whose pixel lies beyond the calibration array are skipped.
				if ((int)point.X < values.Length)
				{
					Project.library.Peak p = new Project.library.Peak();
					// Casting to uint truncates the position, so 1001.7 becomes 1001.
					p.PositionInWavenumbers = (uint)values[(int)point.X];
					p.Value = doc.Frames[0].GetValueAt((int)point.X, 0, double.NaN);
					// Scales each peak height into the frame's min to max range. With min 0.1 and
					// max 0.9, a value of 0.5 becomes 0.5.
					p.Value = (p.Value - min) / (max - min);
					origPeakList.Add(p);
				}
			}

			// New file objects each run, so no read position is left over from an earlier search.
			library.PeakFile = new Project.library.PeakFile(library);
			library.SpectrumFile = new Project.library.SpectrumFile(library);
			originalList.Clear();

			if (library.PeakFile.Open(library.Filename + ".sip") && library.SpectrumFile.Open(library.Filename + ".sid"))
			{
				// search peaks
				wndProcess.Text = "Comparing Peaks ...";
				wndProcess.Maximum = library.IndexFile.pointersPeaks.Count - 1;

				for (int i = 0; i < library.IndexFile.pointersPeaks.Count; i++)
				{
					wndProcess.Value = i;
					PeldaRa.Library.Global.application.DoEvents();
					// The loop stops for good at the first entry whose spectrum or peaks cannot be
					// read, or when the user cancels.
					if (library.SpectrumFile.ReadSpectrum(i) == true && library.PeakFile.ReadPeaks(i, library.SpectrumFile.Header.LaserWavelength) == true && !wndProcess.Cancel)
					{
						int validPoints = 0;
						List<Project.library.Peak> foundPeakList = new List<Project.library.Peak>();
						percent = library.PeakFile.ComparePeaks(origPeakList, maxDiffPosition, maxDiffPercent, out validPoints, out foundPeakList, Global.Settings.Search.PeakSearchInitial);
						// Only scores strictly above the threshold are kept at this point.
						if (percent > overPercent) originalList.Add(new SearchResult { index = i, percent = percent, NumValidPoints = validPoints, peakList = library.PeakFile.Peaks.ToArray(), FoundPeaks = foundPeakList });
					}
					else
					{
						break;
					}
				}

				// Sort Originallist
				originalList.Sort(CompareSearchResult);

				library.PeakFile.Close();
			}

			List<SearchResult> resultList = new List<SearchResult>();
			int count = 0;
			foreach (SearchResult sr in originalList)
			{
				// count grows for every entry, so only the first maximumResults entries of the
				// sorted list can be taken. With a limit of 3, entries four and later are dropped
				// whatever their score.
				if (sr.percent >= overPercent && count < maximumResults) resultList.Add(sr);
				count++;
			}

			return resultList;
		}

		/// <summary>
		/// Recomputes the score of each entry in list by comparing whole spectra. Returns null if
		/// cancelled before starting, which makes the caller clear the result list.
		/// </summary>
		private List<SearchResult> CompareSpectra(PeldaRa.Document.Document doc, List<SearchResult> list)
		{
			if ((doc == null) || (library == null) || (wndProcess == null) || wndProcess.Cancel) return null;

			double overPercent = ctrlCheckSpectraResultOverPercent.Value;
			int maximumResults = ctrlCheckSpectraMaximumResults.Value;
			List<SearchResult> resultList = new List<SearchResult>();

			// Compare Spectra
			wndProcess.Text = "Comparing Spectra ...";
			wndProcess.Maximum = list.Count - 1;
			int i = 0;

			// Compare the linearized spectra with searched spectra
			PeldaRa.Document.Document docCompareLinearized = docControl.Document.Clone();
			docCompareLinearized.Linearize((double)library.LibraryFile.xResolution, true);

			library.SpectrumFile = new Project.library.SpectrumFile(library);

			// When the peak step is switched off, list arrives empty, so this loop does nothing.
			foreach (SearchResult sresult in list)
			{
				if (wndProcess.Cancel)
				{
					break;
				}
				wndProcess.Value = i++;
				PeldaRa.Library.Global.application.DoEvents();

				// The spectrum file is reopened and closed for every entry.
				if (library.SpectrumFile.Open(library.Filename + ".sid"))
				{
					//Open the library spectrum document
					PeldaRa.Document.Document libraryDoc = library.SpectrumFile.ReadDocument(sresult.index);

					// Compare the two spectra
					if (libraryDoc != null)
					{
						double[] mv = docLinearized.GetCalibrationArray();
						double[] lv = libraryDoc.GetCalibrationArray();
						// fromP ends as the last index whose value lies below the overlap start,
						// and toP as the lowest index at or above the overlap end. With mv at 100,
						// 110 … 200 and lv spanning 130 to 170, fromP is 2 (value 120) and toP is
						// 7 (value 170).
						int fromP = 0, toP = mv.Length - 1;
						double from = Math.Max(mv[0], lv[0]);
						double to = Math.Min(mv[mv.Length - 1], lv[lv.Length - 1]);

						fromP = 0; toP = mv.Length - 1;
						for (int k = 0; k < mv.Length; k++)
						{
							if (mv[k] < from) fromP = k;
							if (mv[mv.Length - 1 - k] >= to) toP = mv.Length - 1 - k;
						}

						PeldaRa.Document.MinMax mm = docLinearized.GetMinMax(0, 0, fromP, toP);
						// The library spectrum is scaled to the min and max of the query over that
						// overlap, so both spectra share one value range before comparing.
						libraryDoc.Frames[0].Normalize(mm.MinValue, mm.MaxValue);

						// Compare the two spectra
						double percentDoc = CompareDocuments(docLinearized, libraryDoc);
						// If the library document cannot be read, the peak score from the earlier
						// step stays in place.
						sresult.percent = percentDoc;
					}

					library.SpectrumFile.Close();
				}

				// NaN scores, such as from a comparison with no valid points, are dropped here.
				if (!double.IsNaN(sresult.percent)) resultList.Add(sresult);
			}

			// Sort the documentsResult list with descending percent value and return the result
			resultList.Sort(CompareSearchResult);

			List<SearchResult> resultList2 = new List<SearchResult>();
			int j = 0;
			// Applies the threshold and then the cap. j grows for every entry, so at most
			// maximumResults of the sorted results are taken.
			foreach (SearchResult sr in resultList)
			{
				if (sr.percent >= overPercent && j < maximumResults) resultList2.Add(sr);
				j++;
			}

			return resultList2;
		}

		/// <summary>
		/// Returns a similarity from 0 to 100. Both spectra are interpolated at the x positions of
		/// doc1, and the mean of the per-point ratios is taken.
		/// </summary>
		private double CompareDocuments(PeldaRa.Document.Document doc1, PeldaRa.Document.Document doc2)
		{
			double result = 0;

			// Convert values of document 1 into a list for linear document for better performance
			double[] xValues1 = doc1.GetCalibrationArray(PeldaRa.Library.Math.Unit.relWavenumber);
			PeldaRa.Library.Math.Interpolation.Linear lv1 = new PeldaRa.Library.Math.Interpolation.Linear();
			for (int i = 0; i < doc1.xDim; i++) lv1.Points.Add(new Point(xValues1[i], doc1.Frames[0].GetValueAt(i, 0, double.NaN)));

			// Convert values of document 2 into a list for linear document for better performance
			double[] xValues2 = doc2.GetCalibrationArray(PeldaRa.Library.Math.Unit.relWavenumber);
			PeldaRa.Library.Math.Interpolation.Linear lv2 = new PeldaRa.Library.Math.Interpolation.Linear();
			for (int i = 0; i < doc2.xDim; i++) lv2.Points.Add(new Point(xValues2[i], doc2.Frames[0].GetValueAt(i, 0, double.NaN)));

			// Loop for every point in document 1
			int validPoints = 0;
			for (int i = 0; i < doc1.xDim; i++)
			{
				double l1 = lv1.GetValue(xValues1[i], true);
				double l2 = lv2.GetValue(xValues1[i], true);

				if (!double.IsNaN(l1) && !double.IsNaN(l2))
				{
					// The ratio of the smaller to the larger value is at most 1 when both are
					// positive. For example, 0.8 and 0.5 give 0.625, which counts as a full match.
					// 0.8 and 0.4 give 0.5, which adds only 0.5.
					double min = Math.Min(l1, l2);
					double max = Math.Max(l1, l2);
					// Points where both values are zero are left out of the average entirely.
					if (max != 0)
					{
						double p = min / max;
						if (p > 0.6)
						{
							p = 1;
						}
						result += p;
						validPoints++;
					}
				}
			}

			// Calculate average of found points
			result /= validPoints;

			return result * 100;
		}

		public override object DocumentControl
		{
			get { return docControl; }
		}

		/// <summary>
		/// The setter is empty, so activation changes have no effect on this panel.
		/// </summary>
		public override bool IsActivated
		{
			set
			{
			}
		}

		public override void Closing()
		{
			SaveSettings();
		}

		/// <summary>
		/// Copies every search option from the controls into Global.Settings and saves it. This
		/// runs before each search and on close or unload.
		/// </summary>
		private void SaveSettings()
		{
			Global.Settings.Search.PeakSearchIsEnabled = ctrlCheckPeaks.IsChecked.Value;
			Global.Settings.Search.PeakSearchInitial = ctrlPeakInitialSearch.IsChecked.Value;
			Global.Settings.Search.PeakSearchMaxDiffPosition = ctrlPeakSearchMaxDiffPosition.Value;
			Global.Settings.Search.PeakSearchMaxDiffValuePercent = ctrlPeakSearchMaxDiffValuePercent.Value;
			Global.Settings.Search.PeakSearchTakeResultOverPercent = ctrlPeakSearchResultOverPercent.Value;
			Global.Settings.Search.PeakSearchMaximumResults = ctrlPeakSearchMaximumResults.Value;
			Global.Settings.Search.CheckSpectraIsEnabled = ctrlCheckSpectra.IsChecked.Value;
			Global.Settings.Search.CheckSpectraTakeResultOverPercent = ctrlCheckSpectraResultOverPercent.Value;
			Global.Settings.Search.CheckSpectraMaximumResults = ctrlCheckSpectraMaximumResults.Value;
			Global.SaveSettings();
		}

		/// <summary>
		/// Comparison for List.Sort that puts higher percent first. Equal percents are ordered by
		/// more valid points first.
		/// </summary>
		private static int CompareSearchResult(SearchResult x, SearchResult y)
		{
			if (x == null && y != null)
			{
				// If searchResult y is null and x is not null,
				// x is greater.
				return 1;
			}
			else if (x != null && y == null)
			{
				// If searchResult x is null and y is not null,
				// y is greater.
				return -1;
			}
			else if (double.IsPositiveInfinity(x.percent) || double.IsPositiveInfinity(y.percent))
			{
				// An infinite or NaN percent on either side returns 1, placing x after y in that
				// pairing.
				return 1;
			}
			else if (double.IsNaN(x.percent) || double.IsNaN(y.percent))
			{
				return 1;
			}
			else if (x.percent == y.percent)
			{
				if (x.NumValidPoints == y.NumValidPoints)
				{
					return 0;
				}
				else
				{
					if (x.NumValidPoints < y.NumValidPoints)
						return 1;
					else
						return -1;
				}
			}
			else
			{
				// These products weigh each score by its number of matched points. They matter
				// only when one side is a 100 percent match based on a single point.
				double v1 = x.NumValidPoints * x.percent;
				double v2 = y.NumValidPoints * y.percent;
				// A 100 percent match from one point loses to a lower score backed by more points.
				// For example, x at 100 percent with 1 point gives 100, and y at 80 percent with 5
				// points gives 400. The method returns 1, so x sorts after y.
				if (x.percent == 100 && x.NumValidPoints == 1 && y.percent != 100)
				{
					if (v1 < v2)
						return 1;
					else
						return -1;
				}
				else if (y.percent == 100 && y.NumValidPoints == 1 && x.percent != 100)
				{
					if (v2 < v1)
						return -1;
					else
						return 1;
				}
				else if (x.percent < y.percent)
					return 1;
				else
					return -1;
			}
		}
		#endregion // Method

		#region SearchByMethod
		/// <summary>
		/// Text search: selects library entries by name or formula, then scores each one by peak
		/// matching against doc and shows them sorted.
		/// </summary>
		private void SearchBy(PeldaRa.Document.Document doc)
		{
			double[] values = doc.GetCalibrationArray(PeldaRa.Library.Math.Unit.relWavenumber);
			// Uses every peak found, not the automatic search that ComparePeaks runs.
			List<System.Windows.Point> points = doc.Frames[0].SearchAllPeaks(0);

			// Change peaks to Project.library.Peak
			List<Project.library.Peak> origPeakList = new List<Project.library.Peak>();
			double min = doc.Frames[0].MinValue;
			double max = doc.Frames[0].MaxValue;
			foreach (Point point in points)
			{
				Project.library.Peak p = new Project.library.Peak();
				p.PositionInWavenumbers = (uint)values[(int)point.X];
				p.Value = doc.Frames[0].GetValueAt((int)point.X, 0, double.NaN);
				p.Value = (p.Value - min) / (max - min);
				origPeakList.Add(p);
			}

			List<SearchResult> searchResult = new List<SearchResult>();
			switch (ctrlSearchSelection.SelectedIndex)
			{
				case 0:
					searchResult = SearchBy(SearchByItems.NameStartsWith, ctrlSearchByText.Text);
					break;
				case 1:
					searchResult = SearchBy(SearchByItems.NameContains, ctrlSearchByText.Text);
					break;
				case 2:
					searchResult = SearchBy(SearchByItems.FormularContains, ctrlSearchByText.Text);
					break;
			}

			// Compare peaks
			if (searchResult.Count > 0)
			{
				double maxDiffPosition = ctrlPeakSearchMaxDiffPosition.Value;
				double maxDiffPercent = ctrlPeakSearchMaxDiffValuePercent.Value / 100.0;
				int maximumResults = ctrlPeakSearchMaximumResults.Value;
				double overPercent = ctrlPeakSearchResultOverPercent.Value;

				// Get peaks

				if (library.PeakFile == null) library.PeakFile = new Project.library.PeakFile(library);
				if (library.PeakFile.Open(library.Filename + ".sip") && library.SpectrumFile.Open(library.Filename + ".sid"))
				{
					foreach (SearchResult sresult in searchResult)
					{
						if (library.SpectrumFile.ReadSpectrum(sresult.index) == true && library.PeakFile.ReadPeaks(sresult.index, library.SpectrumFile.Header.LaserWavelength) == true)
						{
							int validPoints = 0;
							List<Project.library.Peak> foundPeakList = new List<Project.library.Peak>();
							double percent = library.PeakFile.ComparePeaks(origPeakList, maxDiffPosition, maxDiffPercent, out validPoints, out foundPeakList, Global.Settings.Search.PeakSearchInitial);
							// A zero score leaves the entry at percent 0, so it is still listed
							// and sorts low.
							if (percent > 0)
							{
								sresult.percent = percent;
								sresult.NumValidPoints = validPoints;
							}
						}
					}

					library.PeakFile.Close();
				}
			}

			searchResult.Sort(CompareSearchResult);
			ctrlResultList.ClearItems();
			ctrlResultList.AddItems(searchResult.ToArray());
		}

		/// <summary>
		/// Walks every text-information record and keeps those that match name, ignoring letter
		/// case. The scores start at 0 for the caller to fill in.
		/// </summary>
		private List<SearchResult> SearchBy(SearchByItems criteria, string name)
		{
			List<SearchResult> searchResult = new List<SearchResult>();
			if (library != null)
			{
				if (library.InformationFile == null) library.InformationFile = new Project.library.InformationFile(library);
				if (library.InformationFile.Open(library.Filename + ".sit"))
				{
					for (int i = 0; i < library.IndexFile.pointersTextInformation.Count; i++)
					{
						Project.library.Informations info = library.InformationFile.ReadInfo(i);
						if (info != null)
						{
							switch (criteria)
							{
								case SearchByItems.NameStartsWith:
									// Each result's index is the record position i, which the
									// other library files also use to look up the same entry.
									if (info.ChemicalName.ToLower().StartsWith(name.ToLower())) searchResult.Add(new SearchResult { index = i, info = info, percent = 0 });
									break;
								case SearchByItems.NameContains:
									if (info.ChemicalName.ToLower().Contains(name.ToLower())) searchResult.Add(new SearchResult { index = i, info = info, percent = 0 });
									break;
								case SearchByItems.FormularContains:
									if (info.SUM_Formular.ToLower().Contains(name.ToLower())) searchResult.Add(new SearchResult { index = i, info = info, percent = 0 });
									break;
							}
						}
					}
					library.InformationFile.Close();
				}
			}

			return searchResult;
		}
		#endregion // SearchByMethods

		#region EventHandling
		/// <summary>
		/// Loads saved settings into the controls, then reopens the last library. Settings values
		/// are cast to int because the numeric controls hold integers.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Register the selection change event
			ctrlResultList.SelectionChanged += new ToolsControlSelectionChangedHandler(toolsControl_SelectionChanged);

			Global.LoadSettings();

			ctrlCheckPeaks.IsChecked = Global.Settings.Search.PeakSearchIsEnabled;
			ctrlPeakInitialSearch.IsChecked = Global.Settings.Search.PeakSearchInitial;
			ctrlPeakSearchMaxDiffPosition.Value = (int)Global.Settings.Search.PeakSearchMaxDiffPosition;
			ctrlPeakSearchMaxDiffValuePercent.Value = (int)Global.Settings.Search.PeakSearchMaxDiffValuePercent;
			ctrlPeakSearchResultOverPercent.Value = (int)Global.Settings.Search.PeakSearchTakeResultOverPercent;
			ctrlPeakSearchMaximumResults.Value = (int)Global.Settings.Search.PeakSearchMaximumResults;
			ctrlCheckSpectra.IsChecked = Global.Settings.Search.CheckSpectraIsEnabled;
			ctrlCheckSpectraResultOverPercent.Value = (int)Global.Settings.Search.CheckSpectraTakeResultOverPercent;
			ctrlCheckSpectraMaximumResults.Value = (int)Global.Settings.Search.CheckSpectraMaximumResults;

			// Open the last used library
			OpenLibrary(Global.Settings.Search.LastLibrary);
			Focus();
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			SaveSettings();
		}

		private void button_Click(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;
			if ((btn == null) || (btn.Tag == null)) return;

			// The button's Tag chooses the action: open a library, run a similarity search, or run
			// a text search.
			switch ((string)btn.Tag)
			{
				case "open":
					string fname = "";
					if (library != null) fname = library.Filename;
					OpenLibrary(PeldaRa.Library.Tools.FileDialogs.OpenFileDialog(fname, "*.sii", "Library-File", null));
					break;

				case "search":
					SaveSettings();
					PeldaRa.Library.PlugInSystem.IDocumentControl idocControl = Application.Document.ActiveDocumentControl;
					if (idocControl != null)
					{
						// The linearized copy is rebuilt from the currently active document on
						// every search.
						documentOriginal = idocControl.Document;
						SetLinearizedDocument();
						docControl = idocControl as PeldaRa.Controls.Document.DocumentControl;
						if (docControl == null) return;
						// Without a library, or when the spacing check produced no linearized
						// copy, the search ends before the progress window opens.
						if ((docLinearized == null) || (library == null)) return;

						wndProcess = new Project.Manage_Library.WindowProcess();
						wndProcess.Owner = (System.Windows.Window)PeldaRa.Library.Global.application;
						wndProcess.Show();
						List<SearchResult> list = new List<SearchResult>();
						if (ctrlCheckPeaks.IsChecked.GetValueOrDefault())
						{
							// The peak step and the spectrum step each run only when their
							// checkbox is ticked, and the spectrum step rescores the output of the
							// peak step.
							list = ComparePeaks(docLinearized);
						}
						if (ctrlCheckSpectra.IsChecked.GetValueOrDefault()) list = CompareSpectra(docLinearized, list);

						if (list != null)
						{
							Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Information, "Compare Spectra", "Found " + list.Count.ToString() + " Items", "Library-Search");

							// Read the information from the libraries for all found spectra
							library.InformationFile = new Project.library.InformationFile(library);
							if (library.InformationFile.Open(library.Filename + ".sit"))
							{
								foreach (SearchResult sresult in list)
								{
									Project.library.Informations info = library.InformationFile.ReadInfo(sresult.index);

									// The laser wavelength shown with a result comes from reading
									// that entry's spectrum header.
									if (library.SpectrumFile.ReadSpectrum(sresult.index))
									{
										sresult.LaserWavelength = library.SpectrumFile.Header.LaserWavelength;
									}
									sresult.info = info;
								}

								library.InformationFile.Close();
							}

							ctrlResultList.ClearItems();
							ctrlResultList.AddItems(list.ToArray());
						}
						else ctrlResultList.ClearItems();

						wndProcess.Close();
					}
					break;

				case "searchBy":
					SaveSettings();
					if (docLinearized != null && library != null) SearchBy(docLinearized);
					break;
			}
		}

		/// <summary>
		/// Shows the selected library spectrum as a bold gray overlay on the active document,
		/// scaled to that document's value range, and fills the info panel from the entry's text
		/// record.
		/// </summary>
		private void toolsControl_SelectionChanged(SearchResult item)
		{
			if (item == null) return;
			if (library.SpectrumFile == null) library.SpectrumFile = new Project.library.SpectrumFile(library);

			if (library.SpectrumFile.Open(library.Filename + ".sid"))
			{
				PeldaRa.Document.Document lDoc = library.SpectrumFile.ReadDocument(item.index);
				if (lDoc != null)
				{
					lDoc.SpectraColor = Colors.Gray;
					lDoc.SpectraLineBold = true;
					PeldaRa.Document.MinMax mm = docControl.Document.GetMinMax();
					lDoc.Frames[0].Normalize(mm.MinValue, mm.MaxValue);
					// Earlier overlays are removed first, so only one library spectrum is shown at
					// a time.
					docControl.ClearChildDocuments();
					docControl.Documents.Add(lDoc);
					docControl.CurrentView.UpdateData();
				}

				library.SpectrumFile.Close();
			}

			if (library.InformationFile == null) library.InformationFile = new Project.library.InformationFile(library);
			if (library.InformationFile.Open(library.Filename + ".sit"))
			{
				Project.library.Informations resultInfo = library.InformationFile.ReadInfo(item.index);
				if (resultInfo != null)
				{
					ctrlResultInfo.ctrlResultChemicalName.Text = resultInfo.ChemicalName;
					ctrlResultInfo.ctrlResultAltChemicalName.Text = resultInfo.AlternativeChemicalName;
					ctrlResultInfo.ctrlResultCAS_No.Text = resultInfo.CAS_No;
					ctrlResultInfo.ctrlResultSUM_Formular.Text = resultInfo.SUM_Formular;
					ctrlResultInfo.ctrlResultChemicalProperties.Text = resultInfo.ChemicalProperties;
					ctrlResultInfo.ctrlResultManufacturer.Text = resultInfo.Manufacturer;
					ctrlResultInfo.ctrlResultReferenceToOrigin.Text = resultInfo.ReferenceToOrigin;
					ctrlResultInfo.ctrlResultCopyright.Text = resultInfo.Copyright;
					ctrlResultInfo.ctrlResultComments.Text = resultInfo.Comments;
					ctrlResultInfo.ctrlResultCategory.Text = resultInfo.Category;
					ctrlResultInfo.ctrlResultPolarization.Text = resultInfo.Polarization;
				}

				library.InformationFile.Close();
			}
		}

		/// <summary>
		/// Pressing Return in the text box runs the same text search as the searchBy button, but
		/// only once a linearized document and a library exist.
		/// </summary>
		private void ctrlSearchByText_KeyUp(object sender, KeyEventArgs e)
		{
			if ((docLinearized == null) || (library == null)) return;
			if (e.Key == Key.Return) SearchBy(docLinearized);
		}
		#endregion // EventHandling
	}
}
