/*
 * Provides the WPF options panel for the text export. Init copies the stored TXT settings from
 * Global.Settings into the controls, Exit copies the controls back and saves them, and Export runs
 * the horizontal or vertical exporter on the first document. The exporters read only
 * Global.Settings, so Export calls Exit before writing, and the Unloaded handler calls Exit again
 * so edits survive when the panel closes. The frame box is parsed as comma-separated items, each a
 * single number or a from-to range, by CheckSubString and AddSubStringValues. Its text-changed
 * handler only colours invalid input red instead of rejecting it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.ImExport.TXT_Export
{
  public partial class ControlExport_TXT : PlugInBaseExportControl
  {
    #region Variables and Properties - Private

    /// <summary>
    /// Frame numbers expanded from the selection text by GenerateValueList; it is cleared and
    /// refilled on each call.
    /// </summary>
    List<int> listFrames = new List<int>();

    #endregion

    #region Variables and Properties - Public

    /// <summary>
    /// Null when Init receives no document file, which disables the panel and makes Export return
    /// false.
    /// </summary>
    public DocumentFile docFile = null;
    public IDocumentControl docWindow = null;

    #endregion

    #region Constructor

    public ControlExport_TXT()
    {
      this.InitializeComponent();
      this.Unloaded += new RoutedEventHandler(ControlExport_Unloaded);
    }

    #endregion

    #region Methods for PlugInBaseExport

    public override bool Init(DocumentFile file)
    {
      this.docFile = file;

      //Load Settings
      Global.LoadSettings();

      // Indexes 0, 1 and 2 match the order Exit writes back: all frames, single frame, frame
      // selection. Any other stored value leaves the radio buttons as the XAML sets them.
      switch (Global.Settings.TXT.SaveModeIndex)
      {
        case 0: ctrlAllFrames.IsChecked = true; break;
        case 1: ctrlSingleFrame.IsChecked = true; break;
        case 2: ctrlFramesSelection.IsChecked = true; break;
      }

      ctrlSelectedFrames.Text               = Global.Settings.TXT.SelectedFrames;
      ctrlWriteAdditionalData.IsChecked     = Global.Settings.TXT.WriteFrameData;
      ctrlValueFormat.SelectedIndex         = (int)Global.Settings.TXT.ValueFormat;
      ctrlFileExtension.Text                = Global.Settings.TXT.FileExtension;

      switch (Global.Settings.TXT.FileOptions)
      {
        case eFileOptions.OneFileForAllFrames: ctrlFileOneForAllFrames.IsChecked = true; break;
        case eFileOptions.OneFilePerFrame: ctrlFileOnePerFrame.IsChecked = true; break;
      }

      switch (Global.Settings.TXT.Orientation)
      {
        case eOrientation.Horizontal: ctrlOrientationHorizontal.IsChecked = true; break;
        case eOrientation.Vertical : ctrlOrientationVertical.IsChecked = true; break;
      }

      // The combo text is set to the enum name, so the stored value selects the item whose text
      // equals that name.
      ctrlCharactersSeparator.Text          = Global.Settings.TXT.SeparatorCharacter.ToString();
      ctrlCharactersNewLine.Text            = Global.Settings.TXT.NewLineCharacter.ToString();
      ctrlCharactersDecimal.Text            = Global.Settings.TXT.DecimalCharacter;

      ctrlReportWriteHardware.IsChecked     = Global.Settings.TXT.ReportWriteHardware;
      ctrlReportMode.SelectedIndex          = Global.Settings.TXT.ReportIndex;
      ctrlReportText.Text                   = Global.Settings.TXT.ReportText;
      ctrlReportFromFile.IsChecked          = Global.Settings.TXT.EmbedFromFile;

      // Without a document file only an all-frames export is offered, so that choice is forced and
      // the whole option stack is disabled.
      if (this.docFile == null)
      {
        //Only single file selected
        ctrlAllFrames.IsChecked = true;

        //Set some controls disabled
        stackMain.IsEnabled = false;
      }

      return true;
    }

    public override bool Exit()
    {
      //Settings
      if (ctrlAllFrames.IsChecked == true) Global.Settings.TXT.SaveModeIndex = 0;
      else if (ctrlSingleFrame.IsChecked == true) Global.Settings.TXT.SaveModeIndex = 1;
      else Global.Settings.TXT.SaveModeIndex = 2;
      
      Global.Settings.TXT.SelectedFrames      = ctrlSelectedFrames.Text;
      Global.Settings.TXT.WriteFrameData      = (bool)ctrlWriteAdditionalData.IsChecked;
      Global.Settings.TXT.ValueFormat         = (eValueFormat)ctrlValueFormat.SelectedIndex;
      Global.Settings.TXT.FileExtension       = ctrlFileExtension.Text;
      
      if ((bool)ctrlFileOneForAllFrames.IsChecked) Global.Settings.TXT.FileOptions = eFileOptions.OneFileForAllFrames;
      else Global.Settings.TXT.FileOptions = eFileOptions.OneFilePerFrame;
      
      if ((bool)ctrlOrientationHorizontal.IsChecked) Global.Settings.TXT.Orientation = eOrientation.Horizontal;
      else Global.Settings.TXT.Orientation = eOrientation.Vertical;

      // SelectedIndex is mapped to the enum value at the same position in Enum.GetValues, which
      // lists values in ascending order, so the combo items must follow that order; an index of -1
      // makes GetValue throw.
      Array values = Enum.GetValues(typeof(eSeparator));

      Global.Settings.TXT.SeparatorCharacter  = (eSeparator)values.GetValue(ctrlCharactersSeparator.SelectedIndex);

      values = Enum.GetValues(typeof(eNewLine));

      Global.Settings.TXT.NewLineCharacter    = (eNewLine)values.GetValue(ctrlCharactersNewLine.SelectedIndex);
      Global.Settings.TXT.DecimalCharacter    = ctrlCharactersDecimal.Text;

      Global.Settings.TXT.ReportIndex         = ctrlReportMode.SelectedIndex;
      Global.Settings.TXT.ReportText          = ctrlReportText.Text;
      Global.Settings.TXT.ReportWriteHardware = (bool)ctrlReportWriteHardware.IsChecked;
      Global.Settings.TXT.EmbedFromFile       = (bool)ctrlReportFromFile.IsChecked;
      
      // Writes the collected settings out, so the next Init and the plugin's own Export read them.
      Global.SaveSettings();

      return true;
    }

    public override bool Export(string filename)
    {
      // Returns false for an unusable name or when Init got no document file.
      if (!Library.Tools.File.IsValidFilename(filename) || docFile == null) return false;

      // The overwrite check uses the name with '.txt' swapped for the configured extension. For
      // example, 'a.txt' with extension 'dat' is checked as 'a.dat', the name the exporter writes.
      string f = filename.Replace(".txt", "." + Global.Settings.TXT.FileExtension);
      // Declining the overwrite returns true, so the caller treats the export as done rather than
      // failed.
      if (System.IO.File.Exists(f))
      {
        //File exists
        if (System.Windows.MessageBox.Show("The file '" + f + "' exists. Do you want to override it?", "File export", MessageBoxButton.YesNo) == MessageBoxResult.No) return true;
      }

      //Save Settings
      Exit();

      //Export
      if (Global.Settings.TXT.Orientation == eOrientation.Horizontal)
      {
        // Only the first document of the file is exported.
        ExportOrientationHorizontal o = new ExportOrientationHorizontal(this.docFile.Documents[0]);
        o.SaveFile(filename);
      }
      else
      {
        ExportOrientationVertical o = new ExportOrientationVertical(this.docFile.Documents[0]);
        o.SaveFile(filename);
      }

      return true;
    }

    #endregion

    #region GUI and other methods

    private bool CheckSubString(string text)
    {
      // Splitting on the hyphen gives one part for '3' and two for '2-5'. '1--3' gives three parts
      // and fails, and '-5' gives an empty first part that int.Parse rejects, so negative numbers
      // never pass.
      string[] subs = text.Split("-".ToCharArray());

      switch(subs.Length)
      {
        case 1:
          //single value
          int? v1 = GetIntValueFromSubString(subs[0]);

          if (!v1.HasValue) return false;

          break;

        case 2:
          //one hypen, custom range
          v1 = GetIntValueFromSubString(subs[0]);  

          if (!v1.HasValue) return false;

          int? v2 = GetIntValueFromSubString(subs[1]);

          if (!v2.HasValue) return false;
          break;

        // Only checks that each part parses; a range whose start is above its end still passes.
        default:
          return false;
      }

      return true;
    }

    private bool GenerateValueList()
    {
      listFrames.Clear();
      
      // An empty item, such as the one after a trailing comma in '1,2,', fails the check. The
      // whole list is then rejected, and listFrames keeps only the values added before that item.
      string[] items = ctrlSelectedFrames.Text.Split(",".ToCharArray());

      foreach(string item in items)
      {
        //add values to the list
        if (!AddSubStringValues(item, ref listFrames)) return false;
      }

      return true;
    }

    /// <summary>
    /// Validates with CheckSubString, then parses again to add the values. A range adds every
    /// number from start to end inclusive: '3-5' adds 3, 4 and 5, while '5-3' adds nothing yet
    /// still returns true.
    /// </summary>
    private bool AddSubStringValues(string text, ref List<int> list)
    {
      if (CheckSubString(text))
      {
        string[] subs = text.Split("-".ToCharArray());
        int? v = null;
        int? v2 = null;

        switch (subs.Length)
        {
          case 1:
            //single value
            v = GetIntValueFromSubString(subs[0]);

            if (!v.HasValue) return false;

            list.Add(v.Value);

            break;

          case 2:
            //one hypen, custom range
            v = GetIntValueFromSubString(subs[0]);
            v2 = GetIntValueFromSubString(subs[1]);

            if (!v.HasValue || !v2.HasValue) return false;

            for (int ce = v.Value; ce <= v2.Value; ce++) list.Add(ce);
            break;

          default:
            return false;
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Any parse failure, including empty, non-numeric or out-of-range text, becomes null instead
    /// of an exception.
    /// </summary>
    private int? GetIntValueFromSubString(string text)
    {
      try { return int.Parse(text); }
      catch { return null; }
    }

    /// <summary>
    /// Saves the panel state whenever the panel leaves the visual tree, so closing without
    /// exporting still keeps the edits.
    /// </summary>
    private void ControlExport_Unloaded(object sender, RoutedEventArgs e)
    {
      Exit();
    }

    private void ctrlSelectedFrames_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      char[] value = "0123456789-,".ToCharArray();

      // Blocks typed input only when it contains none of the digits, hyphen or comma. Whether the
      // result forms a valid list is judged afterwards in the text-changed handler.
      if (e.Text.Length == 0 || e.Text.IndexOfAny(value) < 0) e.Handled = true;
    }

    private void ctrlSelectedFrames_TextChanged(object sender, TextChangedEventArgs e)
    {
      string[] items = ctrlSelectedFrames.Text.Split(",".ToCharArray());

      foreach(string item in items)
      {
        if (!CheckSubString(item))
        {
          ctrlSelectedFrames.Foreground = System.Windows.Media.Brushes.Red;
          return;
        }
      }

      // Restores the normal colour by borrowing another control's foreground rather than using a
      // fixed brush.
      ctrlSelectedFrames.Foreground = ctrlAllFrames.Foreground;
    }

    public override void ExtensionIsChanged()
    {
      base.ExtensionIsChanged();
    }

    private void ctrlFileExtension_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Updates the extension on the static export registration, so it follows the typed text, and
      // then notifies the base class.
      TextFilePlugIn.plugin_export.Extension = this.ctrlFileExtension.Text;

      this.ExtensionIsChanged();
    }

    #endregion
  }
}
