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
  public partial class LinearStage : UserControl
  {
    /// <summary>
    /// SetupObject
    /// </summary>
    public PeldaRa.Hardware.Setup.Object SetupObject = null;

    /// <summary>
    /// Motor
    /// </summary>
    public BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage Motor;

    /// <summary>
    /// SetValueDuringSetup
    /// </summary>
    public Parameter paramSetValue;

    #region Private Fields

    private Parameter paramID;
    private Parameter paramPos1;
    private Parameter paramPos2;

    #endregion Private Fields

    //============================================================================================
    #region Public Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public LinearStage()
    {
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
    public void Init(BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage motor, PeldaRa.Hardware.Setup.Object setupObject)
    {
      Motor = motor;
      this.SetupObject = setupObject;
      try
      {
        ctrlName.Text = motor.Name;

        paramID = setupObject.GetParameter("HardwareID");
        paramSetValue = setupObject.GetParameter("SetPositionDuringSetup");
        paramPos1 = setupObject.GetParameter("Position1");
        paramPos2 = setupObject.GetParameter("Position2");

        ctrlPos1.Items.Clear();
        // One item is added per name, in the order of motor.Settings.Names, so the item index is
        // the number that is stored in Position1.
        foreach (string name in motor.Settings.Names)
        {
          ComboBoxItem newItem = new()
          {
            Content = name
          };
          ctrlPos1.Items.Add(newItem);
        }
        // Index 0 is selected first so the list has a defined selection before the stored value is
        // applied. If a later step throws, the first position stays selected.
        ctrlPos1.SelectedIndex = 0;
        // bool.TryParse accepts only "True" or "False", in any letter case. Any other text leaves
        // the box unchecked, and the rest of Init still runs.
        ctrlSetPositionDuringSetup.IsChecked = bool.TryParse(paramSetValue.Value, out bool setValue) && setValue;
        // Position1 holds the index of the position name, not the name itself. For example, "2"
        // selects the third name. The cast truncates, so 2.7 also gives 2.
        ctrlPos1.SelectedIndex = (int)XML.StringToDouble(paramPos1.Value);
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
        // The designer item is looked up by the stored hardware ID. If no item matches, nothing is
        // written, neither to the parameters nor to the designer object.
        DesignerItem item = Settings.Global.SystemSetup.mainControl.designer.DesignerItemByID(paramID.Value);
        if (item == null)
          return;
        PowerBoardMotorObject pb = item as PowerBoardMotorObject;

        // The parameter and the designer object get the same values, so the saved setup and the
        // diagram stay in step. bool.ToString writes "True" or "False", which bool.TryParse in
        // Init reads back.
        paramSetValue.Value = ((bool)ctrlSetPositionDuringSetup.IsChecked).ToString();
        pb.PositionIsValid = (bool)ctrlSetPositionDuringSetup.IsChecked;

        // Only the index is saved. If the order of the names changes, a saved setup then points at
        // a different position.
        paramPos1.Value = XML.DoubleToString((double)ctrlPos1.SelectedIndex, false);
        pb.Position1 = ctrlPos1.SelectedIndex;
      }
      catch (Exception ex)
      {
      }
    }

    #endregion Public Constructors
  }
}
