using System.Reflection;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml. Shows the program's name and version.
    /// </summary>
    public partial class AboutBox : DialogBase
    {
        public AboutBox()
        {
            InitializeComponent();

            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            _ProductText.Text = name.Name;
            _VersionText.Text = "Version " + name.Version;
        }
    }
}
