using System.Windows;

namespace PeldaRa
{
    /// <summary>
    /// The program's start: the arguments are files to open; the splash window starts the main
    /// window.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Global.StartupArgs.AddRange(e.Args);
            new SplashWindow().Show();
        }
    }
}
