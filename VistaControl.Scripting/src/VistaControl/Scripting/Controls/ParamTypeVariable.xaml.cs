/*
 * Wraps a label element and a value selector so callers can fill the selector's choices and read
 * or write the chosen value as a string. Text and Value swallow any exception: getters return an
 * empty string and setters ignore the failed write. Items is write-only and is the only accessor
 * with no exception guard, so a failure there reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace VistaControl.Scripting.Controls
{
    /// <summary>
    /// ParamTypeVariable.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ParamTypeVariable : UserControl
    {
        public ParamTypeVariable()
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

        public List<string> Items
        {
            set
            {
                // Replaces the choices rather than appending, so assigning the same list twice
                // leaves one copy of each entry. A null list throws after the old entries are
                // already cleared.
                ctrlValue.Items.Clear();
                foreach (var item in value)
                {
                    ctrlValue.Items.Add(item);
                }
                
                // An empty list leaves no entry selected. Otherwise the first entry becomes the
                // current choice.
                if(ctrlValue.Items.Count > 0)
                    ctrlValue.SelectedIndex = 0;
            }
        }

        public string Value
        {
            get
            {
                try
                {
                    // Returns the selector's text exactly as it is, without the quotes that the
                    // string parameter adds.
                    return ctrlValue.Text;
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
