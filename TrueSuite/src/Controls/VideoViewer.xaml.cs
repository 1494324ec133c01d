using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace TrueSuite.Controls
{
    /// <summary>
    /// Interaction logic for VideoViewer.xaml
    /// </summary>
    public partial class VideoViewer : UserControl
    {
        public delegate void MediaEnded();
        public event MediaEnded OnMediaEnded;

        public delegate void MediaFailed(Exception errorException);
        public event MediaFailed OnMediaFailed;

        public VideoViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Plays a video given relative to the program's folder. Clearing Source first makes a
        /// repeated path load and play again from the start.
        /// </summary>
        public void PlayMedia(string relativePath)
        {
            string folder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            _MediaElement.Source = null;
            _MediaElement.Source = new Uri(Path.Combine(folder, relativePath));
            _MediaElement.Play();
        }

        private void _MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            if (OnMediaEnded != null)
            {
                OnMediaEnded();
            }
        }

        private void _MediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (OnMediaFailed != null)
            {
                OnMediaFailed(e.ErrorException);
            }
        }
    }
}
