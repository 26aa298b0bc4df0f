/*
 * Declares one attached bool property, default false, that any DependencyObject can carry and read
 * back through the static Set and Get pair. Nothing in this class reacts when the value changes.
 */
using System.Windows;


namespace CMIOApp.Domain
{
    public class CustomProperties : DependencyObject
    {
        public static readonly DependencyProperty BindingProperty = DependencyProperty.RegisterAttached(
            "BindingProperty",
            typeof(bool),
            typeof(CustomProperties),
            new PropertyMetadata(false));

        public static void SetBindingProperty(DependencyObject target, bool value)
        {
            target.SetValue(BindingProperty, value);
        }

        public static bool GetBindingProperty(DependencyObject target)
        {
            return (bool)target.GetValue(BindingProperty);
        }
    }


}
