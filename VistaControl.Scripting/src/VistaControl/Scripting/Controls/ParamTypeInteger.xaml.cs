/*
 * Backs a labelled integer parameter field. Text reads and writes the caption control, and Value
 * converts between the value control's integer and its decimal string form. Every accessor catches
 * exceptions, so a failed set leaves the control unchanged and a failed get yields an empty
 * caption or "0".
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VistaControl.Scripting.Controls
{
    /// <summary>
    /// Interaction logic for ParamTypeInteger.xaml
    /// </summary>
    public partial class ParamTypeInteger : UserControl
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
                    int iValue = ctrlValue.Value;
                    return iValue.ToString();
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
                    // int.Parse rejects input such as "1.5", "" or null. The exception is caught,
                    // so the control keeps its previous value.
                    ctrlValue.Value = int.Parse(value);
                }
                catch (Exception)
                {
                }
            }
        }

        public ParamTypeInteger()
        {
            InitializeComponent();
        }
    }
}
