/*
 * Attached boolean property for a ScrollViewer. Turning it on jumps the viewer to the end and
 * subscribes a handler that scrolls back to the bottom whenever the content height changes.
 * Turning it off removes that handler. Elements other than a ScrollViewer are ignored in both
 * branches.
 */
using System.Windows;
using System.Windows.Controls;

namespace CMIOApp.Behaviour
{
    // Behavior helpers
    public static class AutoScrollBehavior
    {
        public static readonly DependencyProperty AutoScrollProperty =
            DependencyProperty.RegisterAttached("AutoScroll", typeof(bool), typeof(AutoScrollBehavior), new PropertyMetadata(false, AutoScrollPropertyChanged));

        public static void AutoScrollPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var scrollViewer = obj as ScrollViewer;
            if (scrollViewer != null && (bool)args.NewValue)
            {
                scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                // The viewer is moved to the end at once so that content already present is shown
                // from the bottom.
                scrollViewer.ScrollToEnd();
            }
            else if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
        }

        private static void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ExtentHeightChange is nonzero only when the content grew or shrank. Scrolling by
            // hand changes only the offset, so it is not pulled back to the bottom.
            if (e.ExtentHeightChange != 0)
            {
                (sender as ScrollViewer)?.ScrollToBottom();
            }
        }

        public static bool GetAutoScroll(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoScrollProperty);
        }

        public static void SetAutoScroll(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoScrollProperty, value);

        }
    }
}
