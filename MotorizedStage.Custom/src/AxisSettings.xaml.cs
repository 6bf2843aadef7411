/*
 * WPF user control that reports and sets an axis's availability through a check box in its markup.
 */
using System.Windows.Controls;

namespace MotorizedStage.Custom
{
   public partial class AxisSettings : UserControl
   {

      public bool IsAvailable
      {
         // Reading throws InvalidOperationException if the check box is in its null
         // (indeterminate) state.
         get { return ctrlAvailable.IsChecked.Value; }
         set { ctrlAvailable.IsChecked = value; }
      }



      public AxisSettings()
      {
         // Builds ctrlAvailable from the markup, so IsAvailable works only after construction
         // finishes.
         this.InitializeComponent();
      }

   }
}
