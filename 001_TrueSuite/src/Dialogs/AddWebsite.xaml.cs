using System;
using System.Windows;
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

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            string title = _TitleBox.Text.Trim();
            string address = _UriBox.Text.Trim();
            // An address typed without a scheme, such as "www.example.com", is taken as http.
            if (address.Length > 0 && !address.Contains("://"))
            {
                address = "http://" + address;
            }

            Uri uri;
            if (title.Length == 0)
            {
                _ErrorText.Text = "Please type a name for the website.";
                _TitleBox.Focus();
                return;
            }
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
            {
                _ErrorText.Text = "Please type a valid web address.";
                _UriBox.Focus();
                return;
            }

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            ShortcutItem item = new ShortcutItem();
            item.Title = title;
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
