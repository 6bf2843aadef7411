/*
 * Presents a labelled numeric wavelength and turns its value into text made of the number and a
 * unit. Reading and writing use different formats. Reading yields text such as "532 nm", while
 * writing accepts only a bare integer. Any exception is swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VistaControl.Scripting.Controls
{
    /// <summary>
    /// ParamTypeWavelength.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ParamTypeWavelength : UserControl
    {
        public ParamTypeWavelength()
        {
            InitializeComponent();
        }

        #region Property

        public string Text
        {
            get
            {
                try
                {
                    return ctrlText.Text;
                }
                catch (Exception ex)
                {
                    return "";
                }
            }
            set
            {
                try
                {
                    ctrlText.Text = value;
                }
                catch (Exception ex)
                {
                }
            }
        }

        public string Value
        {
            get
            {
                try
                {
                    // Joins the numeric value and the unit text with one space. For example, a
                    // value of 532 and a unit text of nm give "532 nm".
                    return ctrlValue.Value.ToString() + " " + ctrlValue.GetUnitText();
                }
                catch (Exception ex)
                {
                    // The fallback hard-codes nm, whatever unit the control shows.
                    return "0 nm";
                }
            }
            set
            {
                try
                {
                    // Only integer text parses. Text such as "532 nm" from the getter, or a
                    // decimal such as 532.5, throws, and the catch leaves the old value unchanged.
                    ctrlValue.Value = int.Parse(value);
                }
                catch (Exception ex)
                {
                }
            }
        }

        #endregion
    }
}
