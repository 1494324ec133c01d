using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Serialization;
using TrueAPIAdapter;
using TrueSuite.Util;

namespace TrueSuite.Data
{
    /// <summary>
    /// A shortcut of the quick launch: a site (or a local file) with its login card. It is also
    /// the drag data, so its plain values are XML-serializable; a deserialized copy is bound to
    /// no native shortcut and has no card.
    /// </summary>
    public class ShortcutItem : INotifyPropertyChanged
    {
        public delegate void HiddenChangedDelegate(ShortcutItem item);
        public static event HiddenChangedDelegate OnItemDeleted;

        public delegate void UpdatedDockView();
        /// <summary>
        /// Raised when a thumbnail has loaded, so the dock lays its buttons out again.
        /// </summary>
        public static event UpdatedDockView OnUpdatedDockView;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                if (_shortcut != null)
                {
                    _shortcut.TA_Shortcut_SetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Title, value ?? string.Empty);
                }
                Notify("Title");
            }
        }

        public ShortcutKind Kind
        {
            get { return _kind; }
            set
            {
                _kind = value;
                if (_shortcut != null)
                {
                    _shortcut.TA_Shortcut_SetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Category, value.ToString());
                }
                Notify("Kind");
            }
        }

        [XmlIgnore]
        public Uri Uri
        {
            get { return string.IsNullOrEmpty(UriString) ? null : new Uri(UriString, UriKind.RelativeOrAbsolute); }
            set { UriString = value.OriginalString; }
        }

        /// <summary>
        /// A new address may belong to another site, so its login card is looked up again.
        /// </summary>
        public string UriString
        {
            get { return _uriString; }
            set
            {
                _uriString = value;
                if (_shortcut != null)
                {
                    _shortcut.TA_Shortcut_SetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_URL, value ?? string.Empty);
                }
                _cardLoaded = false;
                _card = null;
                _username = null;
                _loginUri = null;
                Notify("UriString");
            }
        }

        /// <summary>
        /// The page the login card was made on; without a card, the shortcut's own address.
        /// </summary>
        public string LoginUriString
        {
            get
            {
                LoadCard();
                return string.IsNullOrEmpty(_loginUri) ? UriString : _loginUri;
            }
        }

        /// <summary>
        /// Bit (1 &lt;&lt; finger index) is set for each finger whose macro launches this site.
        /// </summary>
        public int MacroFinger { get; set; }

        public string UniqueID { get; set; }

        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set { _thumbnailPath = value; ResetThumbnail(); }
        }

        public string ThumbnailFileName
        {
            get { return _thumbnailFileName; }
            set { _thumbnailFileName = value; ResetThumbnail(); }
        }

        public ShortcutIconType IconType
        {
            get
            {
                if (IsShellIconFile(ThumbnailFileName))
                {
                    return ShortcutIconType.Associated;
                }
                return Preloaded ? ShortcutIconType.Preloaded : ShortcutIconType.DownLoaded;
            }
        }

        /// <summary>
        /// Null until the thumbnail thread has loaded it; PropertyChanged tells when.
        /// </summary>
        public ImageSource Thumbnail
        {
            get
            {
                if (_thumbnail == null && !_thumbnailQueued && !string.IsNullOrEmpty(ThumbnailFileName))
                {
                    _thumbnailQueued = true;
                    QueueThumbnail(this);
                }
                return _thumbnail;
            }
        }

        public ImageSource Icon
        {
            get { return Thumbnail; }
        }

        public bool HasIdentityCard
        {
            get
            {
                LoadCard();
                return _card != null;
            }
        }

        public string DefaultUsername
        {
            get
            {
                LoadCard();
                return _username ?? string.Empty;
            }
        }

        /// <summary>
        /// What the list shows for the password: a mask of fixed length, which tells nothing of it.
        /// </summary>
        public string DefaultPassword
        {
            get { return HasIdentityCard ? "********" : string.Empty; }
        }

        public string RealDefaultPassword
        {
            get
            {
                LoadCard();
                return _card == null ? string.Empty : TrueAPI.CardPassword(_card);
            }
        }

        /// <summary>
        /// Writes the login card of this site, creating it when there is none.
        /// </summary>
        public void CreateOrUpdateIdentity(string username, string password)
        {
            LoadCard();
            _card = _trueAPI.WriteCard(_card, LoginUriString, username, password);
            _username = username;
            Notify("HasIdentityCard");
            Notify("DefaultUsername");
            Notify("DefaultPassword");
        }

        /// <summary>
        /// Binds the finger to this site's login card in a native macro, or unbinds it, so that the
        /// finger keeps the shortcut in later runs; a shortcut without a card keeps it for this run only.
        /// </summary>
        internal void WriteMacro(int finger, bool bound)
        {
            LoadCard();
            if (_card != null)
            {
                _trueAPI.WriteMacro(_card, finger, bound);
            }
        }

        /// <summary>
        /// Hides the shortcut in the identity; listeners drop it from their lists.
        /// </summary>
        public void Delete()
        {
            if (_shortcut != null)
            {
                _shortcut.TA_Shortcut_SetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Hidden, true);
            }
            if (OnItemDeleted != null)
            {
                OnItemDeleted(this);
            }
        }

        /// <summary>
        /// Prints this site's login, once the user has verified, since it shows the password.
        /// </summary>
        public void Print()
        {
            if (_trueAPI == null || !_trueAPI.GetAuthentication())
            {
                return;
            }
            PrintDialog dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                ShortcutPaginator paginator = new ShortcutPaginator(new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight), new Thickness(96));
                paginator.AddElement(GetPrintElement());
                dialog.PrintDocument(paginator, Title);
            }
        }

        /// <summary>
        /// The printed block of this site: its name, login page, username and password.
        /// </summary>
        public UIElement GetPrintElement()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock(new Bold(new Run(Title))) { FontSize = 16 });
            AddPrintLine(panel, Properties.Resources.txtWebsite, LoginUriString);
            AddPrintLine(panel, Properties.Resources.txtUsername, DefaultUsername);
            AddPrintLine(panel, Properties.Resources.txtPassword, RealDefaultPassword);

            Border border = new Border();
            border.BorderBrush = Brushes.Gray;
            border.BorderThickness = new Thickness(0, 0, 0, 1);
            border.Padding = new Thickness(0, 6, 0, 6);
            border.Child = panel;
            return border;
        }

        public static void ShutdownThumbnailThread()
        {
            Thread thread;
            lock (_thumbnailQueue)
            {
                _thumbnailQueue.CompleteAdding();
                thread = _thumbnailThread;
            }
            if (thread != null)
            {
                thread.Join(1000);
            }
        }

        internal bool Preloaded { get; set; }

        /// <summary>
        /// Binds the item to its native shortcut; from then on Title, Kind and Delete write to it.
        /// </summary>
        internal void Attach(TrueAPI trueAPI, TA_Shortcut shortcut)
        {
            _trueAPI = trueAPI;
            _shortcut = shortcut;
        }

        private void LoadCard()
        {
            if (_cardLoaded || _trueAPI == null)
            {
                return;
            }
            _cardLoaded = true;
            _card = _trueAPI.FindCard(UriString);
            if (_card != null)
            {
                _username = _card.TA_Card_GetProperty(TA_Card_Property.TA_Card_Prop_Username);
                _loginUri = _card.TA_Card_GetProperty(TA_Card_Property.TA_Card_Prop_URL);
            }
        }

        private static void AddPrintLine(Panel panel, string label, string value)
        {
            TextBlock line = new TextBlock(new Bold(new Run(label + "  ")));
            line.Inlines.Add(new Run(value));
            line.TextWrapping = TextWrapping.Wrap;
            panel.Children.Add(line);
        }

        private void Notify(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region Thumbnail thread

        private void ResetThumbnail()
        {
            _thumbnail = null;
            _thumbnailQueued = false;
            Notify("Thumbnail");
            Notify("Icon");
        }

        private void SetThumbnail(ImageSource image)
        {
            _thumbnail = image;
            Notify("Thumbnail");
            Notify("Icon");
            if (OnUpdatedDockView != null)
            {
                OnUpdatedDockView();
            }
        }

        private static bool IsShellIconFile(string fileName)
        {
            string ext = Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant();
            return ext == ".lnk" || ext == ".exe";
        }

        private static void QueueThumbnail(ShortcutItem item)
        {
            lock (_thumbnailQueue)
            {
                if (_thumbnailQueue.IsAddingCompleted)
                {
                    return;
                }
                if (_thumbnailThread == null)
                {
                    // STA for the shell's icon extraction.
                    _thumbnailThread = new Thread(ThumbnailThreadProc);
                    _thumbnailThread.IsBackground = true;
                    _thumbnailThread.SetApartmentState(ApartmentState.STA);
                    _thumbnailThread.Start(Application.Current.Dispatcher);
                }
                _thumbnailQueue.Add(item);
            }
        }

        private static void ThumbnailThreadProc(object uiDispatcher)
        {
            foreach (ShortcutItem item in _thumbnailQueue.GetConsumingEnumerable())
            {
                ImageSource image = LoadThumbnail(Path.Combine(item.ThumbnailPath ?? string.Empty, item.ThumbnailFileName));
                if (image != null)
                {
                    ((Dispatcher)uiDispatcher).BeginInvoke(new Action(delegate { item.SetThumbnail(image); }));
                }
            }
        }

        /// <summary>
        /// A frozen image, so the UI thread may use it: the shell's icon for a link or program,
        /// else the image file itself.
        /// </summary>
        private static ImageSource LoadThumbnail(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                if (!IsShellIconFile(path))
                {
                    return LoadImageFile(path);
                }
                using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(path))
                {
                    BitmapSource image = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    image.Freeze();
                    return image;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, "ShortcutItem", "Thumbnail not loaded: " + path, ex);
                return null;
            }
        }

        /// <summary>
        /// An image file read whole and frozen, so any thread may use it and the file stays free.
        /// </summary>
        internal static BitmapImage LoadImageFile(string path)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(path, UriKind.Absolute);
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }

        private static readonly BlockingCollection<ShortcutItem> _thumbnailQueue = new BlockingCollection<ShortcutItem>();
        private static Thread _thumbnailThread;

        #endregion

        private string _title;
        private string _uriString;
        private ShortcutKind _kind = ShortcutKind.Personal;
        private string _thumbnailPath;
        private string _thumbnailFileName;
        private ImageSource _thumbnail;
        private bool _thumbnailQueued;
        private TrueAPI _trueAPI;
        private TA_Shortcut _shortcut;
        private TA_Card _card;
        private bool _cardLoaded;
        private string _username;
        private string _loginUri;
    }
}
