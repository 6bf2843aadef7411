/*
 * Evaluates a user-entered formula for each data point. Init checks the document and reference
 * column, keeps the document and copies the formula from the global settings, so Init must run
 * before GetValue. GetValue builds a fresh parser and binds the pixel coordinates, the frame's
 * minimum and maximum, and pi as variables. It pastes the point's value and the document width
 * into the formula text and simplifies it. A double or integer result comes back as double; any
 * other result, or any exception, gives NaN.
 */
using System;
using System.Windows.Controls;
using PeldaRa.Library;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Markup;
using PeldaRa.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Library.Tools;
using PeldaRa.Library.Math;
using PeldaRa.Library.Math.Parser;

namespace Analysis.DataView.Formular
{
    public class Class : PeldaRa.Library.PlugInSystem.AnalysisDataViewBase
    {
        public Class()
        {
        }

        public override string Name
        {
            get { return "Formular"; }
        }

        /* Create the settings-control containing commands. */
        private ClassControl control = new ClassControl();

        public override PeldaRa.Library.PlugInSystem.AnalysisDataViewUIBase SettingsControl
        {
            get
            {
                return control;
            }
        }

        PeldaRa.Document.Document parentDocument = null;
        /// <summary>
        /// Copied from the settings in Init, so later edits to the settings only take effect after
        /// the next Init.
        /// </summary>
        string formular;

        public override bool Init(PeldaRa.Document.Document parentDocument, int xPosRef)
        {
            if (parentDocument == null) return false;
            // The reference column must lie in 0 to xDim - 1; the base Init only runs after this
            // check and after the formula is copied.
            if ((xPosRef < 0) || (xPosRef >= parentDocument.xDim)) return false;

            this.parentDocument = parentDocument;

            formular = Global.Settings.Formular.formular;

            return base.Init(parentDocument, xPosRef);
        }

        public override double GetValue(PeldaRa.Document.Frame frame, int xPos, int yPos, int xDest, int yDest)
        {
            // A new parser is made for each call, so variables bound for one point never carry
            // over to the next.
            PeldaRa.Library.Math.Parser.Parser parser = new PeldaRa.Library.Math.Parser.Parser();

            try
            {
                PeldaRa.Library.Math.Parser.SimplificationReturnValue rsv;
                double y = frame.GetValueAt(xPos, yPos, double.NaN);
                PeldaRa.Document.MinMax mm;
                mm = frame.MinMax;

                // Here x and y are pixel coordinates; the data value itself is only reachable
                // through the text "val".
                parser.AddVariable("x", xPos);
                parser.AddVariable("y", yPos);
                parser.AddVariable("min", mm.MinValue);
                parser.AddVariable("max", mm.MaxValue);
                parser.AddVariable("pi", Math.PI);

                string toSimplify = formular;
                // The value is inserted as text with sixteen decimals, e.g. 2.5 becomes
                // 2.5000000000000000. The comma replacement then acts on the whole formula text,
                // so a comma written as a decimal separator by the current culture becomes a
                // period.
                toSimplify = toSimplify.Replace("val", y.ToString("#0.0000000000000000")).Replace(",", ".");
                toSimplify = toSimplify.Replace("xdim", parentDocument.xDim.ToString());

                rsv = parser.Simplify(toSimplify);

                if (rsv.ReturnType == PeldaRa.Library.Math.Parser.SimplificationReturnValue.ReturnTypes.DOUBLE)
                    return rsv.DoubleValue;

                if (rsv.ReturnType == PeldaRa.Library.Math.Parser.SimplificationReturnValue.ReturnTypes.INTEGER)
                    return (double)rsv.IntValue;
            }
            catch
            {
                return double.NaN;
            }

            // Reached when the simplification yields neither a double nor an integer.
            return (double.NaN);
        }
    }
}
