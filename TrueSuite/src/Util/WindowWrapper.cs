using System;
using System.Windows;
using System.Windows.Interop;

namespace TrueSuite.Util
{
    /// <summary>
    /// Lets a WPF window own a Windows Forms dialog.
    /// </summary>
    internal class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        private readonly IntPtr _handle;

        public WindowWrapper(Window window)
        {
            _handle = new WindowInteropHelper(window).Handle;
        }

        public IntPtr Handle
        {
            get { return _handle; }
        }
    }
}
