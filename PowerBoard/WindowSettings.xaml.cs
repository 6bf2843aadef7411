/*
 * Edits the seven channel labels: the constructor copies them into text boxes, and Save writes
 * them back to the shared settings, persists them and closes.
 */
using System.Windows;

namespace PowerBoard;

/// <summary>
/// Interaction logic for WindowSettings.xaml
/// </summary>
public partial class WindowSettings : Window
{
    public WindowSettings()
    {
        InitializeComponent();

        // The text box order matches the Labels index and the main control's row order, so index 4
        // is the first IPS row.
        ctrlLaser1.Text = Global.Settings.Labels[0];
        ctrlLaser2.Text = Global.Settings.Labels[1];
        ctrlLaser3.Text = Global.Settings.Labels[2];
        ctrlLaser4.Text = Global.Settings.Labels[3];
        ctrlIPS1.Text = Global.Settings.Labels[4];
        ctrlIPS2.Text = Global.Settings.Labels[5];
        ctrlIPS3.Text = Global.Settings.Labels[6];
    }

    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
        // Closing the window without Save leaves the shared labels unchanged.
        Global.Settings.Labels[0] = ctrlLaser1.Text;
        Global.Settings.Labels[1] = ctrlLaser2.Text;
        Global.Settings.Labels[2] = ctrlLaser3.Text;
        Global.Settings.Labels[3] = ctrlLaser4.Text;
        Global.Settings.Labels[4] = ctrlIPS1.Text;
        Global.Settings.Labels[5] = ctrlIPS2.Text;
        Global.Settings.Labels[6] = ctrlIPS3.Text;
        Global.SaveSettings();

        Close();
    }
}
