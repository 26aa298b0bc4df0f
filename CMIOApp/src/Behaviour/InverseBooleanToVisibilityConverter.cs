/*
 * Passes Collapsed and Visible, in that order, to the BooleanConverter base as its two Visibility
 * values, for use as a binding converter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace CMIOApp.Behaviour
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public sealed class InverseBooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        public InverseBooleanToVisibilityConverter() :
            base(Visibility.Collapsed, Visibility.Visible)
        { }
    }
}
