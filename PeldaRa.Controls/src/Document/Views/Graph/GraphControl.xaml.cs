/*
 * Code-behind for a WPF user control; its constructor only loads the markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Controls.Document.Views.Graph
{
    /// <summary>
    /// Interaction logic for GraphControl.xaml
    /// </summary>
    public partial class GraphControl : UserControl
    {
        public GraphControl()
        {
            // Builds the visual tree from the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
