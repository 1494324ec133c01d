/*
 * Modal dialog that asks for a pass phrase and closes with DialogResult true only when the box is
 * not empty. While the password box has focus and Caps Lock is on, a tooltip appears under it and
 * a DispatcherTimer hides it after 10 seconds. Any key other than Caps Lock, loss of focus, moving
 * the window after its first placement, or the timer tick all call StopTimer, which stops the
 * timer and hides the tooltip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for EnterPassPhrase.xaml
    /// </summary>
    public partial class EnterPassPhrase : DialogBase
    {
        /// <summary>
        /// Shared by IsCapsLocked, which restarts it, and by StopTimer; its tick ends the Caps Lock
        /// warning.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// The first LocationChanged seen while the box is visible does not hide the tooltip; every
        /// later one does.
        /// </summary>
        bool _firstTimeChangeLocation = true;
        
        public EnterPassPhrase()
        {
            this.InitializeComponent();

            if (TrueSuite.Properties.Settings.Default.IsBiometriclessVersion)
            {
                Title = TrueSuite.Properties.Settings.Default.AppPEFullName;
            }
            else
            {
                Title = TrueSuite.Properties.Settings.Default.AppFullName;
            }

            // Set Focus to the password box
            _PasswordBox.Focus();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            // An empty pass phrase keeps the dialog open, shows an error and puts focus back in
            // the box.
            if (_PasswordBox.Password == "")
            {
                _ErrorText.Text = Properties.Resources.txtErrorTextInCreatePassPhrase;
                _PasswordBox.Focus();
            }
            else
            {
                DialogResult = true;
                this.Close();
            }
        }

        private void _PasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            //clear error out when user enters password
            _ErrorText.Text = "";
        }

        private void _PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            IsCapsLocked();
        }

        private void _PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            StopTimer();
        }

        private void _PasswordBox_MouseEnter(object sender, MouseEventArgs e)
        {
            _PasswordBox.ToolTip = Properties.Resources.txtEnterPassPhraseTooltip;
        }

        private void _PasswordBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // For Caps Lock, IsCapsLocked keeps or reopens the warning, and the warning is hidden
            // only when Caps Lock reads as off; any other key hides it.
            switch (e.Key)
            {
                case Key.CapsLock:
                    {
                        if (!IsCapsLocked()) StopTimer();
                    }
                    break;

                default:
                    {
                        StopTimer();
                    }
                    break;
            }
        }

        private void DialogBase_LocationChanged(object sender, EventArgs e)
        {
            if (_PasswordBox.IsVisible)
            {
                if (!_firstTimeChangeLocation)
                {
                    StopTimer();
                }
                _firstTimeChangeLocation = false;
            }
        }

        /// <summary>
        /// Reads Caps Lock through Windows Forms and returns whether it is on. When it is on, opens
        /// the tooltip below the box and restarts the 10-second timer from zero, so each new call
        /// extends the warning.
        /// </summary>
        private bool IsCapsLocked()
        {
            bool capsLock = false;
            if (System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
            {
                _PasswordBoxToolTip.PlacementTarget = _PasswordBox;
                _PasswordBoxToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                _PasswordBoxToolTip.IsOpen = true;
                timer.Interval = new TimeSpan(0, 0, 10);
                timer.Tick += new EventHandler(timer_Tick);
                timer.Stop();
                timer.Start();
                capsLock = true;
            }
            return capsLock;
        }

        public void timer_Tick(object sender, EventArgs e)
        {
            StopTimer();
        }

        private void StopTimer()
        {
            timer.Stop();
            if (_PasswordBoxToolTip.IsOpen)
            {
                _PasswordBoxToolTip.IsOpen = false;
            }
        }
    }
}
