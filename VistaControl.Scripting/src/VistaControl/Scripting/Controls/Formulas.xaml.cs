/*
 * A WPF panel that lists recently used script files beside a formula editor. Outside the designer,
 * the constructor loads the recent-file list from the settings folder into the shared
 * Global.RecentFiles. On Loaded, and again in the editor's file-opened handler, one item is built
 * per readable file, and selecting an item loads that file into the editor. On Unloaded the same
 * shared list is written back to the same settings file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using PeldaRa.Library;

namespace VistaControl.Scripting.Controls
{
    /// <summary>
    /// Interaction logic for Formulas.xaml
    /// </summary>
    public partial class Formulas : System.Windows.Controls.UserControl
    {
        #region Properties
        public string Formula
        {
            get
            {
                return ctrlFormulaEditor.Formula;
            }
            set
            {
                ctrlFormulaEditor.Formula = value;
            }
        }
        #endregion

        #region Constructor
        public Formulas()
        {

            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Global.RecentFiles = RecentFiles.LoadFromFile(PeldaRa.Library.Global.SettingsPath + "CustomMapping.RecentFiles");
                if (Global.RecentFiles == null) Global.RecentFiles = new RecentFiles();
            }

            Loaded += control_Loaded;
            Unloaded += control_Unloaded;
        }

        #endregion



        /// <summary>
        /// Clears and refills the list from Global.RecentFiles in stored order. Paths whose file is
        /// gone, or which ScriptFile fails to read, are skipped but stay in the recent list.
        /// </summary>
        void UpdateList()
        {
            ctrlList.Items.Clear();
            foreach (string s in Global.RecentFiles.RecentFileList)
            {
                if (System.IO.File.Exists(s))
                {
                    var sf = ScriptFile.LoadFromFile(s);
                    if (sf != null)
                    {
                        ListBoxItemFormula lb = new ListBoxItemFormula() { Text = sf.Name, Filename = s, HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Stretch };
                        lb.OnDeleteItem += Item_OnDeleteItem;
                        ctrlList.Items.Add(lb);

                    }

                }
            }
        }

        #region Control lifecycle
        void control_Loaded(object sender, RoutedEventArgs e)
        {

            UpdateList();


        }
        void control_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                if (Global.RecentFiles != null) Global.RecentFiles.SaveToFile(PeldaRa.Library.Global.SettingsPath + "CustomMapping.RecentFiles");
            }

        }

        #endregion

        private void ctrlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItemFormula lb = ctrlList.SelectedItem as ListBoxItemFormula;
            if (lb == null) return;
            try
            {
                var filename = lb.Filename;
                // Loading errors are swallowed, and a missing or unreadable file yields a null
                // ScriptFile, which is still handed to the editor.
                ScriptFile s = ScriptFile.LoadFromFile(filename);
                ctrlFormulaEditor.ScriptFile = s;
            }
            catch (Exception)
            {
            }
        }

        private void Item_OnDeleteItem(object sender, RoutedEventArgs e)
        {
            // Removes only the visible item. The path stays in Global.RecentFiles, so the next
            // UpdateList shows it again if the file still exists.
            ctrlList.Items.Remove(sender);
        }

        private void ctrlFormulaEditor_OnFileOpened(object sender, RoutedEventArgs e)
        {
            UpdateList();
        }
    }
}
