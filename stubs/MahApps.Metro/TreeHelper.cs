// Stand-in for MahApps.Metro's TreeHelper: finds the nearest ancestor of a type in the visual tree
// (the logical tree for elements outside it).
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public static class TreeHelper
    {
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child;
            while (parent != null)
            {
                parent = parent is Visual ? VisualTreeHelper.GetParent(parent) ?? LogicalTreeHelper.GetParent(parent)
                    : LogicalTreeHelper.GetParent(parent);
                if (parent is T found)
                    return found;
            }
            return null;
        }
    }
}
