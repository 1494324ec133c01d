using System;
using System.Windows;
using System.Windows.Controls;
using TrueSuite.Data;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for AddWebsite.xaml. Adds a website to the native store and to the quick
    /// launch list; the caller refreshes the views after the dialog closes.
    /// </summary>
    public partial class AddWebsite : DialogBase
    {
        public AddWebsite()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks the name and address typed in a site dialog: the address, or null with the error
        /// shown.
        /// </summary>
        internal static Uri CheckSite(TextBox titleBox, TextBox uriBox, TextBlock errorText)
        {
            string address = uriBox.Text.Trim();
            // An address typed without a scheme, such as "www.example.com", is taken as http.
            if (address.Length > 0 && !address.Contains("://"))
            {
                address = "http://" + address;
            }

            Uri uri;
            if (titleBox.Text.Trim().Length == 0)
            {
                errorText.Text = Properties.Resources.txtWebNameError;
                titleBox.Focus();
                return null;
            }
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
            {
                errorText.Text = Properties.Resources.txtInvalidWebFormat;
                uriBox.Focus();
                return null;
            }
            return uri;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Uri uri = CheckSite(_TitleBox, _UriBox, _ErrorText);
            if (uri == null)
            {
                return;
            }

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            ShortcutItem item = new ShortcutItem();
            item.Title = _TitleBox.Text.Trim();
            item.Uri = uri;
            item.Kind = ShortcutKind.Personal;
            item.MacroFinger |= mainWindow.TrueAPI.MacroFinger(item.UriString);
            item.UniqueID = Guid.NewGuid().ToString();
            mainWindow.TrueAPI.AddShortcut(item);
            mainWindow.QuickLaunchList.Add(item);

            DialogResult = true;
        }
    }
}
