using System;
using System.IO;
using System.Windows;

namespace TrueSuite
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public delegate void StyleChangedDelegate();

        /// <summary>
        /// Raised after a theme has been merged into the application resources.
        /// </summary>
        public static event StyleChangedDelegate OnStyleChanged;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The window registers itself as Application.MainWindow in its constructor, which the
            // controls built by its InitializeComponent rely on.
            new MainWindow().Show();
        }

        /// <summary>
        /// Merges the theme named by CurrentTheme, or the DefaultTheme when none is set or the
        /// named one cannot be found, and raises OnStyleChanged.
        /// </summary>
        public void LoadDefaultTheme()
        {
            string theme = TrueSuite.Properties.Settings.Default.CurrentTheme;
            if (string.IsNullOrEmpty(theme))
            {
                theme = TrueSuite.Properties.Settings.Default.DefaultTheme;
            }

            ResourceDictionary dictionary;
            try
            {
                dictionary = LoadTheme(theme);
            }
            catch (IOException)
            {
                dictionary = LoadTheme(TrueSuite.Properties.Settings.Default.DefaultTheme);
            }

            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(dictionary);

            if (OnStyleChanged != null)
            {
                OnStyleChanged();
            }
        }

        private static ResourceDictionary LoadTheme(string name)
        {
            return (ResourceDictionary)LoadComponent(new Uri("/TrueSuite;component/src/Themes/" + name + ".xaml", UriKind.Relative));
        }
    }
}
