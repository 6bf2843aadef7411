/*
 * Holds four numeric IRF parameters (width, height, center, offset) as WPF dependency properties
 * and keeps each one in step with its own double-input editor in the XAML. When the user edits an
 * editor, the shared change handler writes the value back through the matching property setter.
 * The buttons do no fitting themselves: they raise routed events so the hosting view can open,
 * calculate, update or clear the IRF. Clear and remove both zero all four parameters before
 * raising the clear event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace Analysis.TCSPC.Controls
{
    /// <summary>
    /// Interaction logic for IRF.xaml
    /// </summary>
    public partial class IRF : UserControl
    {
        /// <summary>
        /// Each property defaults to 0.0, the same value the clear and remove buttons restore.
        /// </summary>
        public static readonly DependencyProperty IRF_WidthProperty = DependencyProperty.Register("IRF_Width", typeof(double), typeof(IRF), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty IRF_HeightProperty = DependencyProperty.Register("IRF_Height", typeof(double), typeof(IRF), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty IRF_CenterProperty = DependencyProperty.Register("IRF_Center", typeof(double), typeof(IRF), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty IRF_OffsetProperty = DependencyProperty.Register("IRF_Offset", typeof(double), typeof(IRF), new UIPropertyMetadata(0.0));

        public double IRF_Width
        {
            get { return (double)GetValue(IRF_WidthProperty); }
            set
            {
                // Only assignments made through this wrapper copy the value into the editor; WPF
                // bindings and direct SetValue calls skip the setter.
                SetValue(IRF_WidthProperty, value);
                ctrlWidth.Value = value;
            }
        }

        public double IRF_Height
        {
            get { return (double)GetValue(IRF_HeightProperty); }
            set
            {
                SetValue(IRF_HeightProperty, value);
                ctrlHeight.Value = value;
            }
        }

        public double IRF_Center
        {
            get { return (double)GetValue(IRF_CenterProperty); }
            set
            {
                SetValue(IRF_CenterProperty, value);
                ctrlCenter.Value = value;
            }
        }

        public double IRF_Offset
        {
            get { return (double)GetValue(IRF_OffsetProperty); }
            set
            {
                SetValue(IRF_OffsetProperty, value);
                ctrlOffset.Value = value;
            }
        }
        public IRF()
        {
            InitializeComponent();
        }

        /// <summary>
        /// All four events are raised with this control as sender and null arguments, so handlers
        /// read the parameter values from the control's properties.
        /// </summary>
        public event RoutedEventHandler OnOpenIRF;
        public event RoutedEventHandler OnCalculateIRF;
        public event RoutedEventHandler OnUpdateIRF;
        public event RoutedEventHandler OnClearIRF;

        /// <summary>
        /// Shared by the four editors: the sender is compared by reference to pick the property,
        /// and a sender matching none of them is ignored.
        /// </summary>
        private void ctrlDoubleInput_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            if(sender == ctrlCenter)
            {
                IRF_Center = e.Value;
            }
            else if(sender == ctrlHeight)
            {
                IRF_Height = e.Value;                
            }
            else if(sender == ctrlWidth)
            {
                IRF_Width = e.Value;
            }
            else if(sender == ctrlOffset)
            {
                IRF_Offset = e.Value;
            }            
        }
        /// <summary>
        /// Any exception thrown in this handler, including one from an event subscriber, is caught
        /// and discarded.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender == btnIRFOpen)
                {
                    OnOpenIRF?.Invoke(this, null);
                }
                else if (sender == btnIRFCalc)
                {
                    OnCalculateIRF?.Invoke(this, null);
                }
                else if (sender == btnIRFUpdate)
                {
                    OnUpdateIRF?.Invoke(this, null);
                }
                else if (sender == btnClear)
                {
                    // The values are zeroed before OnClearIRF fires, so subscribers already see 0
                    // in all four properties, and each editor shows 0 as well.
                    IRF_Center = 0;
                    IRF_Height = 0;
                    IRF_Width = 0;
                    IRF_Offset = 0;
                    OnClearIRF?.Invoke(this, null);
                }
                else if (sender == btnIRFRemove)
                {
                    // The remove button follows the same path as the clear button and raises the
                    // same OnClearIRF event.
                    IRF_Center = 0;
                    IRF_Height = 0;
                    IRF_Width = 0;
                    IRF_Offset = 0;
                    OnClearIRF?.Invoke(this, null);
                }
            }

            catch (Exception)
            {

            }
        }
    }
}
