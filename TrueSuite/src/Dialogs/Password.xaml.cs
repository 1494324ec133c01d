/*
 * Switches between verify and create mode through ShowCreatePassword, a write-only setter that
 * changes the mode flag, the confirm panel, the title and the hint together. The constructor
 * starts in verify mode. OK_Click checks the entry by mode and sets DialogResult only when the
 * checks pass, so a caller reads PasswordValue only after a true result.
 */
using System.Windows;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for Password.xaml. Asks for the Windows password, or in create mode for
    /// a new one typed twice. Cancel and the close box leave DialogResult false.
    /// </summary>
    public partial class Password : DialogBase
    {
        private bool _createPassword;

        public Password()
        {
            InitializeComponent();
            // Setting the mode here gives the labels their verify-mode text even though the flag
            // is already false.
            ShowCreatePassword = false;
        }

        public bool ShowCreatePassword
        {
            set
            {
                _createPassword = value;
                _ConfirmPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _PasswrodTitle.Text = value ? Properties.Resources.txtCreatePassword : Properties.Resources.txtVerifyPassword;
                _PasswordHintText.Text = value ? Properties.Resources.txtCreatePasswordHintText : string.Empty;
            }
        }

        public string PasswordValue
        {
            get { return _PasswordBox.Password; }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (_createPassword)
            {
                // An empty new password is refused before the two boxes are compared, since two
                // empty boxes would match.
                if (_PasswordBox.Password.Length == 0)
                {
                    _ErrorText.Text = Properties.Resources.txtEmptyPassword;
                    _PasswordBox.Focus();
                    return;
                }
                if (_PasswordBox.Password != _ConfirmPasswordBox.Password)
                {
                    _ErrorText.Text = Properties.Resources.txtErrorPasswordMismatch;
                    // Only the confirm box is cleared, so the first entry stays for the next try.
                    _ConfirmPasswordBox.Clear();
                    _ConfirmPasswordBox.Focus();
                    return;
                }
            }
            else if (!Util.Enrollment.IsWindowsPassword(_PasswordBox.Password))
            {
                _ErrorText.Text = "The password is not correct.";
                // A wrong password is cleared so the user types it again from the start.
                _PasswordBox.Clear();
                _PasswordBox.Focus();
                return;
            }

            DialogResult = true;
        }
    }
}
