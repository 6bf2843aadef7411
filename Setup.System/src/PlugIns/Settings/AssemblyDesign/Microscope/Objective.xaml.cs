/*
 * Editor for one objective. Each property reads or writes a child control directly, so the values
 * live only in the UI. The one value held in a field is the Header text, which is also shown as
 * the enable checkbox's caption.
 */
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Microscope
{
    /// <summary>
    /// Interaction logic for Objective.xaml
    /// </summary>
    public partial class Objective : UserControl
    {
        private string title = "#1";

        public Objective()
        {
            InitializeComponent();
        }

        public string Header
        {
            get { return title; }
            // Keeps the text and also shows it as the checkbox caption.
            set { title = value; ctrlIsEnabled.Content = value; }
        }

        public bool IsEnabled
        {
            // Reads the checkbox's nullable state through Value, so it relies on the box holding
            // true or false.
            get { return ctrlIsEnabled.IsChecked.Value; }
            set { ctrlIsEnabled.IsChecked = value; }
        }

        public double Magnification
        {
            get { return ctrlMagnification.Value; }
            // The value is cast to int before it reaches the editor, so a magnification of 2.7 is
            // handed over as 2.
            set { ctrlMagnification.Value = (int)value; }
        }

        public string Name
        {
            get { return ctrlName.Text; }
            set { ctrlName.Text = value; }
        }

        public double Factor
        {
            get { return ctrlFactor.Value; }
            set { ctrlFactor.Value = value; }
        }

        public double OffsetX
        {
            get { return ctrlOffsetX.Value; }
            set { ctrlOffsetX.Value = value; }
        }
        public double OffsetY
        {
            get { return ctrlOffsetY.Value; }
            set { ctrlOffsetY.Value = value; }
        }
    }
}
