/*
 * Edits a filter wheel motor by choosing one of its computed combinations. Init fills a combo box
 * from Motor.Settings.PossibleCombinations and selects the entry nearest the number stored in
 * Position1. AcceptChanges parses the selected entry's displayed name as a number and writes it to
 * Position1 and to the matching designer item. The check box follows the same
 * SetPositionDuringSetup round trip as the other motor editors.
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
  public partial class Filterwheel : UserControl
  {
    /// <summary>
    /// SetupObject
    /// </summary>
    public PeldaRa.Hardware.Setup.Object SetupObject = null;

    /// <summary>
    /// Motor
    /// </summary>
    public BRARARIO.Hardware.PowerBoard.Devices.MotorFilterwheel Motor;

    /// <summary>
    /// SetValueDuringSetup
    /// </summary>
    public Parameter paramSetValue;

    #region Private Fields

    private Parameter paramID;
    /// <summary>
    /// Position1 holds the number taken from the chosen combination's name. Init maps it back to
    /// the nearest entry.
    /// </summary>
    private Parameter paramPos1;
    private Parameter paramPos2;

    #endregion Private Fields

    //============================================================================================
    #region Public Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public Filterwheel()
    {
      this.InitializeComponent();

      // FindResource throws when the theme key is absent, so construction depends on those
      // resources being loaded.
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
    public void Init(BRARARIO.Hardware.PowerBoard.Devices.MotorFilterwheel motor, PeldaRa.Hardware.Setup.Object setupObject)
    {
      // Motor must be set here, because the loop below and AcceptChanges read Motor.Settings.
      Motor = motor;
      this.SetupObject = setupObject;
      try
      {
        ctrlName.Text = motor.Name;

        paramID = setupObject.GetParameter("HardwareID");
        paramSetValue = setupObject.GetParameter("SetPositionDuringSetup");
        paramPos1 = setupObject.GetParameter("Position1");
        paramPos2 = setupObject.GetParameter("Position2");

        // Clearing first keeps a repeated Init call from adding the entries twice.
        ctrlValue.Items.Clear();
        // The combinations are computed before the loop reads PossibleCombinations.
        Motor.Settings.CalcPossibleCombinations();
        foreach (BRARARIO.Hardware.PowerBoard.Devices.MotorFilterwheelCombination i in Motor.Settings.PossibleCombinations)
        {
          // Content is the combination's Name, which AcceptChanges later parses as a number. Tag
          // keeps the combination object itself.
          ctrlValue.Items.Add(new ComboBoxItem()
          {
            Content = i.Name,
            Tag = i
          });
        }
        // Selecting the first entry first means that a throw in the steps below still leaves an
        // entry selected.
        ctrlValue.SelectedIndex = 0;
        // bool.TryParse accepts only "True" or "False". Other text leaves the check box as it is
        // and the position below is still restored.
        bool setValue;
        if (bool.TryParse(paramSetValue.Value, out setValue))
          ctrlSetPositionDuringSetup.IsChecked = setValue;
        // GetNearestIndexByNDvalue chooses the entry nearest the stored number, so a value that
        // matches no entry exactly still selects the closest combination.
        ctrlValue.SelectedIndex = Motor.Settings.GetNearestIndexByNDvalue(XML.StringToDouble(paramPos1.Value));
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
        // If the ID matches no designer item, nothing is written.
        DesignerItem item = Settings.Global.SystemSetup.mainControl.designer.DesignerItemByID(paramID.Value);
        if (item == null)
          return;
        PowerBoardMotorObject pb = item as PowerBoardMotorObject;

        paramSetValue.Value = ((bool)ctrlSetPositionDuringSetup.IsChecked).ToString();
        pb.PositionIsValid = (bool)ctrlSetPositionDuringSetup.IsChecked;

        // SelectedItem is null when nothing is selected. Reading Content then throws, and the
        // catch ends the method after the check box value has already been saved.
        ComboBoxItem item2 = ctrlValue.SelectedItem as ComboBoxItem;
        // The stored number comes from the entry's displayed text, not from its Tag. Position1
        // therefore depends on the combination name being numeric text.
        double value = XML.StringToDouble(item2.Content as string);

        // The same value goes to the parameter as text and to the designer item as a number.
        paramPos1.Value = XML.DoubleToString(value, false);
        pb.Position1 = value;
      }
      catch (Exception ex)
      {
      }
    }

    #endregion Public Constructors
  }
}
