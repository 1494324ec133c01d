using System.Windows;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Base of the modal dialogs: captioned with the program's name, kept out of the taskbar and
    /// owned by the main window once that is on screen.
    /// </summary>
    public class DialogBase : Window
    {
        public DialogBase()
        {
            if (TrueSuite.Properties.Settings.Default.IsBiometriclessVersion)
            {
                Title = TrueSuite.Properties.Settings.Default.AppPEFullName;
            }
            else
            {
                Title = TrueSuite.Properties.Settings.Default.AppFullName;
            }

            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // A window can only own another after it has been shown.
            Window mainWindow = Application.Current.MainWindow;
            if (mainWindow != null && mainWindow.IsVisible)
            {
                Owner = mainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }
    }
}
