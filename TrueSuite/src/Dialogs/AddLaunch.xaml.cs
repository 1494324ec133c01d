using System.Windows;
using TrueSuite.Controls.Hand;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for AddLaunch.xaml. Offers the quick launch list; the caller adds the
    /// selected shortcut to the finger named by FingerType.
    /// </summary>
    public partial class AddLaunch : DialogBase
    {
        public AddLaunch()
        {
            InitializeComponent();
            _QuickLaunchComboBox.ItemsSource = ((MainWindow)Application.Current.MainWindow).QuickLaunchList;
        }

        public FingerType FingerType { get; set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
