using System.Windows;
using TrueSuite.Properties;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for UserRegistration.xaml. Edits the user's details kept in the settings
    /// and in the identity.
    /// </summary>
    public partial class UserRegistration : DialogBase
    {
        public UserRegistration()
        {
            InitializeComponent();

            _FullNameBox.Text = Settings.Default.FullName;
            _EmailBox.Text = Settings.Default.Email;
            _CountryBox.Text = Settings.Default.Country;
            _ZipBox.Text = Settings.Default.Zip;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.FullName = _FullNameBox.Text.Trim();
            Settings.Default.Email = _EmailBox.Text.Trim();
            Settings.Default.Country = _CountryBox.Text.Trim();
            Settings.Default.Zip = _ZipBox.Text.Trim();
            // The same rule as MainWindow.UpdateHCard: a name or an email makes the user registered.
            Settings.Default.Registered = Settings.Default.FullName != string.Empty || Settings.Default.Email != string.Empty;
            Settings.Default.Save();

            // The identity keeps them too: MainWindow.UpdateHCard reads them back from it at each start.
            TrueAPI trueAPI = (Application.Current.MainWindow as MainWindow).TrueAPI;
            trueAPI.SetIdentityProperty(TrueAPIAdapter.TA_Identity_Property.TA_Identity_FullName, Settings.Default.FullName);
            trueAPI.SetIdentityProperty(TrueAPIAdapter.TA_Identity_Property.TA_Identity_Email, Settings.Default.Email);
            trueAPI.SetIdentityProperty(TrueAPIAdapter.TA_Identity_Property.TA_Identity_Country, Settings.Default.Country);
            trueAPI.SetIdentityProperty(TrueAPIAdapter.TA_Identity_Property.TA_Identity_ZIP, Settings.Default.Zip);

            DialogResult = true;
        }
    }
}
