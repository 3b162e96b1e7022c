/*
 * Two WPF binding converters: one negates a boolean, and the other maps a boolean to Visible or
 * Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Wpf_VideoWall.Converter
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a bool target type is accepted, and the value must also be a bool or the cast
            // below throws.
            if (targetType != typeof(bool))

                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        /// <summary>
        /// Both converters throw on ConvertBack, so they suit only one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value counts as visible, so an unset binding keeps the element shown.
            if (value == null)
            {
                return Visibility.Visible;
            }
            return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
