/*
 * A two-state switch that shows one of two frozen images and keeps its state as the string "1" or
 * "0" in the image's Tag. A mouse-up flips the state through SetState, which swaps the image and,
 * when asked, raises OnCheckedChanged. The IsChecked setter always raises it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PeldaRa.Resources;

namespace PeldaRa.Controls.General.Buttons {
  public partial class SwitchButton : UserControl {
    private ImageSource imageOff;
    private ImageSource imageOn;


    public SwitchButton() {
      InitializeComponent();
      imageOff = Global.GetImageFromURI("pack://application:,,,/PeldaRa.Controls.General;component/Resources/Images/SwitchOff.png").Source;
      // Frozen images are read-only and can be shared across threads.
      imageOff.Freeze();
      imageOn = Global.GetImageFromURI("pack://application:,,,/PeldaRa.Controls.General;component/Resources/Images/SwitchOn.png").Source;
      imageOn.Freeze();
    }


    public event RoutedEventHandler OnCheckedChanged;

    public bool IsChecked {
      get { 
        try {
          return (string)ctrlImage.Tag == "1"; 
        }
        catch (Exception) { return false; }
      }
      set { SetState(value, true); }
    }


    public void SetState(bool isChecked, bool fireEvent = true) {
      if (isChecked) {
        ctrlImage.Tag = "1";
        ctrlImage.Source = imageOn;
      }
      else {
        ctrlImage.Tag = "0";
        ctrlImage.Source = imageOff;
      }
      if (fireEvent)
        OnCheckedChanged?.Invoke(this, new RoutedEventArgs());
    }


    private void ctrlImage_MouseUp(object sender, MouseButtonEventArgs e) {
      // A Tag that SetState has not yet set is not "0", so the first click on a fresh switch turns
      // it off.
      if ((string)ctrlImage.Tag == "0")
        SetState(true, true);
      else
        SetState(false, true);
    }
  }
}
