/*
 * Edits a motor whose Settings.Type selects one of two modes: a numeric linear value, or a choice
 * among named segments. Init hides the panel of the other mode and restores Position1 into the
 * visible one. AcceptChanges switches on the same type, so it writes from the control that Init
 * left visible. In Linear mode Position1 goes to both the parameter and the designer item. In
 * Segments mode only the parameter receives the selected segment's text.
 */
namespace PeldaRa.PlugIns.Settings.SystemSetup.Controls.PowerBoard
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  using PeldaRa.Designer;
  using PeldaRa.Designer.Objects;
  using PeldaRa.Hardware.Setup;
  using PeldaRa.Library.Tools;
  using PeldaRa.Resources;

  /// <summary>
  /// Controll for a PowerBoardMotor
  /// </summary>
  public partial class ND_Linear : UserControl
  {
    /// <summary>
    /// SetupObject
    /// </summary>
    public PeldaRa.Hardware.Setup.Object SetupObject = null;

    /// <summary>
    /// Motor
    /// </summary>
    public BRARARIO.Hardware.PowerBoard.Devices.MotorND_Linear Motor;

    /// <summary>
    /// SetValueDuringSetup
    /// </summary>
    public Parameter paramSetValue;

    #region Private Fields

    /// <summary>
    /// Holds HardwareID, the key AcceptChanges uses to find the designer item.
    /// </summary>
    private Parameter paramID;
    private Parameter paramPos1;
    private Parameter paramPos2;

    #endregion Private Fields

    //============================================================================================
    #region Public Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public ND_Linear()
    {
      // InitializeComponent creates the named panels and controls that Init shows, hides and
      // fills.
      this.InitializeComponent();

      Style expanderStyle = Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ExpanderStyleKey) as Style;
      Style toolbarEmbeddedButtonBaseStyle = Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ToolBarEmbeddedButtonBaseStyleKey) as Style;

      //---------------------------------------------------------------------------------------
      this.SetResourceReference(UserControl.BackgroundProperty, ActiproSoftware.Windows.Themes.AssetResourceKeys.ControlBackgroundNormalBrushKey);

      Brush expanderBrush = Application.Current.FindResource(ActiproSoftware.Windows.Themes.AssetResourceKeys.ExpanderHeaderForegroundNormalBrushKey) as Brush;
      Brush brushOpenLoop = new SolidColorBrush(Color.FromRgb(0, 102, 204));
    }

    //============================================================================================
    /// <summary>
    /// Init
    /// </summary>
    /// <param name="motor"></param>
    /// <param name="setupObject"></param>
    public void Init(BRARARIO.Hardware.PowerBoard.Devices.MotorND_Linear motor, PeldaRa.Hardware.Setup.Object setupObject)
    {
      // AcceptChanges reads Motor.Settings.Type from this field to pick its branch, so Init must
      // have run.
      Motor = motor;
      this.SetupObject = setupObject;
      try
      {
        ctrlName.Text = motor.Name;

        paramID = setupObject.GetParameter("HardwareID");
        paramSetValue = setupObject.GetParameter("SetPositionDuringSetup");
        paramPos1 = setupObject.GetParameter("Position1");
        paramPos2 = setupObject.GetParameter("Position2");

        // Only "True" or "False" is understood. Other text leaves the box unchecked, and the
        // position is still restored.
        bool setValue;
        ctrlSetPositionDuringSetup.IsChecked = bool.TryParse(paramSetValue.Value, out setValue) && setValue;

        // When the Position1 parameter is null, neither panel is hidden and no value is restored.
        if (paramPos1 != null)
        {
          // A type other than Linear or Segments matches no case, so both panels stay visible.
          switch (motor.Settings.Type)
          {
            case BRARARIO.Hardware.PowerBoard.Devices.MotorND_LinearType.Linear:
              stackSegments.Visibility = Visibility.Collapsed;
              // The linear value is kept as a double with no rounding, unlike the integer fields
              // of the alignment editor.
              ctrlLinearValue.Value = XML.StringToDouble(paramPos1.Value);
              break;
            case BRARARIO.Hardware.PowerBoard.Devices.MotorND_LinearType.Segments:
              stackLinear.Visibility = Visibility.Collapsed;
              // No items are added in this method. The loop searches the entries the combo box
              // already holds.
              for (int i = 0; i < ctrlSegmentsValue.Items.Count; i++)
              {
                ComboBoxItem item = ctrlSegmentsValue.Items[i] as ComboBoxItem;
                // The comparison is an exact, case-sensitive string match. With no match the
                // selection is left as it was. The loop does not stop at a match, so if the
                // entries at indexes 1 and 3 both match, index 3 is selected.
                if ((item.Content as string) == paramPos1.Value)
                {
                  ctrlSegmentsValue.SelectedIndex = i;
                }
              }
              break;
          }
        }
      }
      catch (Exception ex)
      {
      }
    }

    //============================================================================================
    /// <summary>
    /// Übernehme alle Veränderungen
    /// </summary>
    public void AcceptChanges()
    {
      try
      {
        // If no designer item has this ID, nothing is written, not even the check box value.
        DesignerItem item = Settings.Global.SystemSetup.mainControl.designer.DesignerItemByID(paramID.Value);
        if (item == null)
          return;
        PowerBoardMotorObject pb = item as PowerBoardMotorObject;

        // "True" or "False" written here is what bool.TryParse in Init reads back.
        paramSetValue.Value = ((bool)ctrlSetPositionDuringSetup.IsChecked).ToString();
        pb.PositionIsValid = (bool)ctrlSetPositionDuringSetup.IsChecked;

        // This switches on the same type as Init, so the value is read from the control that was
        // visible.
        switch (Motor.Settings.Type)
        {
          case BRARARIO.Hardware.PowerBoard.Devices.MotorND_LinearType.Linear:
            // The Linear value goes to the parameter as text and to the designer item as a number.
            paramPos1.Value = XML.DoubleToString(ctrlLinearValue.Value, false);
            pb.Position1 = ctrlLinearValue.Value;
            break;
          case BRARARIO.Hardware.PowerBoard.Devices.MotorND_LinearType.Segments:
            // In this branch the segment's text is stored as it is shown, which is the form Init
            // compares against. pb.Position1 is not set here. With no selection, SelectedItem is
            // null, the access throws, and the catch ends the method after PositionIsValid has
            // already been written.
            paramPos1.Value = (ctrlSegmentsValue.SelectedItem as ComboBoxItem).Content as string;
            break;
        }
      }
      catch (Exception ex)
      {
      }
    }

    #endregion Public Constructors
  }
}
