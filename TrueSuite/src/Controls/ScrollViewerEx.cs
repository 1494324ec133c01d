/*
 * ScrollViewer whose empty OnKeyDown override stops keys from scrolling it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TrueSuite.Controls
{
    class ScrollViewerEx : ScrollViewer
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {

        }
    }
}
