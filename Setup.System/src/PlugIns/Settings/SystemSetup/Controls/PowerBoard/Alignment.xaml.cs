/*
 * Binds one motor's setup parameters to this editor. Init reads the HardwareID,
 * SetPositionDuringSetup, Position1 and Position2 parameters and fills the name, the check box and
 * two integer position fields. AcceptChanges writes the control values back to the parameters and
 * to the designer item whose ID matches HardwareID, so the saved setup and the diagram agree. Init
 * has to run first, because AcceptChanges reads the parameter fields that Init assigns.
 */
namespace PeldaRa.PlugIns.Settings.SystemSetup.Controls.PowerBoard
{
  using System;
  using System.Windows;
  using System.Windows.Controls;

  using PeldaRa.Designer;
  using PeldaRa.Designer.Objects;
  using PeldaRa.Hardware.Setup;
  using PeldaRa.Library.Tools;
  using PeldaRa.Resources;

  /// <summary>
  /// Controll for a PowerBoardMotor
  /// </summary>
  public partial class Alignment : UserControl
  {
    /// <summary>
    /// SetupObject
    /// </summary>
    public PeldaRa.Hardware.Setup.Object SetupObject = null;

    /// <summary>
    /// Motor
    /// </summary>
    public BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment Motor;

    /// <summary>
    /// SetValueDuringSetup
    /// </summary>
    public Parameter paramSetValue;

    #region Private Fields

    /// <summary>
    /// Holds the HardwareID parameter, whose value is the key AcceptChanges uses to find the
    /// designer item.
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
    public Alignment()
    {
      this.InitializeComponent();

      // FindResource throws ResourceReferenceKeyNotFoundException when a key is absent, so the
      // theme resources must be loaded before this control is built.
      Style expanderStyle = Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ExpanderStyleKey) as Style;
      Style toolbarEmbeddedButtonBaseStyle = Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ToolBarEmbeddedButtonBaseStyleKey) as Style;
    }

    //============================================================================================
    /// <summary>
    /// Init
    /// </summary>
    /// <param name="motor"></param>
    /// <param name="setupObject"></param>
    public void Init(BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment motor, PeldaRa.Hardware.Setup.Object setupObject)
    {
      // These are assigned before the try block, so they are kept even if reading the parameters
      // below throws.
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
        // positions are still restored.
        bool setValue;
        ctrlSetPositionDuringSetup.IsChecked = bool.TryParse(paramSetValue.Value, out setValue) && setValue;
        // The parsed value is cast to int, which truncates toward zero: 12.7 becomes 12 and -3.9
        // becomes -3.
        ctrlPos1.Value = (int)XML.StringToDouble(paramPos1.Value);
        ctrlPos2.Value = (int)XML.StringToDouble(paramPos2.Value);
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
        // When no designer item has this ID, the method returns before any parameter is written.
        DesignerItem item = Settings.Global.SystemSetup.mainControl.designer.DesignerItemByID(paramID.Value);
        if (item == null)
          return;
        // If the item is not a PowerBoardMotorObject, pb is null. The parameter write on the next
        // step still happens, then the assignment to pb throws, and the catch ends the method
        // before the positions are saved.
        PowerBoardMotorObject pb = item as PowerBoardMotorObject;

        // IsChecked is a bool?, and the cast throws when it is null. ToString writes "True" or
        // "False", which Init can parse back.
        paramSetValue.Value = ((bool)ctrlSetPositionDuringSetup.IsChecked).ToString();
        pb.PositionIsValid = (bool)ctrlSetPositionDuringSetup.IsChecked;

        // Each position goes to the parameter as text and to the designer item as a number.
        paramPos1.Value = XML.DoubleToString( ctrlPos1.Value, false);
        pb.Position1 = ctrlPos1.Value;

        paramPos2.Value = XML.DoubleToString(ctrlPos2.Value, false);
        pb.Position2 = ctrlPos2.Value;
      }
      catch (Exception ex)
      {
      }
    }

    #endregion Public Constructors
  }
}
