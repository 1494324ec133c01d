/*
 * Shows four check boxes bound to the settings object. OK pushes each box's state into its
 * setting; nothing here saves the settings.
 */
using System.Windows;
using System.Windows.Controls;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for Personalization.xaml
    /// </summary>
    public partial class Personalization : DialogBase
    {
        public Personalization()
        {
            InitializeComponent();
            DataContext = TrueSuite.Properties.Settings.Default;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            foreach (CheckBox box in new CheckBox[] { _FastUserSwitchCheck, _QuickLaunchCheck, _LEDCheck, _WebsiteLogonCheck })
            {
                // Copies the box's checked state into the bound setting only when OK is pressed.
                box.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            }

            DialogResult = true;
        }
    }
}
