using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using TrueAPIAdapter;
using TrueSuite.Data;
using TrueSuite.Util;

namespace TrueSuite
{
    /// <summary>
    /// Thrown when the native credential API does not start.
    /// </summary>
    public class TrueAPIInitFailedException : Exception
    {
        public TrueAPIInitFailedException(Exception inner)
            : base("The native credential API failed to start.", inner)
        {
        }
    }

    /// <summary>
    /// The program's one way into the native credential API: the context started with the
    /// program's certificate, and the identity of the signed-in user with its shortcuts, login
    /// cards and finger macros.
    /// </summary>
    public class TrueAPI
    {
        public enum OTP_TYPE
        {
            OTP_TYPE_NONE = 0,
            OTP_TYPE_VIP = 1
        }

        /// <summary>
        /// Read once when the API starts; static because views test it without a TrueAPI at hand.
        /// </summary>
        public static OTP_TYPE OTPType
        {
            get { return _otpType; }
        }

        public TrueAPI()
        {
            try
            {
                _context = TA_Context.TA_Initialize(TA_TrueAPI._TA_CERTIFICATE_DEFAULT);
                _identity = _context.TA_GetIdentity();
                _otpType = (OTP_TYPE)(UInt32)_context.TA_GetProperty(TA_API_Context_Property.TA_API_OTP_Type);
            }
            catch (Exception ex)
            {
                // A missing native library fails the start the same way as a refused one.
                throw new TrueAPIInitFailedException(ex);
            }
        }

        public string GetIdentityProperty(TA_Identity_Property prop)
        {
            return _identity.TA_Identity_GetProperty(prop);
        }

        public void SetIdentityProperty(TA_Identity_Property prop, string value)
        {
            _identity.TA_Identity_SetProperty(prop, new TA_Property(prop, value));
        }

        public void SetUserEnrolledFlag(bool enrolled)
        {
            _identity.TA_Identity_SetProperty(TA_Identity_Property.TA_Id_User_Enrolled, enrolled);
        }

        public bool GetUserEnrolledFlag()
        {
            return _identity.TA_Identity_GetProperty(TA_Identity_Property.TA_Id_User_Enrolled);
        }

        /// <summary>
        /// The outcome of the single sign-on at Windows logon: 1 signed in, 0 refused. Any other
        /// value (sign-on off, or not tried) leaves it to GetAuthentication.
        /// </summary>
        public int GetSOAuthentication()
        {
            if (!_context.TA_GetProperty(TA_API_Context_Property.TA_API_SsoEnabled))
            {
                return -1;
            }
            return (int)_context.TA_GetProperty(TA_API_Context_Property.TA_API_Authenticated);
        }

        /// <summary>
        /// Asks the user to verify, with the native prompt owned by the main window; false when
        /// the user is refused or cancels.
        /// </summary>
        public bool GetAuthentication()
        {
            try
            {
                if (Application.Current.MainWindow != null)
                {
                    IntPtr owner = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                    _context.TA_SetProperty(TA_API_Context_Property.TA_API_ParentWindowHandle, (UInt64)owner.ToInt64());
                }
                _context.TA_Authenticate();
                return true;
            }
            catch (TA_Exception ex)
            {
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Information, "TrueAPI", "Authentication refused", ex);
                return false;
            }
        }

        /// <summary>
        /// Reads which fingers launch which site: each macro binds a finger to a login card, and
        /// the card's URL names the site. A finger sets bit (1 &lt;&lt; finger index).
        /// </summary>
        public void LoadMacros()
        {
            Dictionary<Int64, int> cardFingers = new Dictionary<Int64, int>();
            int count = _identity.TA_Identity_GetMacroCount();
            for (int i = 0; i < count; i++)
            {
                using (TA_Macro macro = _identity.TA_Identity_GetMacro(i))
                {
                    Int64 refNum = macro.TA_Macro_GetProperty(TA_Macro_Property.TA_Macro_Prop_CardRefNum);
                    Byte finger = macro.TA_Macro_GetProperty(TA_Macro_Property.TA_Macro_Prop_Finger);
                    int mask;
                    cardFingers.TryGetValue(refNum, out mask);
                    cardFingers[refNum] = mask | (1 << finger);
                }
            }

            Dictionary<string, int> siteFingers = new Dictionary<string, int>();
            count = _identity.TA_Identity_GetCardCount();
            for (int i = 0; i < count; i++)
            {
                using (TA_Card card = _identity.TA_Identity_GetCard(i))
                {
                    int mask;
                    if (cardFingers.TryGetValue(card.TA_Card_GetProperty(TA_Card_Property.TA_Card_Prop_RefNum), out mask))
                    {
                        string site = SiteKey(card.TA_Card_GetProperty(TA_Card_Property.TA_Card_Prop_URL));
                        int siteMask;
                        siteFingers.TryGetValue(site, out siteMask);
                        siteFingers[site] = siteMask | mask;
                    }
                }
            }
            _siteFingers = siteFingers;
        }

        /// <summary>
        /// Deletes the card's macros for the finger and, when bound, makes the one macro that binds
        /// the finger to the card; MacroFinger then tells the new state for shortcuts added later.
        /// </summary>
        internal void WriteMacro(TA_Card card, int finger, bool bound)
        {
            Int64 refNum = card.TA_Card_GetProperty(TA_Card_Property.TA_Card_Prop_RefNum);
            for (int i = _identity.TA_Identity_GetMacroCount() - 1; i >= 0; i--)
            {
                using (TA_Macro macro = _identity.TA_Identity_GetMacro(i))
                {
                    if ((Int64)macro.TA_Macro_GetProperty(TA_Macro_Property.TA_Macro_Prop_CardRefNum) == refNum
                        && (Byte)macro.TA_Macro_GetProperty(TA_Macro_Property.TA_Macro_Prop_Finger) == finger)
                    {
                        _identity.TA_Identity_DeleteMacro(macro);
                    }
                }
            }
            if (bound)
            {
                using (TA_Macro macro = _identity.TA_Identity_CreateMacro())
                {
                    macro.TA_Macro_SetProperty(TA_Macro_Property.TA_Macro_Prop_Finger, (Byte)finger);
                    macro.TA_Macro_SetProperty(TA_Macro_Property.TA_Macro_Prop_CardRefNum, refNum);
                }
            }
            LoadMacros();
        }

        public int MacroFinger(string uriString)
        {
            int mask = 0;
            if (_siteFingers != null && !string.IsNullOrEmpty(uriString))
            {
                _siteFingers.TryGetValue(SiteKey(uriString), out mask);
            }
            return mask;
        }

        private static readonly string[] GenericSecondLevels = { "ac", "co", "com", "edu", "gov", "mil", "net", "org", "or", "ne", "go" };

        /// <summary>
        /// The registered domain of a web address, e.g. "google.com" for
        /// "https://mail.google.com/x" and "bbc.co.uk" for "http://www.bbc.co.uk"; empty when the
        /// address has no host.
        /// </summary>
        public string GetRegisteredDomain(string uri)
        {
            Uri parsed;
            if (!Uri.TryCreate(uri, UriKind.Absolute, out parsed) || string.IsNullOrEmpty(parsed.Host))
            {
                return string.Empty;
            }
            string[] labels = parsed.Host.Split('.');
            int n = labels.Length;
            if (n <= 2 || parsed.HostNameType != UriHostNameType.Dns)
            {
                return parsed.Host;
            }
            // A two-letter country code under a generic second level ("co.uk", "com.au") keeps
            // three labels; "www.gmx.de" and "mail.gmx.de" are both "gmx.de".
            int keep = (labels[n - 1].Length == 2 && Array.IndexOf(GenericSecondLevels, labels[n - 2].ToLowerInvariant()) >= 0) ? 3 : 2;
            return string.Join(".", labels, n - keep, keep);
        }

        /// <summary>
        /// Stores a new shortcut in the identity and binds the item to it.
        /// </summary>
        public void AddShortcut(ShortcutItem item)
        {
            TA_Shortcut shortcut = _identity.TA_Identity_CreateShortcut();
            shortcut.TA_Shortcut_SetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Title, item.Title);
            shortcut.TA_Shortcut_SetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_URL, item.UriString);
            shortcut.TA_Shortcut_SetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Category, item.Kind.ToString());
            shortcut.TA_Shortcut_SetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Thumbnail,
                Path.Combine(item.ThumbnailPath ?? string.Empty, item.ThumbnailFileName ?? string.Empty));
            shortcut.TA_Shortcut_SetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_UniqueID, item.UniqueID ?? string.Empty);
            item.Attach(this, shortcut);
        }

        /// <summary>
        /// The avatar image, read from its file on first use.
        /// </summary>
        public ImageSource AvatarImage
        {
            get
            {
                if (_avatarImage == null && File.Exists(AvatarImageFileName))
                {
                    _avatarImage = ShortcutItem.LoadImageFile(AvatarImageFileName);
                }
                return _avatarImage;
            }
            set { _avatarImage = value; }
        }

        public string AvatarImageFileName
        {
            get { return Path.Combine(Properties.Settings.Default.UserAppDataPath, "avatar.jpg"); }
        }

        #region Shortcuts and cards, for the Data classes

        /// <summary>
        /// The identity's shortcuts that are not hidden, each with the fingers its site's macros bind.
        /// </summary>
        internal List<ShortcutItem> ReadShortcuts()
        {
            LoadMacros();
            List<ShortcutItem> items = new List<ShortcutItem>();
            int count = _identity.TA_Identity_GetShortcutCount();
            for (int i = 0; i < count; i++)
            {
                TA_Shortcut shortcut = _identity.TA_Identity_GetShortcut(i);
                if (shortcut.TA_Shortcut_GetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Hidden))
                {
                    shortcut.Dispose();
                    continue;
                }

                ShortcutItem item = new ShortcutItem();
                item.Title = shortcut.TA_Shortcut_GetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Title);
                item.UriString = shortcut.TA_Shortcut_GetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_URL);
                ShortcutKind kind;
                if (Enum.TryParse((string)shortcut.TA_Shortcut_GetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Category), out kind))
                {
                    item.Kind = kind;
                }
                // A preloaded shortcut names its thumbnail among the shipped ones; any other
                // holds the full path of its file.
                item.Preloaded = shortcut.TA_Shortcut_GetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Preloaded);
                string thumbnail = shortcut.TA_Shortcut_GetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Thumbnail);
                if (!string.IsNullOrEmpty(thumbnail))
                {
                    item.ThumbnailPath = item.Preloaded ? Properties.Settings.Default.ShortcutPath : Path.GetDirectoryName(thumbnail);
                    item.ThumbnailFileName = Path.GetFileName(thumbnail);
                }
                string uniqueID = shortcut.TA_Shortcut_GetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_UniqueID);
                item.UniqueID = string.IsNullOrEmpty(uniqueID) ? (string)shortcut.TA_Shortcut_GetProperty(TA_Shortcut_Property.TA_Shortcut_Prop_Created) : uniqueID;
                item.MacroFinger = MacroFinger(item.UriString);
                item.Attach(this, shortcut);
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// The login card for the site of the given address: its default card, else the first
        /// one found; null when the site has none.
        /// </summary>
        internal TA_Card FindCard(string uri)
        {
            string site = SiteKey(uri);
            TA_Card found = null;
            int count = _identity.TA_Identity_GetCardCount();
            for (int i = 0; i < count; i++)
            {
                TA_Card card = _identity.TA_Identity_GetCard(i);
                if (SiteKey(card.TA_Card_GetProperty(TA_Card_Property.TA_Card_Prop_URL)) == site
                    && (found == null || card.TA_Card_GetProperty(TA_Card_Property.TA_Card_Prop_IsDefault)))
                {
                    if (found != null)
                    {
                        found.Dispose();
                    }
                    found = card;
                }
                else
                {
                    card.Dispose();
                }
            }
            return found;
        }

        /// <summary>
        /// Writes the username and password to the card, creating a web login card for the
        /// address when there is none yet. Returns the card written.
        /// </summary>
        internal TA_Card WriteCard(TA_Card card, string uri, string username, string password)
        {
            if (card == null)
            {
                card = _identity.TA_Identity_CreateCard();
                card.TA_Card_SetProperty(TA_Card_Property.TA_Card_Prop_Kind, (Int32)TA_Card_Kind.TA_Card_Kind_Web);
                card.TA_Card_SetProperty(TA_Card_Property.TA_Card_Prop_URL, uri);
            }
            card.TA_Card_SetProperty(TA_Card_Property.TA_Card_Prop_Username, new TA_Property(TA_Card_Property.TA_Card_Prop_Username, username));
            card.TA_Card_SetProperty(TA_Card_Property.TA_Card_Prop_Credential, new TA_Property(TA_Card_Property.TA_Card_Prop_Credential, password));
            return card;
        }

        /// <summary>
        /// The password is stored as its UTF-8 bytes, which the text conversion would give as Base64.
        /// </summary>
        internal static string CardPassword(TA_Card card)
        {
            return Encoding.UTF8.GetString(card.TA_Card_GetProperty(TA_Card_Property.TA_Card_Prop_Credential).m_TA_PropData);
        }

        /// <summary>
        /// Web addresses compare by registered domain, other addresses (files) whole.
        /// </summary>
        private string SiteKey(string uri)
        {
            string domain = GetRegisteredDomain(uri);
            return (string.IsNullOrEmpty(domain) ? uri ?? string.Empty : domain).ToLowerInvariant();
        }

        #endregion

        private static OTP_TYPE _otpType = OTP_TYPE.OTP_TYPE_NONE;
        private TA_Context _context;
        private TA_Identity _identity;
        private Dictionary<string, int> _siteFingers;
        private ImageSource _avatarImage;
    }
}
