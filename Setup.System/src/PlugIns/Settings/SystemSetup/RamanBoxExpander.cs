/*
 * Builds a collapsible settings panel for the Raman-box accessories of one microscope entry in a
 * setup, and writes the chosen positions back to the matching designer object. The constructor
 * looks up the microscope from the entry's HardwareID. It adds a group for each of the filter
 * wheel, beam splitter and notch filter that is available and has a motor that can be found. Each
 * group's combo lists that motor's position names and preselects the stored index. The four index
 * properties read those combos, and AcceptChanges copies them and the valid-position flag onto the
 * designer's microscope object.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.General;
using CheckBox = PeldaRa.Controls.General.CheckBox;
using ComboBox = PeldaRa.Controls.General.ComboBox;
using GroupBox = PeldaRa.Controls.General.GroupBox;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Microscope;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library;
using PeldaRa.Library.Classes;

namespace PeldaRa.PlugIns.Settings.SystemSetup
{
  public class RamanBoxExpander : UserControl
  {
    /// <summary>
    /// Returns the selected index of the first filter combo. If the filter-wheel group was not
    /// built, this reads the bare combo created with the field, which no panel shows and which has
    /// no items.
    /// </summary>
    public int FilterWheelIndex1
    {
      get { return comboFilterWheelPosition1.SelectedIndex; }
      set { comboFilterWheelPosition1.SelectedIndex = value; }
    }
    public int FilterWheelIndex2
    {
      get { return comboFilterWheelPosition2.SelectedIndex; }
      set { comboFilterWheelPosition2.SelectedIndex = value; }
    }
    public int BeamSplitterIndex
    {
      get { return comboBeamSplitterPosition.SelectedIndex; }
      set { comboBeamSplitterPosition.SelectedIndex = value; }
    }
    public int NotchFilterIndex
    {
      get { return comboNotchFilterPosition.SelectedIndex; }
      set { comboNotchFilterPosition.SelectedIndex = value; }
    }

    /// <summary>
    /// The setup entry this panel edits, kept so AcceptChanges can read its Type and HardwareID
    /// later.
    /// </summary>
    private PeldaRa.Hardware.Setup.Object setupObject = null;

    private PeldaRa.Controls.General.Expander expander = new PeldaRa.Controls.General.Expander();
    private StackPanel stackMain = new StackPanel();

    /// <summary>
    /// These fields start as bare instances. The constructor replaces each combo with a sized one
    /// from Global.GetComboBox, but only when that combo's group is built.
    /// </summary>
    private CheckBox checkPositionIsValid = new CheckBox();
    private ComboBox comboFilterWheelPosition1 = new ComboBox();
    private ComboBox comboFilterWheelPosition2 = new ComboBox();
    private ComboBox comboBeamSplitterPosition = new ComboBox();
    private ComboBox comboNotchFilterPosition = new ComboBox();

    public RamanBoxExpander(PeldaRa.Hardware.Setup.Object obj)
    {
      Parameter p = null;

      setupObject = obj;

      Content = expander;

      expander.HeaderText = "Raman-Box";
      expander.IsExpanded = true;

      StackPanel stack = new StackPanel();
      checkPositionIsValid.Content = "use this position";

      Parameter hardwareID = obj.GetParameter("HardwareID");
      // Without a HardwareID no microscope is looked up and no accessory group is built.
      Microscope microscope = (hardwareID != null) ? Microscope.ByID(hardwareID.Value) : null;
      // One motor variable is reused by all three groups, and each group first looks up its own
      // connected hardware ID.
      Motor motor = null;
      if (hardwareID != null && microscope != null)
      {
        #region FilterWheel
        if (microscope.RamanBoxFilterWheel.Available)
        {
          motor = ArduinoHardware.GetMotorByHardwareID(microscope.RamanBoxFilterWheel.ConnectedHarwareID);
          if (motor != null)
          {
            GroupBox groupBoxRamanBoxFilterWheel = new GroupBox();
            groupBoxRamanBoxFilterWheel.Header = "Filter-Wheel";

            StackPanel stackRamanBoxFilterWheel = new StackPanel();
            stackRamanBoxFilterWheel.Children.Add(checkPositionIsValid);
            // The handler reads the combo fields at click time, so it reaches the combos assigned
            // just below rather than the initial instances.
            checkPositionIsValid.Click += 
              ((object checkObj, RoutedEventArgs args) =>
              {
                comboFilterWheelPosition1.IsEnabled = checkPositionIsValid.IsChecked.Value;
                comboFilterWheelPosition2.IsEnabled = checkPositionIsValid.IsChecked.Value;
              });

            comboFilterWheelPosition1 = Global.GetComboBox(80, 22);
            comboFilterWheelPosition2 = Global.GetComboBox(80, 22);

            // Filter1Strings and Filter2Strings supply the item texts, so an item's position in
            // these lists is the index that is stored and reported.
            foreach (string s in motor.Filter1Strings) comboFilterWheelPosition1.Items.Add(s);
            foreach (string s in motor.Filter2Strings) comboFilterWheelPosition2.Items.Add(s);

            stackRamanBoxFilterWheel.Children.Add(Global.GetStackPanel(Global.GetLabel("Filter 1", 100, 24), comboFilterWheelPosition1));
            stackRamanBoxFilterWheel.Children.Add(Global.GetStackPanel(Global.GetLabel("Filter 2", 100, 24), comboFilterWheelPosition2));
            groupBoxRamanBoxFilterWheel.Content = stackRamanBoxFilterWheel;

            stack.Children.Add(groupBoxRamanBoxFilterWheel);

            // Stored values are text. They are parsed and applied only after the combos are
            // filled, because the stored index refers to the items added above.
            p = obj.GetParameter("RamanBoxFilterWheelPositionIsValid");
            if (p != null) checkPositionIsValid.IsChecked = bool.Parse(p.Value);

            p = obj.GetParameter("RamanBoxFilterWheelPosition1");
            if (p != null) comboFilterWheelPosition1.SelectedIndex = int.Parse(p.Value);

            p = obj.GetParameter("RamanBoxFilterWheelPosition2");
            if (p != null) comboFilterWheelPosition2.SelectedIndex = int.Parse(p.Value);
          }
        }
        #endregion FilterWheel

        #region Beamsplitter
        if (microscope.RamanBoxBeamSplitter.Available)
        {
          motor = ArduinoHardware.GetMotorByHardwareID(microscope.RamanBoxBeamSplitter.ConnectedHarwareID);
          if (motor != null)
          {
            GroupBox groupBoxRamanBoxBeamsplitter = new GroupBox();
            groupBoxRamanBoxBeamsplitter.Header = "Beam-Splitter";

            StackPanel stackRamanBoxBeamsplitter = new StackPanel();

            // The beam splitter always lists exactly four entries, NamePosition1 to NamePosition4,
            // so a selected index lies between 0 and 3.
            comboBeamSplitterPosition = Global.GetComboBox(80, 22);
            comboBeamSplitterPosition.Items.Add(motor.NamePosition1);
            comboBeamSplitterPosition.Items.Add(motor.NamePosition2);
            comboBeamSplitterPosition.Items.Add(motor.NamePosition3);
            comboBeamSplitterPosition.Items.Add(motor.NamePosition4);

            stackRamanBoxBeamsplitter.Children.Add(Global.GetStackPanel(Global.GetLabel("Position", 100, 24), comboBeamSplitterPosition));
            groupBoxRamanBoxBeamsplitter.Content = stackRamanBoxBeamsplitter;

            stack.Children.Add(groupBoxRamanBoxBeamsplitter);

            p = obj.GetParameter("RamanBoxBeamSplitterPosition");
            if (p != null) comboBeamSplitterPosition.SelectedIndex = int.Parse(p.Value);
          }
        }
        #endregion Beamsplitter

        #region Notch Filter
        if (microscope.RamanBoxNotchFilter.Available)
        {
          motor = ArduinoHardware.GetMotorByHardwareID(microscope.RamanBoxNotchFilter.ConnectedHarwareID);
          if (motor != null)
          {
            GroupBox groupBoxRamanBoxNotchFilter = new GroupBox();
            groupBoxRamanBoxNotchFilter.Header = "Notch-Filter";

            StackPanel stackRamanBoxNotchFilter = new StackPanel();

            // Filled the same way as the beam splitter, from the four position names of the
            // notch-filter motor.
            comboNotchFilterPosition = Global.GetComboBox(80, 22);
            comboNotchFilterPosition.Items.Add(motor.NamePosition1);
            comboNotchFilterPosition.Items.Add(motor.NamePosition2);
            comboNotchFilterPosition.Items.Add(motor.NamePosition3);
            comboNotchFilterPosition.Items.Add(motor.NamePosition4);

            stackRamanBoxNotchFilter.Children.Add(Global.GetStackPanel(Global.GetLabel("Position", 100, 24), comboNotchFilterPosition));
            groupBoxRamanBoxNotchFilter.Content = stackRamanBoxNotchFilter;

            stack.Children.Add(groupBoxRamanBoxNotchFilter);

            p = obj.GetParameter("RamanBoxNotchFilterPosition");
            if (p != null) comboNotchFilterPosition.SelectedIndex = int.Parse(p.Value);
          }
        }
        #endregion Notch Filter

        // The stack becomes the content even when no group was added; the check below then hides
        // the whole expander.
        expander.Content = stack;
      }
      // Also reached with no HardwareID or an unknown microscope. In that case the stack stays
      // empty and the expander is collapsed rather than shown with nothing in it.
      if (stack.Children.Count == 0) expander.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Writes only when the setup entry has both a Type and a HardwareID, the designer contains an
    /// item with that ID, and Type is "RamanBox". Otherwise nothing changes.
    /// </summary>
    public void AcceptChanges()
    {
      Parameter p = setupObject.GetParameter("Type");
      Parameter hardwareID = setupObject.GetParameter("HardwareID");
      if (p != null && hardwareID != null)
      {
        var obj = Global.SystemSetup.mainControl.designer.DesignerItemByID(hardwareID.Value);
        if (obj == null) return;

        switch (p.Value)
        {
          // The linear-stage position comes from the wiring, not from this panel: it is 1 when the
          // designer item's first connector has something connected, 0 otherwise. Every write
          // casts the designer item to MicroscopeObject.
          case "RamanBox":
            ((PeldaRa.Designer.Objects.MicroscopeObject)obj).RamanBoxLinearStagePosition = (((PeldaRa.Designer.Objects.MicroscopeObject)obj).Connectors[0].ConnectedObject != null) ? 1 : 0;
            ((PeldaRa.Designer.Objects.MicroscopeObject)obj).RamanBoxFilterWheelPositionIsValid = checkPositionIsValid.IsChecked.Value;
            ((PeldaRa.Designer.Objects.MicroscopeObject)obj).RamanBoxFilterWheelPosition1 = FilterWheelIndex1;
            ((PeldaRa.Designer.Objects.MicroscopeObject)obj).RamanBoxFilterWheelPosition2 = FilterWheelIndex2;
            ((PeldaRa.Designer.Objects.MicroscopeObject)obj).RamanBoxBeamSplitterPosition = BeamSplitterIndex;
            ((PeldaRa.Designer.Objects.MicroscopeObject)obj).RamanBoxNotchFilterPosition = NotchFilterIndex;
            break;
          default:
            break;
        }
      }
    }
  }
}
