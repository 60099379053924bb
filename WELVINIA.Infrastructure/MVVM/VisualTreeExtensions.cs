using System.Windows;
using System.Windows.Media;

namespace WELVINIA.Infrastructure.MVVM
{
    /// <summary>
    /// Helpers over the WPF visual tree.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Finds the first descendant of the given type, depth first.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T result = child as T;
                if (result != null)
                {
                    return result;
                }

                result = child.FindVisualChild<T>();
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
