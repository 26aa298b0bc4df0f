using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CMIOApp.Behaviour {
    /// <summary>
    /// Attached properties that run an ICommand when the user starts or finishes dragging a
    /// Slider's thumb. Clicking the track without dragging the thumb raises neither.
    /// </summary>
    class SliderExtension {
        // Create an attached dependency property called
        // DragStartedCommand with a default value of null.
        public static readonly DependencyProperty DragStartedCommandProperty =
            DependencyProperty.RegisterAttached(
                "DragStartedCommand", typeof(ICommand),
                typeof(SliderExtension),
                new PropertyMetadata(null, OnDragStartedCommandChanged));

        // This is called when the value of the DragStartedCommand
        // property changes.
        private static void OnDragStartedCommandChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e) {
            // Check that our DependencyObject is a Slider
            if (!(d is Slider slider))
                return;

            // Only wire it up when the new value is set to
            // something other than null.
            if (e.NewValue is ICommand) {
                // Wait until the template has been applied, because the
                // thumb is not created until then.
                slider.Loaded += SliderOnLoaded_DragStarted;
            }
        }

        // This is the event handler we attached when the command
        // is set.
        private static void SliderOnLoaded_DragStarted(
            object sender, RoutedEventArgs e) {
            // Only Sliders get this handler, because the changed callback returns early for
            // anything else.
            if (!(sender is Slider slider))
                return;

            // Remove the event handler so the template
            // is only applied once.
            slider.Loaded -= SliderOnLoaded_DragStarted;

            // PART_Track is the track part of the Slider template. If the template has none, no
            // drag command is wired and nothing reports it.
            if (!(slider.Template.FindName("PART_Track",
                slider) is Track track))
                return;

            // The command is looked up at each drag, so a later value of the property is used
            // without rewiring. Its parameter is always null.
            track.Thumb.DragStarted += (dragStartedSender,
                                                   dragStartedArgs) =>
                GetDragStartedCommand(slider).Execute(null); // Thumb.DragStarted AttachedCommand
        }

        // This is the accessor that WPF uses to set the value
        // of our DependencyProperty
        public static void SetDragStartedCommand(
            DependencyObject element, ICommand value) =>
            element.SetValue(DragStartedCommandProperty, value);

        // This is the accessor that WPF uses to read the value
        // of our DependencyProperty
        public static ICommand GetDragStartedCommand(DependencyObject element) =>
            (ICommand)element.GetValue(DragStartedCommandProperty);

        // ----------------------------------------------------
        //                End DragStarted
        // ----------------------------------------------------





        // Create an attached dependency property called
        // DragCompletedCommand with a default value of null.
        public static readonly DependencyProperty DragCompletedCommandProperty =
            DependencyProperty.RegisterAttached(
                "DragCompletedCommand", typeof(ICommand),
                typeof(SliderExtension),
                new PropertyMetadata(null, OnDragCompletedCommandChanged));

        // This is called when the value of the DragCompletedCommand
        // property changes.
        private static void OnDragCompletedCommandChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e) {
            // Check that our DependencyObject is a Slider
            if (!(d is Slider slider))
                return;

            // Only wire it up when the new value is set to
            // something other than null.
            if (e.NewValue is ICommand) {
                // Wait until the template has been applied, because the
                // thumb is not created until then.
                slider.Loaded += SliderOnLoaded_DragCompleted;
            }
        }

        // This is the event handler we attached when the command
        // is set.
        private static void SliderOnLoaded_DragCompleted(
            object sender, RoutedEventArgs e) {
            if (!(sender is Slider slider))
                return;

            // Remove the event handler so the template
            // is only applied once.
            slider.Loaded -= SliderOnLoaded_DragCompleted;

            // As with DragStarted, a template without PART_Track leaves DragCompleted unwired.
            if (!(slider.Template.FindName("PART_Track",
                    slider) is Track track))
                return;

            // Read when the drag ends, like DragStarted; Execute always receives null.
            track.Thumb.DragCompleted += (dragCompletedSender,
                                                     dragCompletedArgs) =>
                GetDragCompletedCommand(slider).Execute(null); // Thumb.DragCompleted AttachedCommand
        }

        // This is the accessor that WPF uses to set the value
        // of our DependencyProperty
        public static void SetDragCompletedCommand(
            DependencyObject element, ICommand value) =>
            element.SetValue(DragCompletedCommandProperty, value);

        // This is the accessor that WPF uses to read the value
        // of our DependencyProperty
        public static ICommand GetDragCompletedCommand(DependencyObject element) =>
            (ICommand)element.GetValue(DragCompletedCommandProperty);
    }
}
