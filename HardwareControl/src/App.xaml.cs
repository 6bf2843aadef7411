using System.Windows;

namespace HardwareControl
{
    public partial class App : Application
    {
    }

}
