/*
 * Shows and drives one stage axis: Init binds it to a stage and axis, and UpdatePosition copies
 * the axis position into the position editor and returns it in millimetres, or NaN when nothing
 * can be read. Edits in the editor and the Home, Stop and Zero buttons each send a command to the
 * axis and then refresh the display through UpdatePosition.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem.MotorizedStage;




namespace MotorizedStage.Control
{
  /// <summary>
  /// Interaktionslogik für axis.xaml
  /// </summary>
  public partial class Axis: UserControl
  {

    public StageBase stage = null;
    public StageAxisBase axis = null;


    public Axis()
    {
      InitializeComponent();
    }


    /// <summary>
    /// initialize axis
    /// </summary>
    /// <param name="stage"></param>
    /// <param name="stageAxis"></param>
    /// <returns></returns>
    public bool Init(StageBase stage, StageAxisBase stageAxis)
    {
      // Returns false and keeps any earlier binding when either argument is null.
      if (stage == null || stageAxis == null)
        return false;

      this.stage = stage;
      this.axis = stageAxis;

      ctrlPosition.Unit = stageAxis.UsedUnit;

      if (axis.IsLimitSwitchAvailable)
        btnHome.Visibility = Visibility.Visible;
      else
        btnHome.Visibility = Visibility.Collapsed;

      // The zero button is only ever hidden here; otherwise it keeps the visibility set in markup.
      if (!axis.CanSetToZero) btnSetToZero.Visibility = Visibility.Collapsed;

      UpdatePosition();

      return true;
    }

    /// <summary>
    /// tead current position values from stages, and display them
    /// </summary>
    public double UpdatePosition()
    {
      // Returns NaN when unbound, while the user is editing the field so the typed value is not
      // overwritten, or when the axis reports no position.
      if (stage == null || axis == null || ctrlPosition.HasFocus)
        return Double.NaN;

      double? pos = axis.PositionInMillimeter;
      if (pos != null)
      {
        ctrlPosition.PositionInMillimeter = (double)pos;
        return (double)pos;
      }
      else
      {
        return Double.NaN;
      }
    }


    /// <summary>
    /// position control
    /// </summary>
    private void ctrlPosition_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
    {
      if (stage == null || axis == null) return;

      axis.PositionInMillimeter = ctrlPosition.PositionInMillimeter;
      // Focus is cleared before refreshing, because UpdatePosition skips the display while
      // HasFocus is set.
      ctrlPosition.HasFocus = false;
      UpdatePosition();
    }


    /// <summary>
    /// handle Home button click
    /// </summary>
    private void btn_Home_Click(object sender, RoutedEventArgs e)
    {
      // Ignored on axes without a limit switch, matching the hidden Home button.
      if (stage == null || axis == null || !axis.IsLimitSwitchAvailable) return;

      axis.Home();
      UpdatePosition();
    }


    private void btn_Stop_Click(object sender, RoutedEventArgs e)
    {
      if (stage == null || axis == null) return;

      axis.Stop();
      UpdatePosition();
    }



    private void btn_Zero_Click(object sender, RoutedEventArgs e)
    {
      if (stage == null || axis == null) return;

      // Calls Here with 0.0 and then shows the resulting position.
      axis.Here(0.0);
      UpdatePosition();
    }


  }
}
