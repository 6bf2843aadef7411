using System.Windows;
using System.Windows.Threading;

namespace PeldaRa
{
    /// <summary>
    /// The program's start: the arguments are files to open; the splash window starts the main
    /// window. An exception that reaches the dispatcher opens the report window.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Global.StartupArgs.AddRange(e.Args);
            new SplashWindow().Show();
        }

        /// <summary>
        /// Shows the exception's text in the report window, from which the user can mail it; the
        /// program then goes on.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            WindowExceptionSend window = new WindowExceptionSend();
            window.ctrlMessage.Text = e.Exception.ToString();
            window.ShowDialog();
            e.Handled = true;
        }
    }
}
