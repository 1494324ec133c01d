/*
 * Handles the main menu. Each click opens a dialog, plays a how-to video in the main window's
 * _DetailViewer, opens the web store or the local help page through the shell, or calls into
 * MainWindow to check for updates or print. The static MainWindow._sensorConnected flag chooses
 * between the sensor and the sensorless videos and help pages, and decides which help video items
 * are visible. When the browser cannot be started, the failure is logged and the user is warned in
 * a message box that is right-aligned and right-to-left for Arabic and Hebrew.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using TrueSuite.Data;
using TrueSuite.Util;
using TrueSuite.Dialogs;

using System.Globalization;
using TrueSuite.Properties;

namespace TrueSuite.Controls
{
	/// <summary>
	/// Interaction logic for MainMenu.xaml
	/// </summary>
	public partial class MainMenu : UserControl
	{
        /// <summary>
        /// Main window used by every handler that plays media, checks for updates, prints or reads
        /// QuickLaunchList; the `as` cast leaves it null if the application's main window is not a
        /// MainWindow.
        /// </summary>
        MainWindow _MainWindow;

		public MainMenu()
		{
			this.InitializeComponent();
            // Read only once, so this control must be created after Application.Current.MainWindow
            // has been set to the MainWindow instance, or every handler that uses _MainWindow
            // fails.
            _MainWindow = Application.Current.MainWindow as MainWindow;
		}

        private void Personalization_Click(object sender, RoutedEventArgs e)
        {
            Personalization dialog = new Personalization();
            dialog.ShowDialog();
        }

        /// <summary>
        /// Plays the sensor or the sensorless variant of the quick-launch video; the add-site
        /// handler below makes the same choice.
        /// </summary>
        private void HowToLaunch_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow._sensorConnected == true) {   
                _MainWindow._DetailViewer.PlayMedia("Resources\\Video\\QuickLaunch.wmv");
            } else {
                _MainWindow._DetailViewer.PlayMedia("Resources\\Video\\QuickLaunchForBiometricless.wmv");
            }
        }

        private void HowToAdd_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow._sensorConnected == true) {
                _MainWindow._DetailViewer.PlayMedia("Resources\\Video\\addsite.wmv");
            } else {
                _MainWindow._DetailViewer.PlayMedia("Resources\\Video\\addsiteForBiometricless.wmv");
            }
        }

        /// <summary>
        /// There is only one enrollment video; MenuItem_SubmenuOpened_Help collapses this item when
        /// no sensor is connected.
        /// </summary>
        private void HowToEnroll_Click(object sender, RoutedEventArgs e)
        {
            _MainWindow._DetailViewer.PlayMedia("Resources\\Video\\Enrollment.wmv");
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            AboutBox dialog = new TrueSuite.Dialogs.AboutBox();
            dialog.ShowDialog();

        }

        private void VIP_Click(object sender, RoutedEventArgs e)
        {
            VIP dialog = new VIP();
            dialog.ShowDialog();
        }

        private void WebStore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string tba = "tshpstore";
                // The payload is "s;", the tba value and the UI culture name joined by semicolons,
                // for example s;tshpstore;fr-FR; the result of RijndaelSimple.Encrypt on it
                // becomes the data query value.
                string src = "s;" + tba + ";" + CultureInfo.CurrentUICulture.ToString();
                ProcessStartInfo sInfo = new ProcessStartInfo("http://redirect.example/gather.aspx?data=" + RijndaelSimple.Encrypt(src));
                sInfo.CreateNoWindow = false;
                // With UseShellExecute the shell opens the URL in the default browser; if no
                // application is associated, Process.Start throws the Win32Exception handled
                // below.
                sInfo.UseShellExecute = true;
                sInfo.WindowStyle = ProcessWindowStyle.Maximized;
                Process.Start(sInfo);
            }
            catch (System.ComponentModel.Win32Exception webExcep)
            {
                // Logs the failure and then tells the user to set a default browser; the message
                // box title is the sensorless or the full product name.
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, string.Format("{0} in launching web store", webExcep.ToString()));
                
                // Reduces the UI culture to its neutral language, e.g. he-IL becomes he, so that
                // one comparison covers every regional variant of Arabic and Hebrew.
                string culture = CultureInfo.CurrentUICulture.IsNeutralCulture ? CultureInfo.CurrentUICulture.Name : CultureInfo.CurrentUICulture.Parent.Name;
                if ((culture == "ar") || (culture == "he"))
                {
                    if (TrueSuite.Properties.Settings.Default.IsBiometriclessVersion)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, TrueSuite.Properties.Settings.Default.AppPEFullName,
                        MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, TrueSuite.Properties.Settings.Default.AppFullName,
                        MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    }
                }
                else
                {
                    if (TrueSuite.Properties.Settings.Default.IsBiometriclessVersion)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, TrueSuite.Properties.Settings.Default.AppPEFullName,
                        MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, TrueSuite.Properties.Settings.Default.AppFullName,
                        MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
            }
        }

        private void Updates_Click(object sender, RoutedEventArgs e)
        {
            // Not the scheduled check: CheckUpdate.exe starts without the "Scheduled" argument.
            _MainWindow.CheckSoftwareUpdate(false);
        }

        private void PrintAll_Click(object sender, RoutedEventArgs e)
        {
            _MainWindow.PrintWebShortcutItems();
        }

        /// <summary>
        /// Builds a localized path from a format whose {0} is the culture, trying the full UI
        /// culture name, then its parent, then a mapped neutral name. The last candidate is
        /// returned even if it does not exist, so callers must check File.Exists. Example for
        /// ca-ES: ...\ca-ES_help, then ...\ca_help, then ca is mapped to es, giving ...\es_help.
        /// </summary>
        private static string GetFilePathForCurrentCulture(string strFormat)
        {
            string strFilePath = string.Format(strFormat, CultureInfo.CurrentUICulture.Name);
            if (!File.Exists(strFilePath))
            {
                strFilePath = string.Format(strFormat, CultureInfo.CurrentUICulture.Parent.Name);
            }
            if (!File.Exists(strFilePath))
            {
                string culture = CultureInfo.CurrentUICulture.IsNeutralCulture ? CultureInfo.CurrentUICulture.Name : CultureInfo.CurrentUICulture.Parent.Name;
                // Galician, Basque and Catalan fall back to the Spanish files.
                if ((culture.ToLower() == "gl") || (culture.ToLower() == "gl-ES") ||
                    (culture.ToLower() == "eu") || (culture.ToLower() == "eu-ES") ||
                    (culture.ToLower() == "ca") || (culture.ToLower() == "ca-ES"))
                {
                    culture = "es";
                }
                else if (culture.ToLower() == "pt")
                {
                    // For Portuguese the full name is kept, e.g. pt-BR, which gives the same path
                    // as the first candidate.
                    culture = CultureInfo.CurrentUICulture.Name;
                }
                strFilePath = string.Format(strFormat, culture);
            }
            return strFilePath;
        }

        private void MoreHelp_Click(object sender, RoutedEventArgs e)
        {
            LaunchHelp();
        }

        /// <summary>
        /// Static, so it needs no MainMenu instance. Reads the install folder from the TBA_HOME
        /// value under HKLM, picks the most specific help index.html that exists and opens it
        /// through the shell. Nothing happens if the key or the value is missing.
        /// </summary>
        public static void LaunchHelp()
        {
            try
            {
                using RegistryKey rk = Registry.LocalMachine.OpenSubKey("Software\\RenviNia\\TrueSuite");
                if (rk != null)
	            {
                    // Convert.ToString turns a missing value into an empty string, so the empty
                    // check also covers that case. TBAHome is joined to Help\ with no separator,
                    // so the stored value must end with a backslash.
                    string TBAHome = Convert.ToString(rk.GetValue("TBA_HOME"));
                    if (TBAHome != null && TBAHome != "")
                    {
                        LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "Software\\RenviNia\\TrueSuite\\TBA_HOME found");
                        // With a sensor, only the Help tree is searched, falling back to en-US.
                        // Without one, Help_Desktop is preferred over Help for the user's culture,
                        // then en-US in Help_Desktop, and finally en-US in Help.
                        string strHelpFilePath;
                        // start index.htm
                        if (MainWindow._sensorConnected == true)
			            {
                            strHelpFilePath = GetFilePathForCurrentCulture(TBAHome + "Help\\{0}_help\\index.html");
                            if (!File.Exists(strHelpFilePath))
                            {
                                strHelpFilePath = TBAHome + "Help\\en-US_help\\index.html";
                            }
                        }
                        else
                        {
                            // Example: with TBA_HOME C:\App\ and de-DE, the first try is
                            // C:\App\Help_Desktop\de-DE_help\index.html.
                            strHelpFilePath = GetFilePathForCurrentCulture(TBAHome + "Help_Desktop\\{0}_help\\index.html");
                            if (!File.Exists(strHelpFilePath))
                            {
                                strHelpFilePath = GetFilePathForCurrentCulture(TBAHome + "Help\\{0}_help\\index.html");
                            }
                            if (!File.Exists(strHelpFilePath))
                            {
                                strHelpFilePath = TBAHome + "Help_Desktop\\en-US_help\\index.html";
                                if (!File.Exists(strHelpFilePath))
                                {
                                    strHelpFilePath = TBAHome + "Help\\en-US_help\\index.html";
                                }
                            }
                        }

                        // If even the last en-US fallback is missing, only an error is logged and
                        // no browser is started.
                        if (File.Exists(strHelpFilePath))
                        {
                            // Before launching, the current user's UserChoice key for .html is
                            // opened, created if absent, and given a Progid value when it has
                            // none. The file is launched whether or not the key could be obtained.
                            RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\.html\\UserChoice");
                            if (userChoiceKey == null)
                            {
                                userChoiceKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\.html\\UserChoice");
                            }
                            if (userChoiceKey != null)
                            {
                                if (userChoiceKey.GetValue("Progid") == null)
                                {
                                    // The key was opened read-only, so it is opened writable
                                    // only here, where a value is written.
                                    using (RegistryKey writableKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\.html\\UserChoice", true))
                                    {
                                        writableKey.SetValue("Progid", "IE.AssocFile.HTM");
                                    }
                                }
                                userChoiceKey.Close();
                                Process.Start(new ProcessStartInfo(strHelpFilePath) { UseShellExecute = true });
                            }
                            else
                            {
                                Process.Start(new ProcessStartInfo(strHelpFilePath) { UseShellExecute = true });
                            }
                        }
                        else
                        {
                            LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, strHelpFilePath + "not exist");
                        }
                    }
                    rk.Close();
	            }
            }
            catch (System.ComponentModel.Win32Exception webExcep)
            {
               // Only Win32Exception is caught, as raised by Process.Start when nothing is
               // associated with .html; other exceptions reach the caller. The same
               // culture-dependent warning as in WebStore_Click follows.
               LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, "MainMenu.MoreHelp_Click", "threw", webExcep);
                string culture = CultureInfo.CurrentUICulture.IsNeutralCulture ? CultureInfo.CurrentUICulture.Name : CultureInfo.CurrentUICulture.Parent.Name;
                if ((culture == "ar") || (culture == "he"))
                {
                    if (TrueSuite.Properties.Settings.Default.IsBiometriclessVersion)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, TrueSuite.Properties.Settings.Default.AppPEFullName,
                        MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, TrueSuite.Properties.Settings.Default.AppFullName,
                        MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    }
                }
                else
                {
                    if (TrueSuite.Properties.Settings.Default.IsBiometriclessVersion)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, TrueSuite.Properties.Settings.Default.AppPEFullName,
                        MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, TrueSuite.Properties.Settings.Default.AppFullName,
                        MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
            }
        }

        /// <summary>
        /// Runs each time the submenu holding Print All opens, so the item tracks QuickLaunchList
        /// at that moment. It is enabled only if some item that is not an application, action or
        /// folder shortcut has an identity card; the loop stops at the first such item, and an
        /// empty list disables it.
        /// </summary>
        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            bool hasIdentityCard = false;
            foreach (ShortcutItem item in _MainWindow.QuickLaunchList)
            {
                if (item.Kind != ShortcutKind.Application && item.Kind != ShortcutKind.Action && item.Kind != ShortcutKind.Folder &&
                    item.HasIdentityCard == true)
                {
                    hasIdentityCard = true;
                    break;
                }
            }
            if (hasIdentityCard == false)
            {
                _PrintAll.IsEnabled = false;
            }
            else
            {
                _PrintAll.IsEnabled = true;
            }
        }

        /// <summary>
        /// Without a sensor, only the enrollment video item is collapsed; the launch and add-site
        /// items keep their visibility and play their sensorless videos when clicked. With a
        /// sensor, all three items are made visible.
        /// </summary>
        private void MenuItem_SubmenuOpened_Help(object sender, RoutedEventArgs e)
        {
            if(MainWindow._sensorConnected == false)
                {
                    _EnrollVedio.Visibility = Visibility.Collapsed;
                }
            else
                {
                    _EnrollVedio.Visibility = Visibility.Visible;
                    _AddVedio.Visibility = Visibility.Visible;
                    _LaunchVedio.Visibility = Visibility.Visible;
                }
        }
    }
}
