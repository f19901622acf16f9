/*
 * One-way WPF converter that turns a bool into the string "0" for false or "1" for true.
 * ConvertBack returns null.
 */
using System;
using System.Windows.Data;

namespace sellario
{
    /// <summary>
    /// 转换器
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    public class BoolValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            // This is an unboxing cast, so value must be a boxed bool; null or any other type
            // throws here.
            Boolean boolValue = (Boolean)value;
            if (boolValue == false)
                return "0";
            else
                return "1";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
