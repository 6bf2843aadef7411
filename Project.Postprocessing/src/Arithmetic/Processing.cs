/*
 * Arithmetic postprocessing applied to a whole document, in one of two modes chosen by the
 * UseFormular parameter. In formula mode, each non-empty line of Formular is evaluated by a shared
 * math parser for every data point, through doc.Iterate and the static Function callback. The
 * expression can use the value, the position, and the document's minimum and maximum. Otherwise
 * every frame is combined with the constant Value, or with the first frame of a dropped document,
 * using the operator in Function. That runs in parallel, optionally with a cancellable progress
 * bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;
using System.Windows;

using System.Windows.Controls;

using PeldaRa;
using PeldaRa.Library.Tools;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.Parameters;

using PeldaRa.Document;

using PeldaRa.Library.Math.Parser;
namespace Project.Arithmetic
{
    /// <summary>
    /// Carries the document and one formula line into Function as Iterate's userdata, because the
    /// callback is static and has no other access to them.
    /// </summary>
    public class userclass
    {
        public Document document = null;
        public string formular = "";

        public userclass()
        {
        }

        public userclass(Document document, string formular)
        {
            this.document = document;
            this.formular = formular;
        }
    }

    public class Processing : PostprocessingBase
    {
        #region Private Variables
        /// <summary>
        /// Static, so one variable set is shared by every Processing instance. PrepareParser resets
        /// it for each formula line, and Function rewrites x, y and z for each point.
        /// </summary>
        private static Parser parser = new Parser();
        #endregion

        #region Constructors
        public Processing()
        {
            // Parameter names must match the keys the settings panel writes with SetValue and
            // Process reads with GetValue. The defaults are function mode, operator "+", value 1.0
            // and an empty formula.
            Parameters = new Params(new Param[] {
                new Param("UseFormular", ParamTypes.ppBool, false),
                new Param("Function", ParamTypes.ppString, "+"),
                new Param("Value", ParamTypes.ppDouble, 1.0),
                new Param("Formular", ParamTypes.ppString, "")});

        }

        /// <summary>
        /// Called before each formula line, so min and max reflect the document as the previous
        /// line left it. x, y and z start at 0 and are replaced for each point by Function.
        /// </summary>
        private void PrepareParser(Document doc)
        {
            double min, max;
            doc.GetMinMax(out min, out max);

            parser.RemoveAllVariables();
            parser.AddVariable("min", min);
            parser.AddVariable("max", max);
            parser.AddVariable("pi", Math.PI);
            parser.AddVariable("x", 0);
            parser.AddVariable("y", 0);
            parser.AddVariable("z", 0);
        }

        /// <summary>
        /// Returns the parser's result for one point. A missing userclass, a parser exception, or a
        /// result that is neither double nor integer gives NaN.
        /// </summary>
        private static double Function(double value, int xPos, int yPos, int zPos, object userdata)
        {
            userclass uc = userdata as userclass;
            if (uc == null)
                return Double.NaN;

            try
            {
                parser.RemoveVariable("x");
                parser.RemoveVariable("y");
                parser.RemoveVariable("z");
                parser.AddVariable("x", xPos);
                parser.AddVariable("y", yPos);
                parser.AddVariable("z", zPos);
                String expression = uc.formular;
                // The value is written with 16 decimals, so 2.5 becomes 2.5000000000000000 and
                // "val*2" becomes "2.5000000000000000*2". Replacing commas turns a culture's comma
                // decimal separator into a dot; it also turns any comma written in the formula
                // itself into a dot.
                expression = expression.Replace("val", value.ToString("#0.0000000000000000")).Replace(",", ".");
                expression = expression.Replace("xdim", uc.document.xDim.ToString());
                SimplificationReturnValue result = parser.Simplify(expression);
                if (result.ReturnType == SimplificationReturnValue.ReturnTypes.DOUBLE)
                    return result.DoubleValue;
                if (result.ReturnType == SimplificationReturnValue.ReturnTypes.INTEGER)
                    return result.IntValue;
            }
            catch
            {
                return Double.NaN;
            }

            return Double.NaN;
        }

        #endregion

        #region Private Variables
        private List<double[]> pList = new List<double[]>();
        #endregion

		#region Public Variables
        internal Document docDropped = null;
        #endregion

        #region Overrided Properties
        public override string Name { get { return "Arithmetic"; } }
        public override string Description { get { return "Arithmetic functions and Formular editor"; } }
        public override PlugInTab Tab { get { return PlugInTab.Postprocessing; } }
        public override string GroupName { get { return "General"; } }
        public override string PanelName { get { return "panel4"; } }
        public override Image Icon { get { return GetImageFromResource("Project.images.Arithmetic.png"); } }
        public override bool ShowName { get { return true; } }
        public override bool UseSmallImage { get { return false; } }
        #endregion

        #region Overrided Functions
        public override PostprocessingUIBase GetSettingsControl()
        {
            return new Arithmetic.Control(this);
        }

        /// <summary>
        /// When a document was dropped on the panel, its first frame is the second operand;
        /// otherwise the constant Value is. An operator other than +, -, * or / leaves the frame
        /// unchanged.
        /// </summary>
        private void HandleFrame(PeldaRa.Document.Frame frame, string function, double Value)
        {
            if (docDropped != null)
            {
                switch (function)
                {
                    case "+":
                        frame.AddFrame(docDropped.FirstFrame);
                        break;
                    case "-":
                        frame.SubtractFrame(docDropped.FirstFrame);
                        break;
                    case "*":
                        frame.MultiplyFrame(docDropped.FirstFrame);
                        break;
                    case "/":
                        frame.DivideFrame(docDropped.FirstFrame);
                        break;
                }
            }
            else
            {
                switch (function)
                {
                    case "+":
                        frame.AddValue(Value);
                        break;
                    case "-":
                        frame.SubtractValue(Value);
                        break;
                    case "*":
                        frame.MultiplyValue(Value);
                        break;
                    case "/":
                        frame.DivideValue(Value);
                        break;
                }
            }
        }

        /// <summary>
        /// A null document does nothing and reports success. Returns false only when a progress run
        /// was cancelled, after the frames have been restored.
        /// </summary>
        public override bool Process(ref Document doc, bool showProcess = false)
        {
            if (doc == null)
                return true;

            List<PeldaRa.Document.Frame> frames = doc.Frames;

            bool UseFormular = (bool)Parameters.GetValue("UseFormular");
            string function = (string)Parameters.GetValue("Function");
            string formular = (string)Parameters.GetValue("Formular");
            double Value = (double)Parameters.GetValue("Value");

            int cnt = 0;
            
            if (UseFormular)
            {
                // Each line, with its carriage return removed, is a separate pass over the whole
                // document, applied in order. Blank lines and Windows line endings are therefore
                // tolerated. The progress bar and cancellation apply only to function mode.
                String[] form = formular.Split(new[] { "\n" }, StringSplitOptions.None);
                foreach (String formu in form)
                {
                    String formu2 = formu.Replace("\r", "");
                    if (!String.IsNullOrEmpty(formu2))
                    {
                        PrepareParser(doc);
                        doc.Iterate(Function, new userclass(doc, formu2));
                    }
                }
            }
            else
            {
                if (showProcess)
                {
                    // The backup lets a cancelled run be undone with RestoreFrames further down.
                    BackupFrames(doc);

                    Application.UserInterface.ActivateStatusBar("Arithmetic", 0, doc.Frames.Count, true);
                    IsFinished = false;

                    Task.Factory.StartNew(() =>
                    {
                        Parallel.ForEach(frames, (frame) =>
                        {
                            if (IsCanceled == false)
                            {
                                SetProgressBarValue(cnt);
                                HandleFrame(frame, function, Value);
                                cnt++;

                            }
                        });
                    }).ContinueWith((task) =>
                    {
                        try
                        {
                            // Wait surfaces any exception from the parallel loop. The finally
                            // still clears the status bar and sets IsFinished, without which the
                            // wait loop below would never end.
                            task.Wait();
                        }
                        finally
                        {
                            Application.UserInterface.DeactivateStatusBar();
                            IsFinished = true;
                        }
                    }, uiScheduler);

                    // DoEvents keeps the message loop running, so the progress bar updates and the
                    // continuation scheduled on uiScheduler can run and set IsFinished.
                    while (IsFinished == false)
                    {
                        Application.DoEvents();
                    }

                    if (IsCanceled)
                    {
                        RestoreFrames(ref doc);
                        return false;
                    }
                }
                else
                {
                    // Without progress display, Parallel.ForEach blocks the calling thread until
                    // every frame is processed.
                    Parallel.ForEach(frames, (frame) =>
                    {
                        HandleFrame(frame, function, Value);
                    });
                }
            }

            return true;
        }
        #endregion
    }
}
