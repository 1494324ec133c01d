/*
 * Shows the fingers of both hands as FingerControl children of two canvases, CanvasLeftHand and
 * CanvasRightHand, and answers every query by scanning both canvases, left first. While loaded, it
 * listens to the FingerControl button and status events. A click moves a finger through its enroll
 * and delete states, or, for an enrolled finger in the launch view, opens a dialog that attaches a
 * shortcut. Any status change disables the whole control while some finger is enrolling. The
 * internal lookup methods serve other code, such as Enrollment, which finds a finger's control by
 * its type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TrueSuite.Controls.Hand;

namespace TrueSuite.Controls
{
    /// <summary>
    /// Interaction logic for HandControl.xaml
    /// </summary>
    public partial class HandControl : UserControl
    {
        public HandControl()
        {
            // Any exception from building the XAML or wiring the handlers is written to the
            // console and swallowed. If InitializeComponent throws, the Loaded and Unloaded
            // handlers are never attached.
            try
            {
                InitializeComponent();

                // Handlers are added on each load and removed on each unload. Removing a newly
                // made delegate works because delegates with the same target and method compare
                // equal, so a control that is unloaded and loaded again holds one subscription,
                // not two.
                this.Loaded += (d, e) =>
                    {
                        FingerControl.OnFingerButtonClicked += new FingerControl.FingerButtonClicked(FingerControl_OnFingerButtonClicked);
                        FingerControl.OnFingerStatusChanged += new FingerControl.FingerStatusChanged(FingerControl_OnFingerStatusChanged);
                    };

                this.Unloaded += (d, e) =>
                    {
                        FingerControl.OnFingerButtonClicked -= new FingerControl.FingerButtonClicked(FingerControl_OnFingerButtonClicked);
                        FingerControl.OnFingerStatusChanged -= new FingerControl.FingerStatusChanged(FingerControl_OnFingerStatusChanged);
                    };
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Ignores its arguments and recomputes from scratch: if any finger on either canvas is in
        /// FingerEnrolling, the control is disabled; otherwise it is enabled. Example: one finger
        /// goes from FingerUnenrolled to FingerEnrolling, the scan finds it, and IsEnabled becomes
        /// false. The next status change after it leaves that state enables the control again.
        /// </summary>
        private void FingerControl_OnFingerStatusChanged(FingerControl fingerControl, FingerStatus oldStatus, FingerStatus newStatus)
        {
            bool checkStatus = false;
            foreach (var child in CanvasLeftHand.Children)
            {
                if (child is FingerControl && (child as FingerControl).FingerStatus == FingerStatus.FingerEnrolling)
                {
                    checkStatus = true;
                    break;
                }
            }


            // The break above only leaves the left-hand loop, so the right hand is still scanned.
            // The result is the same either way.
            foreach (var child in CanvasRightHand.Children)
            {
                if (child is FingerControl && (child as FingerControl).FingerStatus == FingerStatus.FingerEnrolling)
                {
                    checkStatus = true;
                    break;
                }
            }

            this.IsEnabled = !(checkStatus);
        }

        /// <summary>
        /// True if at least one finger on either hand has the given status, and false when neither
        /// canvas holds a FingerControl with it.
        /// </summary>
        internal bool CheckForFingerStatus(FingerStatus fingerStatus)
        {
            bool checkStatus = false;
            foreach (var child in CanvasLeftHand.Children)
            {
                if (child is FingerControl && (child as FingerControl).FingerStatus == fingerStatus)
                {
                    checkStatus = true;
                    break;
                }
            }

            foreach (var child in CanvasRightHand.Children)
            {
                if (child is FingerControl && (child as FingerControl).FingerStatus == fingerStatus)
                {
                    checkStatus = true;
                    break;
                }
            }

            return checkStatus;
        }

        /// <summary>
        /// Returns null when no finger has the type. If both canvases held one, the right-hand
        /// match overwrites the left-hand one.
        /// </summary>
        internal FingerControl GetFingerControl(FingerType fingerType)
        {
            FingerControl fingerControl = null;
            foreach (var child in CanvasLeftHand.Children)
            {
                if (child is FingerControl && (child as FingerControl).FingerType == fingerType)
                {
                    fingerControl = child as FingerControl;
                    break;
                }
            }

            foreach (var child in CanvasRightHand.Children)
            {
                if (child is FingerControl && (child as FingerControl).FingerType == fingerType)
                {
                    fingerControl = child as FingerControl;
                    break;
                }
            }

            return fingerControl;
        }

        /// <summary>
        /// Lists fingers in the FingerEnrolled state, left-hand canvas order first, then right; an
        /// empty list means none are enrolled. Fingers that are enrolling or being deleted are not
        /// included.
        /// </summary>
        internal List<FingerType> GetEnrolledFingerTypes()
        {
            var list = new List<FingerType>();

            foreach (var child in CanvasLeftHand.Children)
            {
                if (child is FingerControl && (child as FingerControl).FingerStatus == FingerStatus.FingerEnrolled)
                {
                    list.Add((child as FingerControl).FingerType);
                }
            }

            foreach (var child in CanvasRightHand.Children)
            {
                if (child is FingerControl && (child as FingerControl).FingerStatus == FingerStatus.FingerEnrolled)
                {
                    list.Add((child as FingerControl).FingerType);
                }
            }

            return list;
        }

        /// <summary>
        /// A click on an enrolling finger does nothing, a deleting finger becomes unenrolled, and
        /// an unenrolled finger starts enrolling. A null sender is ignored.
        /// </summary>
        private void FingerControl_OnFingerButtonClicked(FingerControl fingerControl)
        {
            if (fingerControl != null)
            {
                switch (fingerControl.FingerStatus)
                {
                    case FingerStatus.FingerEnrolling:
                        break;
                    case FingerStatus.FingerDeleting:
                        fingerControl.FingerStatus = FingerStatus.FingerUnenrolled;
                        break;
                    case FingerStatus.FingerUnenrolled:
                        fingerControl.FingerStatus = FingerStatus.FingerEnrolling;
                        break;
                    // An enrolled finger only reacts in the launch view; anywhere else the click
                    // is ignored.
                    case FingerStatus.FingerEnrolled:
                        {
                            if ((Application.Current.MainWindow as MainWindow).View == MainWindow.ViewState.Launch)
                            {
                                // The limit is exclusive. With a limit of 3, a finger with 2
                                // shortcuts still gets the dialog, and one with 3 gets the error.
                                if (fingerControl.FingerShortcutCount < Properties.Settings.Default.FingerShortcutLimit)
                                {
                                    var addLaunch = new Dialogs.AddLaunch();
                                    addLaunch.FingerType = fingerControl.FingerType;
                                    if (addLaunch.ShowDialog() == true)
                                    {
                                        var selectedShortcut = addLaunch._QuickLaunchComboBox.SelectedItem as Data.ShortcutItem;
                                        if (selectedShortcut != null)
                                        {
                                            // The control is looked up again by the dialog's
                                            // FingerType. A cancelled dialog, or one with no
                                            // ShortcutItem selected, adds nothing.
                                            var fingerCtrl = GetFingerControl(addLaunch.FingerType);
                                            if (fingerCtrl != null)
                                            {
                                                fingerCtrl.AddIcon(selectedShortcut);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    fingerControl.ShowTooManyIconsError();
                                }
                            }
                        }
                        break;
                }
            }
        }
    }
}
