/*
 * Clamps an integer in place to a range, and turns an enum value into the text of its Description
 * attribute, falling back to the value's name.
 */
using CMIOManager;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace CMIOApp
{
    class Utilities
    {
        public static void CheckLimits(ref int value, int negative, int positive)
        {
            // The upper bound is checked first, so if negative exceeds positive the result ends at
            // negative; with range -100..100, 150 becomes 100.
            if (value > positive)
            {
                value = positive;
            }
            if (value < negative)
            {
                value = negative;
            }
        }
        public static string GetEnumDescription(Enum value)
        {
            // fi is null when no field matches, such as for an undefined numeric value, and the
            // null-conditional then sends control to the fallback.
            var fi = value.GetType().GetField(value.ToString());
            var attributes = (DescriptionAttribute[])fi?.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Any()) { return attributes.First().Description; }
            return value.ToString(); // Return ToString if the value doesn't have a description
        }
    }
}
