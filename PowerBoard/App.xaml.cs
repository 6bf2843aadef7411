using System.Windows;

namespace PowerBoard;

/// <summary>
/// The program's start: opens MainWindow (StartupUri).
/// </summary>
public partial class App : Application
{
}
