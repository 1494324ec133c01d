using System;
using System.Windows;
using TrueSuite.Data;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for ShortcutItemDetail.xaml. Edits the ShortcutItem set as DataContext;
    /// nothing changes unless OK is pressed.
    /// </summary>
    public partial class ShortcutItemDetail : DialogBase
    {
        // The values shown on opening, to tell whether the login was changed.
        private string _username;
        private string _password;

        public ShortcutItemDetail()
        {
            InitializeComponent();
        }

        private void ShortcutItemDetail_Loaded(object sender, RoutedEventArgs e)
        {
            ShortcutItem item = (ShortcutItem)DataContext;
            _TitleBox.Text = item.Title;
            _UriBox.Text = item.UriString;
            _UsernameBox.Text = item.DefaultUsername;
            _PasswordBox.Password = item.RealDefaultPassword;
            _username = _UsernameBox.Text;
            _password = _PasswordBox.Password;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            ShortcutItem item = (ShortcutItem)DataContext;
            Uri uri = AddWebsite.CheckSite(_TitleBox, _UriBox, _ErrorText);
            if (uri == null)
            {
                return;
            }

            item.Title = _TitleBox.Text.Trim();
            bool uriChanged = uri.OriginalString != item.UriString;
            if (uriChanged)
            {
                item.Uri = uri;
            }
            // A new address drops the item's card, so the login shown is written for it again.
            if (_UsernameBox.Text != _username || _PasswordBox.Password != _password
                || (uriChanged && (_UsernameBox.Text.Length > 0 || _PasswordBox.Password.Length > 0)))
            {
                item.CreateOrUpdateIdentity(_UsernameBox.Text, _PasswordBox.Password);
            }

            DialogResult = true;
        }
    }
}
