/*
 * Walks a WPF visual tree depth-first and lazily yields each descendant of type T, with an option
 * to yield only visible ones. Every tree read is marshalled onto the element's dispatcher, so the
 * sequence can be enumerated from another thread.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Visuals
{
    class VisualTreeSearch
    {
        public static IEnumerable<T> FindVisualChildren<T>(
          DependencyObject dependencyObject)
          where T : DependencyObject
        {
            // Hidden elements are included by default.
            return VisualTreeSearch.FindVisualChildren<T>(dependencyObject, false);
        }

        public static IEnumerable<T> FindVisualChildren<T>(
          DependencyObject dependencyObject,
          bool onlyVisible)
          where T : DependencyObject
        {
            // Only FrameworkElement nodes are descended, so any other object, or null, gives an
            // empty sequence.
            FrameworkElement frameworkElement = dependencyObject as FrameworkElement;
            if (frameworkElement != null)
            {
                // Dispatcher.Invoke re-reads the child count on every iteration, because tree
                // access must run on the element's owning thread.
                for (int i = 0; i < frameworkElement.Dispatcher.Invoke<int>(() => VisualTreeHelper.GetChildrenCount(frameworkElement)); ++i)
                {
                    FrameworkElement child = frameworkElement.Dispatcher.Invoke<DependencyObject>(() => VisualTreeHelper.GetChild(frameworkElement, i)) as FrameworkElement;
                    T item;
                    // The visibility test only decides whether this child is yielded, and the
                    // recursion below still runs for hidden children.
                    if (child != null && (!onlyVisible || child.Visibility == Visibility.Visible))
                    {
                        item = child as T;
                        if (item != null)
                            yield return item;
                    }
                    foreach (T obj in VisualTreeSearch.FindVisualChildren<T>(child, onlyVisible))
                    {
                        item = obj;
                        yield return item;
                    }
                }
            }
        }
    }
}
