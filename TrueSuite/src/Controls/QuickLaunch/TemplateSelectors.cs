/*
 * Picks the cell templates for the username and password columns of the quick-launch grid and
 * returns a DataTemplate looked up by key from the container's resources. Application, Action and
 * Folder items get the not-applicable template in both columns. For the password column, any other
 * item gets the password-box template only when it is the selected row of a ListView whose
 * enclosing QuickLaunchGrid has ShowPassword set. Every other case gets the text-box template.
 */
namespace TrueSuite.Controls.QuickLaunch
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using TrueSuite.Util;
    using TrueSuite.Data;

    public class PasswordTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        { 
            string selectedTemplate = "PasswordTextBoxTemplate";
            if (item is ShortcutItem &&
                ((item as ShortcutItem).Kind == ShortcutKind.Application
                || (item as ShortcutItem).Kind == ShortcutKind.Action
                || (item as ShortcutItem).Kind == ShortcutKind.Folder))
            {
                selectedTemplate = "NotApplicableTextTemplate";
            }
            else
            {
                // Walks up from the container towards the root, keeping the first ListView and the
                // first QuickLaunchGrid met, and stops once both are known.
                DependencyObject parent = VisualTreeHelper.GetParent(container);

                ListView listView = null;
                QuickLaunchGrid quickLaunchGrid = null;
                while (parent != null && (listView == null || quickLaunchGrid == null))
                {
                    if (parent is ListView)
                    {
                        listView = parent as ListView;
                    }
                    else if (parent is QuickLaunchGrid)
                    {
                        quickLaunchGrid = parent as QuickLaunchGrid;
                    }

                    parent = VisualTreeHelper.GetParent(parent);
                }

                // If either ancestor is missing, for example while the container has no visual
                // parent yet, the default text-box template stays.
                if (quickLaunchGrid != null && listView != null && quickLaunchGrid.ShowPassword && item == listView.SelectedItem)
                {
                    selectedTemplate = "PasswordPasswordBoxTemplate";
                }
            }

            DataTemplate template = null;
            if (!String.IsNullOrEmpty(selectedTemplate))
            {
                // FindResource searches from the container up to the application resources and
                // throws if the key is not found.
                template = ((FrameworkElement)container).FindResource(selectedTemplate) as DataTemplate;
            }
            return template;
        }
    }

    public class UsernameTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            string selectedTemplate = "UsernameTextTemplate";            
            if (item is ShortcutItem && 
                ((item as ShortcutItem).Kind == ShortcutKind.Application 
                || (item as ShortcutItem).Kind == ShortcutKind.Action
                || (item as ShortcutItem).Kind == ShortcutKind.Folder))
            {
                selectedTemplate = "NotApplicableTextTemplate";
            }

            DataTemplate template = null;
            if (!String.IsNullOrEmpty(selectedTemplate))
            {
                // Same resource lookup as in PasswordTemplateSelector.
                template = ((FrameworkElement)container).FindResource(selectedTemplate) as DataTemplate;
            }
            return template;
        }
    }
}
