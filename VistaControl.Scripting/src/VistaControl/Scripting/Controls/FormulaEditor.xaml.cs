/*
 * Provides a WPF control for editing, opening and saving script files, where the formula text is
 * edited in a syntax editor as the body of a generated C# method. FormulaEditor keeps a ScriptFile
 * in step with its name, description and code boxes: setting ScriptFile fills the boxes, and
 * saving copies the boxes back before writing. An embedded Generator panel lists selectable
 * functions and builds input controls for the chosen function's parameters. It then returns one
 * line of code, which FormulaEditor inserts at the caret's line. Dialogs wraps the Win32 open and
 * save file dialogs, and ListBoxItemFormula is a list entry that reports a delete request through
 * an event.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Reflection;
using System.Windows.Shapes;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Text.Languages.CSharp;
using System.ComponentModel;
using ActiproSoftware.Text.Implementation;
using System.Xml;
using VistaControl.Scripting.Generator;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace VistaControl.Scripting.Controls
{
    /// <summary>
    /// Interation logic for FormulaEditor.xaml
    /// </summary>
    public partial class FormulaEditor : UserControl
    {
        #region Public / Private Constants

        /// <summary>
        /// Defines the path used to store the language definition file as an embedded resource.
        /// </summary>
        public const string DefinitionPath = "VistaControl.Scripting.";

        #endregion

        #region Private Member declarations......................................


        /// <summary>
        /// Starts as a new empty ScriptFile, so saving before any file is opened writes a file
        /// built only from the boxes; opening a file replaces it through the ScriptFile property.
        /// </summary>
        ScriptFile scriptFile = new ScriptFile();

        Template codeTemplate = null;

        /// <summary>
        /// The Project Assembly object which contains all refrences for this formular language
        /// </summary>
        IProjectAssembly projectAssembly;

        #endregion

        #region Constructor......................................................

        /// <summary>
        /// Wires the editor and generator events and sets the C# wrapper around the formula. It
        /// starts loading assembly references on a background thread, so the constructor does not
        /// wait for them.
        /// </summary>
        public FormulaEditor()
        {
            this.InitializeComponent();

            codeEditor.Text = "";

            this.Loaded += new RoutedEventHandler(FormularEditor_Loaded);
            this.Unloaded += new RoutedEventHandler(FormularEditor_Unloaded);

            ctrlGenerator.btnAdd.Click += BtnAdd_Click;
            // The Generator also looks up its enclosing FormulaEditor when it loads; setting the
            // field here gives it the editor before that happens.
            ctrlGenerator.formulaEditor = this;


            codeTemplate = VistaControl.Scripting.Template.ByName("Document");

            codeEditor.DocumentTextChanged += CodeEditor_DocumentTextChanged;

            // The header and footer are attached to the document around the editable text, so
            // codeEditor.Text and the Formula property hold only the statements placed inside
            // Main.
            codeEditor.Document.SetHeaderAndFooterText(
            @"
using System;
using System.IO;
using VistaControl.Documents;
using VistaControl.Documents.Document;

public class main
{
    VistaControl.Documents.Document Main(VistaControl.Documents.Document input)
    {
        output = input;
",
            @"
    }
}
");

            projectAssembly = new ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpProjectAssembly("SampleBrowser");


            // DoWork runs on a thread-pool thread, so references may still be being added after
            // the control is shown.
            BackgroundWorker dotNetInitWorker = new BackgroundWorker();
            dotNetInitWorker.DoWork += new DoWorkEventHandler(DotNetProjectAssemblyReferenceLoader);
            dotNetInitWorker.RunWorkerAsync();

        }

        /// <summary>
        /// Resolves the syntax language definitions embedded resource to an ActiproSoftware.Text.ISyntaxLanguage object.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static ActiproSoftware.Text.ISyntaxLanguage LoadLanguageDefinitionFromResourceStream(string filename)
        {
            // Compose the embedded resource path...
            string embeddedResourceFilePath = DefinitionPath + filename;

            // Use the ManifestResourceStream to open the embedded resource...
            using (Stream managedStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedResourceFilePath))
            {
                // Validate...
                if (managedStream != null)
                {
                    // Use the ActiproSoftware.Text.Implementation.SyntaxLanguageDefinitionSerializer class to load the language definition from the stream...
                    SyntaxLanguageDefinitionSerializer serializer = new SyntaxLanguageDefinitionSerializer();
                    // For a filename such as "X.langdef" the resource looked up is
                    // "VistaControl.Scripting.X.langdef"; a name with no matching embedded
                    // resource gives a null stream and falls through to plain text.
                    return serializer.LoadFromStream(managedStream);
                }

                // Otherwise, return the plain text language...
                return SyntaxLanguage.PlainText;
            }
        }

        #endregion

        /// <summary>
        /// Runs on the background worker started by the constructor, adding the core library first
        /// and then each named assembly in turn.
        /// </summary>
        private void DotNetProjectAssemblyReferenceLoader(object sender, DoWorkEventArgs e)
        {
            projectAssembly.AssemblyReferences.AddMsCorLib();
            projectAssembly.AssemblyReferences.Add("System");
            projectAssembly.AssemblyReferences.Add("System.IO");
            projectAssembly.AssemblyReferences.Add("System.Core");
            projectAssembly.AssemblyReferences.Add("System.Xml");
            projectAssembly.AssemblyReferences.Add("System.Math");
            projectAssembly.AssemblyReferences.Add("VistaControl.Document");
        }

        /// <summary>
        /// Listeners receive the opened file's path as the sender and no event arguments.
        /// </summary>
        public event RoutedEventHandler OnFileOpened;

        /// <summary>
        /// Setting this replaces the held file and copies its name, description and script into the
        /// boxes. Getting it returns the held object, whose fields are refreshed from the boxes
        /// only when the user saves.
        /// </summary>
        public ScriptFile ScriptFile
        {
            get { return scriptFile; }
            set
            {
                scriptFile = value;
                Name = this.scriptFile.Name;
                Description = this.scriptFile.Description;

                Formula = this.scriptFile.Script;
            }
        }

        /// <summary>
        /// Through a FormulaEditor reference this member reads and writes the name text box, not
        /// the element name inherited from FrameworkElement.
        /// </summary>
        public string Name
        {
            get { return ctrlName.Text; }
            set { ctrlName.Text = value; }
        }

        public string Description
        {
            get { return ctrlDescription.Text; }
            set { ctrlDescription.Text = value; }
        }

        /// <summary>
        /// Holds the formula text
        /// </summary>
        public string Formula
        {
            // The text excludes the header and footer set in the constructor.
            get { return codeEditor.Text; }
            set { codeEditor.Text = value; }
        }

        void FormularEditor_Loaded(object sender, RoutedEventArgs e)
        {
            

        }

        private void CodeEditor_DocumentTextChanged(object sender, EditorSnapshotChangedEventArgs e)
        {
        }

        void FormularEditor_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #region Events

        private void btnOpen_Click(object sender, ExecuteRoutedEventArgs e)
        {
            // The dialog returns every chosen path, or null on cancel; only the first path is
            // used, and nothing changes when loading returns null.
            string[] fileName = Dialogs.OpenFileDialog("Script-File|*.vc_script", null, false);
            if (fileName != null)
                if (fileName.Length > 0)
                {
                    // This local hides the field of the same name; the property setter in the next
                    // step is what stores it and refreshes the boxes.
                    ScriptFile scriptFile = ScriptFile.LoadFromFile(fileName[0]);
                    if (scriptFile != null)
                    {
                        ScriptFile = scriptFile;

                        Global.RecentFiles.SetActive(fileName[0]);

                        if (OnFileOpened != null)
                            OnFileOpened(fileName[0], null);
                    }

                }
        }

        private void btnSave_Click(object sender, ExecuteRoutedEventArgs e)
        {
            // A cancelled dialog gives null, so nothing is written.
            string filename = Dialogs.SaveFileDialogWithFilter("Script-File|*.vc_script", null);
            if (!String.IsNullOrEmpty(filename))
            {
                // The boxes are copied into the held file before writing, so the saved file
                // reflects the current edits even when no file was opened first.
                scriptFile.Name = this.Name;
                scriptFile.Description = this.Description;
                scriptFile.Script = this.Formula;

                scriptFile.SaveToFile(filename);

                Global.RecentFiles.SetActive(filename);


            }
        }

        #endregion

        #region Generator

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            string line = ctrlGenerator.GetFunctionLine();

            // GetFunctionLine returns null when no function is selected, when the input variable
            // is empty, or when the function name has no parameter list; nothing is inserted then.
            if (line != null)
            {
                TextPosition caret = codeEditor.Caret.Position;
                // Moving the caret to column 0 puts the generated line before any text already on
                // that line; because the line ends in CRLF, that text moves down to the next line.
                codeEditor.Caret.Position = new TextPosition(caret.Line, 0);
                codeEditor.ActiveView.InsertSurroundingText(line, "");
            }
        }


        #endregion
    }

    public class Dialogs
    {

        public static string[] OpenFileDialog(string filter, string initialDirectory, bool multiselect = false)
        {
            //check if initial directory exists!
            if (!Directory.Exists(initialDirectory))
            {
                initialDirectory = null;
            }
            // An "All Files" entry is appended to every filter, so "Script-File|*.vc_script"
            // becomes "Script-File|*.vc_script|All Files|*.*".
            filter = filter + "|All Files|*.*";

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog()
            { Title = "Select filename", Filter = filter, InitialDirectory = initialDirectory, Multiselect = multiselect };

            // ShowDialog returns a nullable bool; true means the user confirmed a choice.
            if ((bool)dlg.ShowDialog())
            {
                // FileNames holds one entry unless multiselect was requested.
                return dlg.FileNames;
            }

            return null;
        }

        /// <summary>
        /// Uses the same folder and filter handling as OpenFileDialog, but returns a single path,
        /// or null when the user cancels.
        /// </summary>
        public static string SaveFileDialogWithFilter(string filter, string initialDirectory)
        {
            //check if initial directory exists!
            if (!Directory.Exists(initialDirectory))
            {
                initialDirectory = null;
            }
            filter = filter + "|All Files|*.*";
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog()
            {
                Title = "Select filename",
                Filter = filter,
                InitialDirectory = initialDirectory
            };

            if ((bool)dlg.ShowDialog())
            {
                return dlg.FileName;
            }

            return null;
        }
    }

    public partial class Generator : UserControl
    {
        /// <summary>
        /// Remembered by UnitChanged, so wavelength controls created later can be given the laser
        /// wavelength and unit.
        /// </summary>
        PeldaRa.Hardware.Setup.Setup selectedSetup = null;
        PeldaRa.Library.Math.Unit selectedUnit;

        /// <summary>
        /// Set either by the FormulaEditor constructor or by the parent search on load; its editor
        /// text is read to list the declared variables.
        /// </summary>
        internal FormulaEditor formulaEditor = null;

        public Generator()
        {
            InitializeComponent();

            ctrlFunctionSelection.SelectionChanged += CtrlFunctionSelection_SelectionChanged;
            this.Loaded += Generator_Loaded;
        }

        private void Generator_Loaded(object sender, RoutedEventArgs e)
        {
            // The search matches the exact type only, so if nothing matches, the field keeps the
            // value the constructor gave it.
            object parent = SearchParentTypeFromControl(this, typeof(FormulaEditor));
            if (parent != null)
                formulaEditor = (FormulaEditor)parent;

            // Clearing first keeps the list from filling with duplicates if Loaded fires again.
            ctrlFunctionSelection.Items.Clear();
            foreach (VistaControl.Scripting.Generator.Function function in VistaControl.Scripting.Generator.Function.PossibleFunctions)
            {
                // Tag carries the Function object that SelectionChanged and GetFunctionLine read
                // back.
                ComboBoxItem newItem = new ComboBoxItem()
                {
                    Content = function.Name,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    ToolTip = function.Description,
                    Tag = function
                };
                ctrlFunctionSelection.Items.Add(newItem);
            }
        }

        /// <summary>
        /// Stores the setup and unit for controls created later, and pushes both into every
        /// wavelength parameter control already shown.
        /// </summary>
        public void UnitChanged(PeldaRa.Hardware.Setup.Setup setup, PeldaRa.Library.Math.Unit unit)
        {
            selectedSetup = setup;
            selectedUnit = unit;


            //Update all params if nessesary
            foreach (Control control in ctrlParameters.Children)
            {
                if (control is ParamTypeWavelength)
                {
                    (control as ParamTypeWavelength).ctrlValue.Laserwave = setup.LaserWavelength;
                    (control as ParamTypeWavelength).ctrlValue.Unit = unit;
                }
            }
        }

        private void CtrlFunctionSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Deselection alone raises the event with no added items, so the existing parameter
            // controls stay in place.
            if (e.AddedItems.Count <=0) return;

            ctrlParameters.Children.Clear();

            ComboBoxItem selectedItem = e.AddedItems[0] as ComboBoxItem;
            if (selectedItem == null) return;

            Function function = selectedItem.Tag as Function;
            if (function == null) return;


            // Variables are read from the editor text at the moment the function is chosen; later
            // edits show up only after another selection.
            List<string> vars = GetVars(formulaEditor.codeEditor.Text);

            //Fill input vars
            stackVarInput.Visibility = (function.InputVariable != null) && (function.InputVariable.isAvailable) ? Visibility.Visible : Visibility.Collapsed;
            ctrlVarInput.Items.Clear();
            // The first choice is always "input", ahead of the declared variables; the output list
            // likewise starts with "output".
            ctrlVarInput.Items.Add("input");
            foreach (string s in vars)
            {
                ctrlVarInput.Items.Add(s);
            }

            //Fill output vars
            stackVarOutput.Visibility = (function.OutputVariable != null) && (function.OutputVariable.isAvailable) ? Visibility.Visible : Visibility.Collapsed;
            ctrlVarOutput.Items.Clear();
            ctrlVarOutput.Items.Add("output");
            foreach (string s in vars)
            {
                ctrlVarOutput.Items.Add(s);
            }


            //Parameter
            foreach (Parameter param in function.Parameters)
            {
                // Controls are added in the order of function.Parameters, and GetFunctionLine
                // reads them back in that order to form the argument list. A parameter type with
                // no case here adds no control and so gets no argument.
                switch (param.Type)
                {
                    case eParameterType.Filename:
                        ParamTypeFilename ctrlFilename = new ParamTypeFilename()
                        {
                            Text = param.Name,
                            ToolTip = param.Description,
                        };
                        ctrlParameters.Children.Add(ctrlFilename);
                        break;
                    case eParameterType.String:
                        ParamTypeString ctrlString = new ParamTypeString()
                        {
                            Text = param.Name,
                            ToolTip = param.Description,
                        };
                        ctrlParameters.Children.Add(ctrlString);
                        break;                        
                    case eParameterType.Variable:
                        ParamTypeVariable ctrlVariable = new ParamTypeVariable()
                        {
                            Items = GetVars(formulaEditor.codeEditor.Text),
                            Text = param.Name,
                            ToolTip = param.Description,
                        };
                        ctrlParameters.Children.Add(ctrlVariable);
                        break;
                    case eParameterType.IntegerValue:
                        ParamTypeInteger ctrlInteger = new ParamTypeInteger()
                        {
                            Text = param.Name,
                            ToolTip = param.Description,
                        };
                        // The numeric input is limited to the parameter's own minimum and maximum;
                        // the double case below does the same.
                        ctrlInteger.ctrlValue.Minimum = param.minInteger;
                        ctrlInteger.ctrlValue.Maximum = param.maxInteger;
                        ctrlParameters.Children.Add(ctrlInteger);
                        break;
                    case eParameterType.DoubleValue:
                        ParamTypeDouble ctrlDouble = new ParamTypeDouble()
                        {
                            Text = param.Name,
                            ToolTip = param.Description
                        };
                        ctrlDouble.ctrlValue.Minimum = param.minDouble; 
                        ctrlDouble.ctrlValue.Maximum = param.maxDouble;
                        ctrlParameters.Children.Add(ctrlDouble);
                        break;
                    case eParameterType.Wavelength:
                        ParamTypeWavelength ctrlWL = new ParamTypeWavelength()
                        {
                            Text = param.Name,
                            ToolTip = param.Description
                        };
                        // The laser wavelength and unit are set here when a setup is known, and
                        // otherwise by UnitChanged once one is chosen.
                        if (selectedSetup != null)
                        {
                            
                            ctrlWL.ctrlValue.Laserwave = selectedSetup.LaserWavelength;
                            ctrlWL.ctrlValue.Unit = selectedUnit;
                            // A new wavelength control starts at 0 once a setup is known.
                            ctrlWL.ctrlValue.Value = 0;
                        }
                        ctrlParameters.Children.Add(ctrlWL);
                        break;
                }

            }


        }

        /// <summary>
        /// Builds "[var ]out = in.Name(args)" plus CRLF from the current selections. For example,
        /// function name "Smooth(count)", output "y" not yet declared, input "input" and an integer
        /// control holding 5 give "var y = input.Smooth(5)" followed by CRLF.
        /// </summary>
        public string GetFunctionLine()
        {
            ComboBoxItem selectedItem = ctrlFunctionSelection.SelectedItem as ComboBoxItem;
            if (selectedItem == null) return null;

            Function function = selectedItem.Tag as Function;
            if (function == null) return null;


            string line = "";
            
            List<string> vars = GetVars(formulaEditor.codeEditor.Text);


            // Set output value
            if (function.OutputVariable != null && function.OutputVariable.isAvailable)
            {
                string outputVar = ctrlVarOutput.Text;
                // "var " is added only when the output name is not already declared, so choosing
                // an existing variable reassigns it.
                if (!vars.Contains(outputVar))
                    line += "var ";

                line += outputVar + " = ";
            }

            //Generate
            if (function.InputVariable != null && function.InputVariable.isAvailable)
            {
                // Input value
                string inputVar = ctrlVarInput.Text;
                // An empty input choice yields no line at all.
                if (String.IsNullOrEmpty(inputVar)) return null; //Input not found
                line += inputVar + ".";
            }

            // Check Function Name with paramter list
            string[] names = function.Name.Split(new Char[] { '(', ')' });
            // Splitting on '(' and ')' gives three pieces for a name with one bracket pair, such
            // as "Smooth(count)", which gives "Smooth", "count" and "". A name without brackets
            // gives one piece and yields null.
            if (names.Length == 3)
            {
                //Insert function without brakets
                line += names[0];
                line += "(";
                // Arguments follow the order of the parameter controls.
                for (int i = 0; i < ctrlParameters.Children.Count; i++)
                {
                    // A separator goes before every argument but the first.
                    if (i > 0)
                        line += ", ";

                    // Each value is appended as its text form, with no quoting added here.
                    Control control = ctrlParameters.Children[i] as Control;
                    if (control is ParamTypeFilename)
                    {
                        line += (control as ParamTypeFilename).Value;
                    }
                    else if (control is ParamTypeInteger)
                    {
                        line += (control as ParamTypeInteger).Value;
                    }
                    else if (control is ParamTypeDouble)
                    {
                        line += (control as ParamTypeDouble).Value;
                    }
                    else if (control is ParamTypeWavelength)
                    {
                        line += (control as ParamTypeWavelength).Value;
                    }
                    else if (control is ParamTypeString)
                    {
                        line += (control as ParamTypeString).Value;
                    }
                    else if (control is ParamTypeVariable)
                    {
                        line += (control as ParamTypeVariable).Value;
                    }
                }

                line += ")\r\n";

                return line;

            }
            else
                return null;
        }

        /// <summary>
        /// Get the variables from code document
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public List<string> GetVars(string code)
        {
            // Finds names declared with "var " at the start of a line, after leading spaces only.
            // Names keep their case. For example "  var Sum=a+b" gives "Sum". Lines are split
            // only on CR or CRLF, so text using bare LF counts as one line.
            List<string> vars = new List<string>();

            code = code.Replace("\r\n", "\r");
            string[] lines = code.Split('\r');
            foreach(string line in lines)
            {
                string lower = line.TrimStart(' ').ToLower();
                bool isVariableDeclaration = lower.StartsWith("var ");
                if (isVariableDeclaration)
                {
                    //find var name
                    string[] splits = line.TrimStart(' ').Split(new char[] { ' ', '=' });
                    if (splits.Length >= 2)
                    {
                        vars.Add(splits[1]);
                    }
                }
            }
            return vars;
        }
        /// <summary>
        /// Search a specific parent of the control as the specified type
        /// </summary>
        /// <param name="control"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Object SearchParentTypeFromControl(FrameworkElement control, Type type)
        {
            object returnElement = null;
            FrameworkElement current = control;
            //iterate through the parents of the control
            //until you find one of the specified type
            //or you arrive at a null parent
            do
            {
                // Walks the logical Parent chain, casting each parent to FrameworkElement; the
                // control itself is never tested, since the first step moves to its parent.
                current = (FrameworkElement)(current.Parent);
                if ((current != null))
                {
                    // The type comparison is exact, so an ancestor of a derived type does not
                    // match.
                    if ((current.GetType() == type))
                        returnElement = current;
                }
                if ((returnElement != null))
                {
                    break;
                }
            }
            while (!(current == null));
            // Returns the nearest matching ancestor, or null once the root is passed.
            return returnElement;
        }

    }

    public partial class ListBoxItemFormula : UserControl
    {

        /// <summary>
        /// Stores a path alongside the displayed text, for the code that fills the list to read
        /// back.
        /// </summary>
        public string Filename = "";

        public ListBoxItemFormula()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with the item itself as sender and null arguments, so the owner can tell which
        /// entry to remove.
        /// </summary>
        public event RoutedEventHandler OnDeleteItem;

        public string Text
        {
            get { return ctrlText.Text; }
            set { ctrlText.Text = value; }
        }

        private void imageDelete_Click(object sender, ExecuteRoutedEventArgs e)
        {
            if (OnDeleteItem != null)
                OnDeleteItem(this, null);
        }
    }
}
