using System.Windows;

namespace TrueSuite
{
    /// <summary>
    /// Base of the main window (the root element of MainWindow.xaml).
    /// </summary>
    public class WindowBase : Window
    {
    }
}
