/*
 * Shows a three-second quick-launch hint in the main window's detail viewer whenever the pointer
 * enters the hand canvas, unless the viewer is currently showing the prompt to remove a shortcut
 * from a finger.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

using TrueSuite.Dialogs;

using TrueSuite.Util;
using System.Windows.Interop;

namespace TrueSuite.Controls
{
    public partial class HotKeyControl : UserControl
    {
        MainWindow _MainWindow;
       
        public HotKeyControl()
        {
            // The main window is taken before InitializeComponent, and the mouse handler reads its
            // detail viewer without a null check.
            _MainWindow = Application.Current.MainWindow as MainWindow;
            InitializeComponent();
        }

        private void CanvasHand_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hide any messages, since we'll be showing the fingers menu
            if (_MainWindow._DetailViewer._MessageText.Text != TrueSuite.Properties.Resources.txtPleaseRemoveShortcutFromFinger)
            {
                _MainWindow._DetailViewer.ShowMessage(Properties.Resources.txtQuickLaunchHint, DetailViewer.MessageFlags.None, TimeSpan.FromSeconds(3));
            }
        }
    }
}
