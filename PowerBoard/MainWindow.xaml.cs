/*
 * Loads settings and connects the control to the configured address when the window loads, and
 * saves settings when it unloads.
 */
using System.Windows;

namespace PowerBoard;

public partial class MainWindow : Window
{
	public MainWindow()
    {
		// Required to initialize variables
		InitializeComponent();

		this.Loaded += MainWindow_Loaded;
		this.Unloaded += MainWindow_Unloaded;
    }

	private void MainWindow_Loaded(object sender, RoutedEventArgs e)
	{
        Global.LoadSettings();
		ctrlMain.Init(Global.Settings.IP);
    }

	private void MainWindow_Unloaded(object sender, RoutedEventArgs e)
	{
		Global.SaveSettings();
	}

	private void btnSettings_Click(object sender, RoutedEventArgs e)
	{
		var wnd = new WindowSettings()
		{ 
			Owner = this,
		};
		wnd.ShowDialog();

		// The dialog edits labels in place, so rows are laid out again after it closes.
		ctrlMain.UpdateControls();
	}
}
