/*
 * Backs a labelled numeric parameter field. Text reads and writes the caption control, and Value
 * passes the number to and from the value control as a string, with a dot as the decimal separator
 * on read. Every accessor catches all exceptions, so a failed set leaves the control unchanged and
 * a failed get returns an empty caption or "0".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.Tools;

namespace VistaControl.Scripting.Controls
{
    /// <summary>
    /// Interaction logic for ParamTypeDouble.xaml
    /// </summary>
    public partial class ParamTypeDouble : UserControl
    {
        public string Text
        {
            set
            {
                try
                {
                    ctrlText.Text = value;
                }
                catch (Exception)
                {
                }
            }
            get
            {
                try
                {
                    return ctrlText.Text;
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
        public string Value
        {
            get 
            {
                try
                {
                    double dValue = ctrlValue.Value;
                    // A comma from the current culture's number format is replaced, so 1.5
                    // formatted as "1,5" comes back as "1.5".
                    return dValue.ToString().Replace(",", ".");
                }
                catch (Exception)
                {
                    return "0";
                }
            }
            set
            {
                try
                {
                    ctrlValue.Value = XML.StringToDouble(value);
                }
                catch (Exception)
                {
                }
            }
        }

        public ParamTypeDouble()
        {
            InitializeComponent();
        }
    }
}
