using System;
using System.IO;
using System.Reflection;

namespace TrueSuite.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        private string _UserDataPath;
        private int _FingerIconLimit = -1;
        private const string REG_LOCATION = @"HKEY_LOCAL_MACHINE\Software\Renvinia\TrueSuite\";
        public Settings() {
            _UserDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"RenviNia\TrueSuite");
            Directory.CreateDirectory(_UserDataPath);
        }
        public string ShortcutPath {
            get {
                string CurrentPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                return Path.Combine(CurrentPath, "Shortcuts");
            }
        }
        public string UserAppDataPath {
            get {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"RenviNia\TrueSuite");
            }
        }
        public int FingerShortcutLimit {
            get {
                if (_FingerIconLimit == -1) {
                    try {
                        _FingerIconLimit = Convert.ToInt32(Microsoft.Win32.Registry.GetValue(REG_LOCATION, "FingerShortcutLimit", int.MaxValue));
                        if ((_FingerIconLimit == 0) || (_FingerIconLimit == int.MaxValue)) {
                            _FingerIconLimit = 3;
                        }
                    } catch (Exception) {
                        _FingerIconLimit = int.MaxValue;
                    }
                }
                return _FingerIconLimit;
            }
        }
        public bool IsBiometriclessVersion {
            get {
                bool lReturn = false;
                try {
                    using Microsoft.Win32.RegistryKey oRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\RenviNia\\TrueSuite");
                    if (oRegistryKey != null) {
                        int iValue = (int)oRegistryKey.GetValue("Biometricless");
                        if (iValue == 1) {
                            lReturn = true;
                        }
                    }
                } catch {
                }
                return lReturn;
            }
        }
        
        public bool FastUserSwitch {
            get{
                TrueSuite.Util.BioLayConvert.TS_SETTING setting = new TrueSuite.Util.BioLayConvert.TS_SETTING();
                TrueSuite.Util.BioLayConvert.GetSetting(TrueSuite.Util.BioLayConvert.TS_SETTING_TYPE.TS_TOUCHCONTROL, ref setting);
                return setting.m_Setting.m_TouchControl.bIsFusEnabled;
            }
            set{
                TrueSuite.Util.BioLayConvert.TS_SETTING setting = new TrueSuite.Util.BioLayConvert.TS_SETTING();
                setting.m_Setting.m_TouchControl.bIsFusEnabled = value;
                setting.m_Setting.m_TouchControl.bIsQLEnabled = this.QuickLaunch;
                TrueSuite.Util.BioLayConvert.SetSetting(TrueSuite.Util.BioLayConvert.TS_SETTING_TYPE.TS_TOUCHCONTROL, ref setting);
            }
        }
        public bool QuickLaunch {
            get{
                TrueSuite.Util.BioLayConvert.TS_SETTING setting = new TrueSuite.Util.BioLayConvert.TS_SETTING();
                TrueSuite.Util.BioLayConvert.GetSetting(TrueSuite.Util.BioLayConvert.TS_SETTING_TYPE.TS_TOUCHCONTROL, ref setting);
                return setting.m_Setting.m_TouchControl.bIsQLEnabled;
            }
            set{
                TrueSuite.Util.BioLayConvert.TS_SETTING setting = new TrueSuite.Util.BioLayConvert.TS_SETTING();
                setting.m_Setting.m_TouchControl.bIsQLEnabled = value;
                setting.m_Setting.m_TouchControl.bIsFusEnabled = this.FastUserSwitch;
                TrueSuite.Util.BioLayConvert.SetSetting(TrueSuite.Util.BioLayConvert.TS_SETTING_TYPE.TS_TOUCHCONTROL, ref setting);
            }
        }
        public bool LED {
            get{
                TrueSuite.Util.BioLayConvert.TS_SETTING setting = new TrueSuite.Util.BioLayConvert.TS_SETTING();
                TrueSuite.Util.BioLayConvert.GetSetting(TrueSuite.Util.BioLayConvert.TS_SETTING_TYPE.TS_APPCONTROL, ref setting);
                return setting.m_Setting.m_AppControl.bIsLEDEnabled;
            }
            set{
                TrueSuite.Util.BioLayConvert.TS_SETTING setting = new TrueSuite.Util.BioLayConvert.TS_SETTING();
                setting.m_Setting.m_AppControl.bIsLEDEnabled = value;
                setting.m_Setting.m_AppControl.bIsWLOEnabled = this.WebsiteLogon;
                TrueSuite.Util.BioLayConvert.SetSetting(TrueSuite.Util.BioLayConvert.TS_SETTING_TYPE.TS_APPCONTROL, ref setting);
            }
        }
        
        public bool WebsiteLogon {
            get{
                TrueSuite.Util.BioLayConvert.TS_SETTING setting = new TrueSuite.Util.BioLayConvert.TS_SETTING();
                TrueSuite.Util.BioLayConvert.GetSetting(TrueSuite.Util.BioLayConvert.TS_SETTING_TYPE.TS_APPCONTROL, ref setting);
                return setting.m_Setting.m_AppControl.bIsWLOEnabled;
            }
            set{
                TrueSuite.Util.BioLayConvert.TS_SETTING setting = new TrueSuite.Util.BioLayConvert.TS_SETTING();
                setting.m_Setting.m_AppControl.bIsWLOEnabled = value;
                setting.m_Setting.m_AppControl.bIsLEDEnabled = this.LED;
                TrueSuite.Util.BioLayConvert.SetSetting(TrueSuite.Util.BioLayConvert.TS_SETTING_TYPE.TS_APPCONTROL, ref setting);
            }
        }
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(RegistrySettingsProvider))]
        public string CurrentTheme {
            get {
                return ((string)(this["CurrentTheme"]));
            }
            set {
                this["CurrentTheme"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SimplePass")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(RegistrySettingsProvider))]
        public string AppName {
            get {
                return ((string)(this["AppName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(RegistrySettingsProvider))]
        public string Build {
            get {
                return ((string)(this["Build"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5.0")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(RegistrySettingsProvider))]
        public string Version {
            get {
                return ((string)(this["Version"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IXVEVO")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(RegistrySettingsProvider))]
        public string DefaultTheme {
            get {
                return ((string)(this["DefaultTheme"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(RegistrySettingsProvider))]
        public global::System.DateTime LastAppScan {
            get {
                return ((global::System.DateTime)(this["LastAppScan"]));
            }
            set {
                this["LastAppScan"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string FullName {
            get {
                return ((string)(this["FullName"]));
            }
            set {
                this["FullName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Email {
            get {
                return ((string)(this["Email"]));
            }
            set {
                this["Email"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Nickname {
            get {
                return ((string)(this["Nickname"]));
            }
            set {
                this["Nickname"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Website {
            get {
                return ((string)(this["Website"]));
            }
            set {
                this["Website"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string MobilePhone {
            get {
                return ((string)(this["MobilePhone"]));
            }
            set {
                this["MobilePhone"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string SkypeID {
            get {
                return ((string)(this["SkypeID"]));
            }
            set {
                this["SkypeID"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Location {
            get {
                return ((string)(this["Location"]));
            }
            set {
                this["Location"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Country {
            get {
                return ((string)(this["Country"]));
            }
            set {
                this["Country"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Zip {
            get {
                return ((string)(this["Zip"]));
            }
            set {
                this["Zip"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool Registered {
            get {
                return ((bool)(this["Registered"]));
            }
            set {
                this["Registered"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public long WebItemsLoadedFromDisk {
            get {
                return ((long)(this["WebItemsLoadedFromDisk"]));
            }
            set {
                this["WebItemsLoadedFromDisk"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection WebItemsUserIgnored {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["WebItemsUserIgnored"]));
            }
            set {
                this["WebItemsUserIgnored"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool UpdateRequired {
            get {
                return ((bool)(this["UpdateRequired"]));
            }
            set {
                this["UpdateRequired"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IXVEVO SimplePass")]
        public string AppFullName {
            get {
                return ((string)(this["AppFullName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool IsUserDragedIcon {
            get {
                return ((bool)(this["IsUserDragedIcon"]));
            }
            set {
                this["IsUserDragedIcon"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string FirstName {
            get {
                return ((string)(this["FirstName"]));
            }
            set {
                this["FirstName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string LastName {
            get {
                return ((string)(this["LastName"]));
            }
            set {
                this["LastName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SimplePass")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string AppPEName {
            get {
                return ((string)(this["AppPEName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IXVEVO SimplePass")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string AppPEFullName {
            get {
                return ((string)(this["AppPEFullName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool subscribed {
            get {
                return ((bool)(this["subscribed"]));
            }
            set {
                this["subscribed"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IXVEVO SimplePass")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string APPPEFullNameWithoutYear {
            get {
                return ((string)(this["APPPEFullNameWithoutYear"]));
            }
            set {
                this["APPPEFullNameWithoutYear"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IXVEVO SimplePass")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string AppFullNameWithoutYear {
            get {
                return ((string)(this["AppFullNameWithoutYear"]));
            }
            set {
                this["AppFullNameWithoutYear"] = value;
            }
        }
    }
}
