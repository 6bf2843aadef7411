/*
 * A panel that stays hidden at run time until SetText fills in its title and description. Close
 * hides it again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PeldaRa.Controls.General
{
    /// <summary>
    /// Interaction logic for InfoButton.xaml
    /// </summary>
    public partial class InfoButton : UserControl
    {
        public InfoButton()
        {
            InitializeComponent();
            // In the designer the panel stays visible, so its layout can be seen while editing.
            if (DesignerProperties.GetIsInDesignMode(this))
                this.Visibility = Visibility.Visible;
            else
                this.Visibility = Visibility.Hidden;

        }

        public void SetText(string title, string description)
        {
            this.textTitle.Text = title;
            this.textDescription.Text = description;
            this.Visibility = Visibility.Visible;
        }

        public void Close()
        {
            this.Visibility = Visibility.Hidden;
        }

        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
