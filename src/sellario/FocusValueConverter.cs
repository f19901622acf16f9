/*
 * Turns a bool focus state into the string "1" when true and "0" when false, for use in WPF
 * bindings; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace sellario
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class FocusValueConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; anything else throws on this cast.
            bool isFocused = (bool)value;
            if (!isFocused)
            {
                return "0";
            }
            else
            {
                return "1";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning null makes the converter usable one-way only.
            return null;
        }

        #endregion
    }
}
