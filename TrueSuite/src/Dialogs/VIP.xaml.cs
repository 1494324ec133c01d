/*
 * A dialog built on DialogBase whose code only loads its XAML layout through InitializeComponent
 * and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using TrueSuite.Data;
using TrueSuite.Util;

namespace TrueSuite.Dialogs
{
    /// <summary>
    /// Interaction logic for VIP.xaml
    /// </summary>
    public partial class VIP : DialogBase
    {
        public VIP()
        {
            InitializeComponent();
        }
    }
}
