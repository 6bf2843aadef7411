/*
 * Edits the application's list of motorized stages. Each list entry keeps its StageBase object in
 * Tag. Selecting a stage hosts that stage's own settings control in stackSettings and initializes
 * it with the stage, and accepting calls the control's Exit. Stages can be removed, added through
 * a driver whose name contains "Custom", or replaced by a search across all registered stage
 * drivers. isChanged tells callers that something was modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PeldaRa.Hardware;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace PeldaRa.PlugIns.Settings.Devices.Hardware
{
    /// <summary>
    /// Interaction logic for Stages.xaml
    /// </summary>
    public partial class Stages
    {
        public bool isChanged = false;

        public Stages()
        {
            InitializeComponent();

            this.Unloaded += new RoutedEventHandler(Stages_Unloaded);
        }

        /// <summary>
        /// Empties stackSettings on unload, so a stage's settings control is detached from this
        /// panel and can be hosted again later.
        /// </summary>
        void Stages_Unloaded(object sender, RoutedEventArgs e)
        {
            RemoveSettingsContent();
        }

        public void Init()
        {
            ctrlList.Items.Clear();
            foreach (var item in PeldaRa.Library.Global.application.Hardware.MotorizedStages)
            {
                // Each stage is closed before it is listed, so opening the editor leaves no stage
                // connection open.
                item.Close();
                AddToList(item);
            }
        }

        private int AddToList(StageBase stage)
        {
            ListBoxItem item = new ListBoxItem();
            // Shows an entry as "Manufacturer(ConnectionString)".
            item.Content = stage.Manufacturer + "(" + stage.ConnectionString + ")";
            item.Tag = stage;
            var res = this.TryFindResource("ListBoxItemKey");
            if (res != null)
                item.Style = (Style)res;

            return ctrlList.Items.Add(item);
        }

        private void RemoveSettingsContent()
        {
            this.RemoveLogicalChild(stackSettings.Children);
            stackSettings.Children.Clear();
        }

        private void ctrlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ctrlList.SelectedItem == null) return;

            StageBase stage = ((ListBoxItem)ctrlList.SelectedItem).Tag as StageBase;
            if (stage == null) return;

            // The previous stage's control is removed first, so the panel holds only one settings
            // control at a time. Init is called after the control has been added to the panel.
            RemoveSettingsContent();
            if (stage.SettingsControl == null) return;
            
            stackSettings.Children.Add(stage.SettingsControl);
            ((SettingsUIBase)stage.SettingsControl).Init(stage);
        }

        private void OnRemove(object sender, RoutedEventArgs e)
        {
            if (ctrlList.SelectedItem == null) return;
            StageBase stage = ((ListBoxItem)ctrlList.SelectedItem).Tag as StageBase;
            if (stage == null) return;

            // A null Model is replaced with an empty string so that ToLower in the prompt cannot
            // throw.
            if (stage.Model == null) stage.Model = "";
            if (MessageBox.Show("Do you really want to delete the " + stage.Model.ToLower() + " connected to '" + stage.ConnectionString + "'?",
                "Error", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Global.application.Hardware.MotorizedStages.Remove(stage);

                try
                {
                    // The stage is also taken off its driver's own list, because OnReadoutAll
                    // rebuilds the global list from the drivers' lists.
                    DriverBase driver = PeldaRa.Library.PlugInSystem.PlugIns.GetMotorizedStageDriverByName(stage.DriverName);
                    if (driver != null)
                    {
                        driver.MotorizedStages.Remove(stage);
                    }

                    ctrlList.Items.Remove(ctrlList.SelectedItem);
                    RemoveSettingsContent();
                }
                catch (Exception) { }
            }

            // The flag is set whether or not the user confirmed the removal.
            isChanged = true;
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            if (ctrlList.SelectedItems.Count > 0)
            {
                StageBase stage = ((ListBoxItem)ctrlList.SelectedItem).Tag as StageBase;
                

                if (stage != null)
                {
                    // Stages without a settings control only set the flag, since there is nothing
                    // to commit.
                    if (stage.SettingsControl != null)
                        ((SettingsUIBase)stage.SettingsControl).Exit();
                    isChanged = true;
                }
            }
        }
        /// <summary>
        /// Takes a hardware backup, then replaces the whole list with the stages each registered
        /// driver finds, in driver order. Init then closes every stage it lists.
        /// </summary>
        private void OnReadoutAll(object sender, RoutedEventArgs e)
        {
            PeldaRa.Hardware.Hardware.BackupHardware();

            PeldaRa.Library.Global.Hardware.MotorizedStages.Clear();
            foreach (var driver in PeldaRa.Library.PlugInSystem.PlugIns.PlugInsRegisteredDriversMotorizedStages)
            {
                driver.SearchStages();
                foreach (var s in driver.MotorizedStages)
                {
                    PeldaRa.Library.Global.Hardware.MotorizedStages.Add(s);
                }
            }

            Init();
            isChanged = true;
        }

        private void listBoxAdd_SelectionChanged(object sender, MouseButtonEventArgs e)
        {
            foreach (DriverBase item in PeldaRa.Library.PlugInSystem.PlugIns.PlugInsRegisteredDriversMotorizedStages)
            {
                // The match is case-sensitive, and only the first driver whose name contains
                // "Custom" is used. Without such a driver, nothing is added.
                if (item.DriverName.Contains("Custom"))
                {
                    PeldaRa.Library.Global.Hardware.MotorizedStages.Add(item.CreateNewStage("Custom Stage"));
                    Init();
                    isChanged = true;
                    break;
                }
            }
        }
    }
}
