/*
 * Wraps two named child elements so callers read and write a parameter's label and its string
 * value as plain strings. Every accessor catches any exception: getters fall back to an empty
 * string and setters drop the write.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VistaControl.Scripting.Controls
{
    /// <summary>
    /// ParamTypeString.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ParamTypeString : UserControl
    {
        public ParamTypeString()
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
                    // Quotes are added only when reading: setting Value to abc and reading it back
                    // gives "abc" with the quotes, and writing that result back would store the
                    // quotes as part of the text.
                    return "\"" + ctrlValue.Text + "\"";
                }
                catch (Exception ex)
                {
                    // This fallback has no quotes, unlike a successful read of empty text, which
                    // returns two quote characters.
                    return "";
                }
            }
            set
            {
                try
                {
                    ctrlValue.Text = value;
                }
                catch (Exception ex)
                {
                }
            }
        }

        #endregion
    }
}
