/*
 * Edits the mirror type of a GeneralObject through a three-entry list. Initialize maps the three
 * mirror kinds to indices 0 to 2. Accepting maps the index back, disconnects the object,
 * re-initialises it and rebuilds its connector list, then saves the hardware.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Designer.Objects;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.General
{
  /// <summary>
  /// Interaktionslogik für SettingsControlMirror.xaml
  /// </summary>
  public partial class SettingsControlMirror : UserControl
  {
    private GeneralObject generalObject = null;

    public SettingsControlMirror()
    {
      InitializeComponent();
    }

    public void Initialize(Designer.DesignerItem designerItem)
    {
      // An item that is not a GeneralObject yields null, and both methods then do nothing.
      generalObject = designerItem as GeneralObject;
      if (generalObject != null)
      {
        // Any other mirror type leaves the list selection as it was.
        switch (generalObject.GeneralMirrorType)
        {
          case GeneralMirrorType.Mirror_1in2Out:
            ctrlType.SelectedIndex = 0;
            break;
          case GeneralMirrorType.Mirror_2in1Out:
            ctrlType.SelectedIndex = 1;
            break;
          case GeneralMirrorType.Mirror_2in2Out:
            ctrlType.SelectedIndex = 2;
            break;
        }
      }
    }

    private void OnAcceptChanges(object sender, RoutedEventArgs e)
    {
      if (generalObject != null)
      {
        // With no selection (index -1), the type stays unchanged, but the object is still
        // disconnected and rebuilt below.
        switch (ctrlType.SelectedIndex)
        {
          case 0:
            generalObject.GeneralMirrorType = GeneralMirrorType.Mirror_1in2Out;
            break;
          case 1:
            generalObject.GeneralMirrorType = GeneralMirrorType.Mirror_2in1Out;
            break;
          case 2:
            generalObject.GeneralMirrorType = GeneralMirrorType.Mirror_2in2Out;
            break;
        }

        // Existing connections are dropped before Init and CreateConnectorList build the
        // connectors again for the chosen type.
        generalObject.Disconnect();
        generalObject.Init();
        generalObject.CreateConnectorList();

        PeldaRa.Hardware.Hardware.SaveHardware();
      }
    }
  }
}
