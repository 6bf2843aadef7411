/*
 * WPF panel that connects curve fitting to a document window, using docWindow, which must be set
 * before Loaded fires or nothing is hooked. Loading reads the settings, copies the cursor position
 * and subscribes to view and parent-window events. Unloading sets the spectra alpha back to 255,
 * redraws and saves the settings. The calculate button runs Calc and then UpdateDocumentsView on
 * the element named control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;
using System.ComponentModel;


namespace PeldaRa.Math.CurveFitting
{
  /// <summary>
  /// Interaction logic for Control.xaml
  /// </summary>
  public partial class Control : UserControl
  {
    internal PeldaRa.Document.Document document = null;
    internal IDocumentControl docWindow = null;

    internal Point3D cursorPosition = new Point3D();

    public Control()
    {
      InitializeComponent();

      // Skipping the hooks in the designer keeps settings from being loaded or saved at design
      // time.
      if (DesignerProperties.GetIsInDesignMode(this) == false)
      {
        Loaded += Control_Loaded;
        Unloaded += Control_Unloaded;
      }
    }

    private void Control_Unloaded(object sender, RoutedEventArgs e)
    {
      DocumentControl docControl = docWindow as DocumentControl;
      if (docControl != null)
      {
        // The alpha is set only when a document is present, but the redraw below runs in either
        // case.
        if (docControl.Document != null)
          docControl.Document.SpectraAlpha = 255;

        docControl.Update(true);
      }

      Global.SaveSettings();
    }

    private void Control_Loaded(object sender, RoutedEventArgs e)
    {
      Global.LoadSettings();

      DocumentControl docControl = docWindow as DocumentControl;
      if (docControl != null)
      {
        // The cursor position is taken once at load and is not refreshed by the empty view-change
        // handler.
        cursorPosition = docControl.CursorPosition;
        docControl.DocumentViewChanged += docControl_DocumentViewChanged;
        DocumentWindow window = docControl.Parent as DocumentWindow;
        if (window != null)
          window.Unloaded += parent_Unloaded;
      }
    }

    private void docControl_DocumentViewChanged(DocumentControl sender, PeldaRa.Controls.Document.Views.ViewBase view)
    {
    }

    private void parent_Unloaded(object sender, RoutedEventArgs e)
    {
    }

    private void buttonCalc_Click(object sender, RoutedEventArgs e)
    {
      control.Calc();
      control.UpdateDocumentsView();
    }
  }
}
