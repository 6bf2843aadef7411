/*
 * Settings panel for one microscope. Init fills the name box, a stage combo box and ten Objective
 * controls from a Microscope object. AcceptChanges writes the edited values back and then saves
 * the hardware configuration. Init must run first, because it stores the microscope that
 * AcceptChanges writes to. The link to a stage is kept as that stage's GUID string in StageID, and
 * an empty string means no stage.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Microscope
{
    /// <summary>
    /// Interaction logic for General.xaml
    /// </summary>
    public partial class General : UserControl
    {
        public bool isChanged = false;

        /// <summary>
        /// Microscope being edited, set by Init. While it stays null, AcceptChanges skips the
        /// copy-back but still saves.
        /// </summary>
        private PeldaRa.Hardware.Microscope.Microscope obj = null;

        public General()
        {
            InitializeComponent();
        }

        public void Init(PeldaRa.Hardware.Microscope.Microscope microscope)
        {
            this.obj = microscope;
            // With no microscope the controls keep their designer contents and the stage list is
            // not built.
            if (this.obj == null) return;

            this.ctrlName.Text = this.obj.Name;


            this.stageType.Items.Clear();

            // This entry stands for no stage. AcceptChanges turns its null Tag into an empty
            // StageID, and selecting it first keeps it chosen when no stage GUID matches.
            var none = new ComboBoxItem();
            none.Content = "None";
            none.Tag = null;
            this.stageType.Items.Add(none);

            this.stageType.SelectedIndex = 0;


            foreach (var st in Global.application.Hardware.MotorizedStages)
            {
                var i = new ComboBoxItem();
                // The connection string is appended only when it is non-empty, joined to the model
                // by a semicolon and a space.
                if (st.ConnectionString != null && st.ConnectionString != "")
                    i.Content = st.Model + "; " + st.ConnectionString;
                else
                    i.Content = st.Model;

                i.Tag = st;

                var index = this.stageType.Items.Add(i);

                // Compares the stored ID with the GUID's string form. If more than one stage
                // matched, the last match would stay selected.
                if (this.obj.StageID == st.GUID.ToString())
                    this.stageType.SelectedIndex = index;
            }



            // objectives
            List<Objective> objectives = new List<Objective>();
            objectives.Add(this.ctrlObjective1);
            objectives.Add(this.ctrlObjective2);
            objectives.Add(this.ctrlObjective3);
            objectives.Add(this.ctrlObjective4);
            objectives.Add(this.ctrlObjective5);
            objectives.Add(this.ctrlObjective6);
            objectives.Add(this.ctrlObjective7);
            objectives.Add(this.ctrlObjective8);
            objectives.Add(this.ctrlObjective9);
            objectives.Add(this.ctrlObjective10);

            // Pairs each control with the microscope objective at the same index, so Objectives
            // must hold at least ten entries.
            for (int n = 0; n < 10; n++)
            {
                objectives[n].IsEnabled = this.obj.Objectives[n].IsEnabled;
                objectives[n].Name = this.obj.Objectives[n].Name;
                objectives[n].Magnification = this.obj.Objectives[n].Magnification;
            }
        }

        public void AcceptChanges()
        {
            if (this.obj != null)
            {
                this.obj.Name = this.ctrlName.Text;

                // With nothing selected, StageID keeps its old value.
                var item = this.stageType.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    if (item.Tag == null)
                        this.obj.StageID = "";
                    else
                    {
                        // A Tag that is not a StageBase is treated the same as the None entry.
                        var stage = item.Tag as StageBase;
                        if (stage == null)
                            this.obj.StageID = "";
                        else
                            this.obj.StageID = stage.GUID.ToString();
                    }
                }


                // objectives
                List<Objective> objectives = new List<Objective>();
                objectives.Add(this.ctrlObjective1);
                objectives.Add(this.ctrlObjective2);
                objectives.Add(this.ctrlObjective3);
                objectives.Add(this.ctrlObjective4);
                objectives.Add(this.ctrlObjective5);
                objectives.Add(this.ctrlObjective6);
                objectives.Add(this.ctrlObjective7);
                objectives.Add(this.ctrlObjective8);
                objectives.Add(this.ctrlObjective9);
                objectives.Add(this.ctrlObjective10);

                // Uses the same index pairing as Init, so control n writes to objective n.
                for (int n = 0; n < 10; n++)
                {
                    this.obj.Objectives[n].IsEnabled = objectives[n].IsEnabled;
                    this.obj.Objectives[n].Name = objectives[n].Name;
                    this.obj.Objectives[n].Magnification = objectives[n].Magnification;
                }
            }

            // Runs even when Init was given no microscope.
            Hardware.Hardware.SaveHardware();
        }
    }
}
