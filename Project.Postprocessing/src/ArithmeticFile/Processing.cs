/*
 * Combines each frame of a document with a second data array, taken from the first frame of either
 * a background document or a file opened by name, using either a fixed operator or a user formula.
 * Process reads the parameters, loads that array into the backData field, and then works in one of
 * two ways. In the first, it applies the chosen operator frame by frame. In the second, it runs
 * the formula for each element through doc.Iterate, which calls the static Function. Function gets
 * the formula and file data through a userclass instance and evaluates them with the static parser
 * that PrepareParser fills.
 */
using Project.ArithmeticFile;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Project.ArithmeticFile
{
    public class Processing : PeldaRa.Library.PlugInSystem.PostprocessingBase
    {
        public Processing()
        {
            // Registers the plug-in's settings with their types and defaults; Process reads them
            // back by these exact names, so a renamed entry must be renamed there too.
            this.Parameters = new PeldaRa.Library.PlugInSystem.Parameters.Params(new PeldaRa.Library.PlugInSystem.Parameters.Param[] {
                new PeldaRa.Library.PlugInSystem.Parameters.Param("UseFormular", PeldaRa.Library.PlugInSystem.Parameters.ParamTypes.ppBool, false),
                new PeldaRa.Library.PlugInSystem.Parameters.Param("Filename", PeldaRa.Library.PlugInSystem.Parameters.ParamTypes.ppString, ""),
                new PeldaRa.Library.PlugInSystem.Parameters.Param("DocumentBackground", PeldaRa.Library.PlugInSystem.Parameters.ParamTypes.ppDocument, null, "", false),
                new PeldaRa.Library.PlugInSystem.Parameters.Param("FitSize", PeldaRa.Library.PlugInSystem.Parameters.ParamTypes.ppBool, false),
                new PeldaRa.Library.PlugInSystem.Parameters.Param("Function", PeldaRa.Library.PlugInSystem.Parameters.ParamTypes.ppString, "+"),
                new PeldaRa.Library.PlugInSystem.Parameters.Param("Value", PeldaRa.Library.PlugInSystem.Parameters.ParamTypes.ppDouble, 1.0),
                new PeldaRa.Library.PlugInSystem.Parameters.Param("Formular", PeldaRa.Library.PlugInSystem.Parameters.ParamTypes.ppString, "")
                });
        }

        /// <summary>
        /// Loads the parser with the value ranges of the document and the file, plus pi and zeroed
        /// x, y and z. It reads backData, so it must run after backData is assigned.
        /// </summary>
        private void PrepareParser(PeldaRa.Document.Document doc)
        {
            double dataMin; double dataMax;
            doc.GetMinMax(out dataMin, out dataMax);
            double dataMinFile; double dataMaxFile;
            PeldaRa.Document.Tools.Data.GetMinMax(this.backData, out dataMinFile, out dataMaxFile);

            parser.RemoveAllVariables();
            parser.AddVariable("min", dataMin);
            parser.AddVariable("max", dataMax);
            parser.AddVariable("minFile", dataMinFile);
            parser.AddVariable("maxFile", dataMaxFile);
            parser.AddVariable("pi", Math.PI);
            parser.AddVariable("x", 0);
            parser.AddVariable("y", 0);
            parser.AddVariable("z", 0);
        }

        /// <summary>
        /// Static, so every instance and the static Function share one parser and its variables.
        /// </summary>
        private static PeldaRa.Library.Math.Parser.Parser parser = new PeldaRa.Library.Math.Parser.Parser();

        private double[] backData;

        /// <summary>
        /// Per-element callback that turns the formula into a plain expression and evaluates it.
        /// For example, with formula "val*2+valFile", value 1.5 and fileData[xPos] 3, it builds
        /// "1.5000000000000000*2+3.0000000000000000". It returns NaN when userdata is not a
        /// userclass, when evaluation throws, or when the result is neither a double nor an
        /// integer.
        /// </summary>
        private static double Function(double value, int xPos, int yPos, int zPos, object userdata)
        {
            userclass c = userdata as userclass;
            if (c == null) return double.NaN;

            try
            {
                // Replaces the previous element's coordinates with this element's before
                // evaluating.
                parser.RemoveVariable("x");
                parser.RemoveVariable("y");
                parser.RemoveVariable("z");
                parser.AddVariable("x", xPos);
                parser.AddVariable("y", yPos);
                parser.AddVariable("z", zPos);
                PeldaRa.Library.Math.Parser.SimplificationReturnValue val;
                string str = c.formular;
                // "valFile" must be substituted before "val", since "val" is its prefix and would
                // otherwise leave a number followed by "File". The file value is picked by xPos
                // alone. The comma replacement turns decimal commas from cultures that use them
                // into the dots the expression expects.
                str = str.Replace("valFile", c.fileData[xPos].ToString("#0.0000000000000000")).Replace(",", ".");
                str = str.Replace("val", value.ToString("#0.0000000000000000")).Replace(",", ".");
                val = parser.Simplify(str);

                if (val.ReturnType == PeldaRa.Library.Math.Parser.SimplificationReturnValue.ReturnTypes.DOUBLE)
                    return val.DoubleValue;
                if (val.ReturnType == PeldaRa.Library.Math.Parser.SimplificationReturnValue.ReturnTypes.INTEGER)
                    return val.IntValue;
            }
            catch (Exception)
            {
                return double.NaN;
            }

            return double.NaN;
        }

        public override string Name { get { return "File Arithmetic"; } }
        public override string Description { get { return "File-Arithmetic functions and Formular editor"; } }
        public override PeldaRa.Library.PlugInSystem.PlugInTab Tab { get { return PeldaRa.Library.PlugInSystem.PlugInTab.Postprocessing; } }
        public override string GroupName { get { return "General"; } }
        public override string PanelName { get { return "panel4"; } }
        public override System.Windows.Controls.Image Icon { get { return GetImageFromResource("Project.images.ArithmeticFile.png"); } }
        public override bool ShowName { get { return true; } }
        public override bool UseSmallImage { get { return false; } }

        private List<double[]> pList = new List<double[]>();

        public override PeldaRa.Library.PlugInSystem.PostprocessingUIBase GetSettingsControl()
        {
            return new Control(this);
        }

        private PeldaRa.Document.DocumentFile backFile = null;

        /// <summary>
        /// Returns true without changes when doc is null. Returns false after showing a message
        /// when no file with at least one document could be obtained.
        /// </summary>
        public override bool Process(ref PeldaRa.Document.Document doc, bool showProcess = false)
        {
            if (doc == null) return true;

            bool useFormular = (bool)this.Parameters.GetValue("UseFormular");
            string filename = (string)this.Parameters.GetValue("Filename"); 
            PeldaRa.Document.Document documentBackground = (PeldaRa.Document.Document)Parameters.GetValue("DocumentBackground");
            bool fitsize = (bool)this.Parameters.GetValue("FitSize");
            string function = (string)this.Parameters.GetValue("Function");
            string formular = (string)this.Parameters.GetValue("Formular");

            List<PeldaRa.Document.Frame> frms = doc.Frames;
            // Frame width, height and count are taken from the first frame.
            int xd = frms[0].xDim;
            int yd = frms[0].yDim;
            int fc = frms.Count;

            List<PeldaRa.Document.Frame> frmsSum = doc.Frames;
            List<PeldaRa.Document.Frame> framesSum = PeldaRa.Document.Data.GenerateFrames(xd, yd, fc);
            backFile = null;
            // A background document that has a file takes precedence over the Filename setting.
            if (documentBackground != null && documentBackground.DocFile != null)
                backFile = documentBackground.DocFile;
            else
                backFile = Application.Document.OpenFile(filename, false, false);

            if (backFile == null || backFile.Documents.Count == 0)
            {
                MessageBox.Show("The file couldn't be loaded!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // Only the first frame of the file's first document is used as the operand.
            backData = backFile.FirstDocument.FirstFrame.Data;

            if (!(backData.Length == xd))
            {
                // Incorrect size
            }

            PrepareParser(doc);
            if (useFormular)
            {
                PrepareParser(doc);
                // Formula mode: each element is replaced by Function's result for it.
                doc.Iterate(Function, new userclass(doc, formular, backData));
            }
            else
            {
                // Wraps the file data in a frame so the element-wise frame operations can use it
                // as the second operand.
                PeldaRa.Document.Frame frmFile = new PeldaRa.Document.Frame(backData);
                foreach (PeldaRa.Document.Frame frm in doc.Frames)
                {
                    // An operator string other than these four leaves the frame values unchanged,
                    // though the NaN pass below still runs.
                    switch (function)
                    {
                        case "+": frm.AddFrame(frmFile); break;
                        case "-": frm.SubtractFrame(frmFile); break;
                        case "*": frm.MultiplyFrame(frmFile); break;
                        case "/": frm.DivideFrame(frmFile, double.NaN); break;
                    }

                    // Any NaN element, whether from the division or already present, is set to 0.
                    for (int i = 0; i < frm.Data.Length; i++)
                    {
                        if (double.IsNaN(frm.Data[i])) 
                            frm.Data[i] = 0;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Bundles the formula and the file data so the static callback can reach them through its
    /// userdata argument.
    /// </summary>
    public class userclass
    {
        public PeldaRa.Document.Document document = null;
        public string formular = "";
        public double[] fileData = null;

        public userclass() { }

        public userclass(PeldaRa.Document.Document document, string formular, double[] fileData)
        {
            this.document = document;
            this.formular = formular;
            this.fileData = fileData;
        }
    }
}
