/*
 * A WPF toolbar whose settings popup edits the XYZ image view settings in
 * Global.Settings.ViewImageXYZ. Opening the popup loads the sliders and check boxes from those
 * settings. While it is open, each slider move or box click writes its own value back and raises
 * ViewSettingsChanged so a listener can react. Closing the popup writes all four values again and
 * persists them with Global.SaveSettings.
 */
using System.Windows.Controls;
using System.Windows;
using PeldaRa.Library;
using Global = PeldaRa.Controls.Classes.Global;
using System.Windows.Controls.Primitives;

namespace PeldaRa.Controls.Document.Views
{
  public partial class ViewImageXYZToolBar : ToolBar
  {
    public ViewImageXYZToolBar()
    {
      this.InitializeComponent();

      // The themed toolbar style is applied only if the resource is found; otherwise the default
      // style stays.
      Style style = Application.Current.TryFindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ToolBarStyleKey) as Style;
      if (style != null)
        this.Style = style;
    }

    /// <summary>
    /// Raised with no arguments after a single setting has been written.
    /// </summary>
    public event DefaultArgsHandler ViewSettingsChanged;

    private void popupSettings_PopupOpened(object sender, RoutedEventArgs e)
    {
      // Setting slider values here raises their ValueChanged handlers, so opening the popup also
      // writes those same values back and fires ViewSettingsChanged if it has a subscriber.
      this.ctrlSliderIntensity.Value = Global.Settings.ViewImageXYZ.Intensity;
      this.ctrlSliderThreshold.Value = Global.Settings.ViewImageXYZ.Threshold;
      this.ctrlCheckBoxHideWalls.IsChecked = Global.Settings.ViewImageXYZ.HideWalls;
      this.ctrlCheckBoxHideAxis.IsChecked = Global.Settings.ViewImageXYZ.HideAxis;
    }

    private void popupSettings_PopupClosed(object sender, RoutedEventArgs e)
    {
      // The casts truncate, so a slider value of 42.7 is stored as 42.
      Global.Settings.ViewImageXYZ.Threshold = (int) this.ctrlSliderThreshold.Value;
      Global.Settings.ViewImageXYZ.Intensity = (int) this.ctrlSliderIntensity.Value;
      Global.Settings.ViewImageXYZ.HideWalls = this.ctrlCheckBoxHideWalls.IsChecked.Value;
      Global.Settings.ViewImageXYZ.HideAxis = this.ctrlCheckBoxHideAxis.IsChecked.Value;
      Global.SaveSettings();
    }

    private void ctrlCheckBoxHideWalls_Click(object sender, RoutedEventArgs e)
    {
      // Skips calls made while InitializeComponent is still creating the controls. With no
      // subscriber the setting is not written here, and only the popup-close handler stores it.
      if (this.ctrlCheckBoxHideWalls != null && this.ctrlSliderThreshold != null && this.ctrlSliderIntensity != null)
        if (this.ViewSettingsChanged != null)
        {
          Global.Settings.ViewImageXYZ.HideWalls = this.ctrlCheckBoxHideWalls.IsChecked.Value;
          if (this.ViewSettingsChanged != null)
            this.ViewSettingsChanged();
        }
    }
    private void ctrlSliderThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (this.ctrlCheckBoxHideWalls != null && this.ctrlSliderThreshold != null && this.ctrlSliderIntensity != null)
        if (this.ViewSettingsChanged != null)
        {
          Global.Settings.ViewImageXYZ.Threshold = (int) this.ctrlSliderThreshold.Value;
          if (this.ViewSettingsChanged != null)
            this.ViewSettingsChanged();
        }
    }

    private void ctrlCheckBoxHideAxis_Click(object sender, RoutedEventArgs e)
    {
      if (this.ctrlCheckBoxHideWalls != null && this.ctrlSliderThreshold != null && this.ctrlSliderIntensity != null)
        if (this.ViewSettingsChanged != null)
        {
          Global.Settings.ViewImageXYZ.HideAxis = this.ctrlCheckBoxHideAxis.IsChecked.Value;
          if (this.ViewSettingsChanged != null)
            this.ViewSettingsChanged();
        }
    }

    private void ctrlSliderIntensity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (this.ctrlCheckBoxHideWalls != null && this.ctrlSliderThreshold != null && this.ctrlSliderIntensity != null)
        if (this.ViewSettingsChanged != null)
        {
          Global.Settings.ViewImageXYZ.Intensity = (int) this.ctrlSliderIntensity.Value;
          if (this.ViewSettingsChanged != null)
            this.ViewSettingsChanged();
        }
    }
  }
}
