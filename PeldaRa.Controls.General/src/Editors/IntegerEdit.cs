/*
 * Declares the handler signature for integer value changes, taking a sender and
 * IntegerValueChangedEventArgs.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PeldaRa.Resources;

namespace PeldaRa.Controls.General.Editors {
  public delegate void IntegerValueChangedEventHandler(object sender, IntegerValueChangedEventArgs e);
}
