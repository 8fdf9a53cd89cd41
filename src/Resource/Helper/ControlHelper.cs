/*
 * Searches up the WPF visual tree for the nearest ancestor of a given type.
 */
using System.Windows;
using System.Windows.Media;

namespace IXTATIX.Client.Resource.Helper
{
    /// <summary>
    /// 可视树查找
    /// </summary>
    public static class ControlHelper
    {
        /// <summary>
        /// 沿可视树向上找第一个 T 类型的父元素，找不到时为 null
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj) where T : DependencyObject
        {
            // The search starts at the parent, so obj itself never matches even if it is a T; a
            // null obj returns null.
            DependencyObject parent = obj == null ? null : VisualTreeHelper.GetParent(obj);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
