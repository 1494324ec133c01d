namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml. Shows the program's name, which DialogBase chose as
    /// the caption, and its version from the settings.
    /// </summary>
    public partial class AboutBox : DialogBase
    {
        public AboutBox()
        {
            InitializeComponent();

            _ProductText.Text = Properties.Resources.txtAboutTitle + " " + Title;
            _VersionText.Text = Properties.Resources.txtVersion + " " + Properties.Settings.Default.Version + "." + Properties.Settings.Default.Build;
        }
    }
}
