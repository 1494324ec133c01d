using System;
using System.Collections.ObjectModel;
using System.IO;
using TrueSuite.Util;

namespace TrueSuite.Data
{
    /// <summary>
    /// The identity's shortcuts, as TrueAPI reads them.
    /// </summary>
    public class ShortcutItemList : ObservableCollection<ShortcutItem>
    {
        public ShortcutItemList(TrueAPI trueAPI)
            : base(trueAPI.ReadShortcuts())
        {
        }

        /// <summary>
        /// Makes a shell link to the program in the user's data folder, so an added application
        /// launches like any other shortcut. Returns the link's path, or null on failure.
        /// </summary>
        public static string CreateShortcutLnk(string exePath)
        {
            try
            {
                string folder = Path.Combine(Properties.Settings.Default.UserAppDataPath, "Shortcuts");
                Directory.CreateDirectory(folder);
                string name = Path.GetFileNameWithoutExtension(exePath);
                string lnkPath = Path.Combine(folder, name + ".lnk");
                // Programs of the same name in other folders get links of their own.
                for (int i = 2; File.Exists(lnkPath); i++)
                {
                    lnkPath = Path.Combine(folder, name + " (" + i + ").lnk");
                }

                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));
                dynamic link = shell.CreateShortcut(lnkPath);
                link.TargetPath = exePath;
                link.WorkingDirectory = Path.GetDirectoryName(exePath);
                link.Save();
                return lnkPath;
            }
            catch (Exception ex)
            {
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, "ShortcutItemList", "CreateShortcutLnk failed for " + exePath, ex);
                return null;
            }
        }
    }
}
