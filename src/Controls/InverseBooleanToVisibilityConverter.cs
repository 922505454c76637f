/*
 * Converts a bool binding value to a Visibility with the sense inverted, so true hides the element
 * and false shows it. A parameter of "hidden", in any case, hides with Hidden instead of
 * Collapsed. Non-bool values leave the target unchanged, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FenneDex.Controls
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility collapse = Visibility.Collapsed;

            if (parameter is string && ((string)parameter).ToLower() == "hidden") collapse = Visibility.Hidden;

            if (value is bool)
            {
                return (bool)value ? collapse : Visibility.Visible;
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
