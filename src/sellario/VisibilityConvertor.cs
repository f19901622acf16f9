/*
 * WPF value converter that ignores its input and always returns Visibility.Visible. ConvertBack
 * returns null instead of a source value.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace sellario
{
    /// <summary>
    /// 转换器
    /// </summary>
    public class VisibilityConvertor : IValueConverter
    {     
        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
