/*
 * Validates text input that must parse as an integer inside the inclusive Min to Max bounds.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CMIOApp.Domain
{
    public class IntRangeValidationRule : ValidationRule
    {
        public int Min { get; set; }
        public int Max { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            int num = 0;

            try
            {
                // An empty string leaves num at 0, so it passes only if 0 lies within the bounds.
                // A null or non-string value throws inside the try and is reported as invalid.
                if (((string)value).Length > 0)
                {
                    num = Int32.Parse((string)value);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }

            // Example: with Min 1 and Max 10, "11" parses but fails here, while "abc" fails in the
            // catch and never reaches this check.
            if ((num < Min) || (num > Max))
            {
                return new ValidationResult(false,
                  string.Format("Please enter a value in the range: {0}-{1}.", Min, Max));
            }

            return ValidationResult.ValidResult;


        }
    }
}
