/*
 * A background subtraction plug-in. Its constructor declares five named parameters with defaults,
 * which the settings panel writes and Process reads back. Process calls Frame.SubtractBackground
 * on every frame of the document in parallel. With showProcess, it backs up the frames and runs
 * the work on a background task, pumping UI events until a continuation on uiScheduler clears the
 * status bar; on cancel it restores the frames and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.Parameters;

namespace Project.BackgroundSubtraction
{
	/// <summary>
	/// Defines the background subtaction plugin.
	/// </summary>
	public class Processing : PostprocessingBase
	{
		public Processing() : base()
		{
			// The defaults are a radius of 5, smoothing on with radius 5 and one iteration, and
			// background-only off.
			Parameters = new Params(
				new Param[]
				{
					new Param("Radius", ParamTypes.ppInt, 5),
					new Param("UseSmoothing", ParamTypes.ppBool, true),
					new Param("SmoothingRadius", ParamTypes.ppInt ,5),
					new Param("SmoothingIterations", ParamTypes.ppInt ,1, ""),
					new Param("CalcBackgroundOnly", ParamTypes.ppBool ,false),
				}
			);
		}

		public override string Name
		{
			get { return "Background Subtraction"; }	// Do not change this name as this is also used by some programs
		}

		public override string Description
		{
			get { return "Background-Subtraction with RollingBall-algorithm"; }
		}

		public override PlugInTab Tab
		{
			get { return PlugInTab.Postprocessing; }
		}

		public override string GroupName
		{
			get { return "Background"; }
		}

		public override string PanelName
		{
			get { return "panel1"; }
		}

		public override System.Windows.Controls.Image Icon
		{
			get { return GetImageFromResource("Project.images.RollingBall.png"); }
		}

		public override bool ShowName
		{
			get { return true; }
		}

		public override bool UseSmallImage
		{
			get { return false; }
		}

		public override bool IsOnlineAvailable
		{
			get { return true; }
		}

		private void HandleFrame(Frame frame, int Radius, bool CalcBackgroundOnly, bool UseSmoothing, int SmoothingRadius, int SmoothingIterations)
		{
			// This works on the frame in place and is called at the same time for different
			// frames.
			frame.SubtractBackground(Radius, CalcBackgroundOnly, UseSmoothing, SmoothingRadius, SmoothingIterations, false);
		}

		// Display settings control dialog
		public override PostprocessingUIBase GetSettingsControl()
		{
			return new Control(this);
		}

		// Process frames using values from application settings
		public override bool Process(ref Document doc, bool showProcess = false)
		{
			// A null document counts as success, and nothing is changed.
			if (doc is null) return true;

			// These casts need the stored values to be int and bool; the settings panel stores
			// exactly these types.
			int Radius = (int)Parameters.GetValue("Radius");
			bool UseSmoothing = (bool)Parameters.GetValue("UseSmoothing");
			int SmoothingRadius = (int)Parameters.GetValue("SmoothingRadius");
			int SmoothingIterations = (int)Parameters.GetValue("SmoothingIterations");
			bool CalcBackgroundOnly = (bool)Parameters.GetValue("CalcBackgroundOnly");

			List<Frame> data = doc.Frames;
			int cnt = 0;

			if(showProcess)
			{
				// The backup is taken before any frame changes, so a cancel can bring back the
				// original data.
				BackupFrames(doc);
				Application.UserInterface.ActivateStatusBar("Background Subtraction", 0, doc.Frames.Count, true);
				IsFinished= false;
				Task.Factory.StartNew(() =>
				{
					// Frames are processed independently in parallel. Once IsCanceled is set, the
					// remaining frames are skipped, and RestoreFrames later discards the partial
					// work.
					Parallel.ForEach(data, frame =>
					{
						if (!IsCanceled)
						{
							// cnt counts finished frames. Progress shows the count before this
							// frame, and with several threads these values can arrive out of
							// order.
							SetProgressBarValue(cnt);
							HandleFrame(frame, Radius, CalcBackgroundOnly, UseSmoothing, SmoothingRadius, SmoothingIterations);
							System.Threading.Interlocked.Increment(ref cnt);
						}

					});
				}).ContinueWith((task) =>
				{
					// Wait rethrows any exception from the parallel loop. The finally block always
					// removes the status bar and sets IsFinished, so the wait loop below ends even
					// on failure.
					try
					{
						task.Wait();
					}
					finally
					{
						Application.UserInterface.DeactivateStatusBar();
						IsFinished = true;
					}
				}, uiScheduler);
				// The calling thread pumps events until IsFinished is set, which keeps the UI and
				// the uiScheduler continuation running. Process therefore returns only after all
				// frames are done or canceled.
				while (!IsFinished)
				{
					Application.DoEvents();
				}	
				if (IsCanceled)
				{
					// The backup is put back, so a canceled run leaves the document as it was.
					RestoreFrames(ref doc);
					return false;
				}
			}
			else
			{
				// Without showProcess, this loop blocks until every frame is done, with no backup,
				// progress or cancel check.
				Parallel.ForEach(data, frame =>
				{
					HandleFrame(frame, Radius, CalcBackgroundOnly, UseSmoothing, SmoothingRadius, SmoothingIterations);

				});
			}
			return true;

		}
	}
}
