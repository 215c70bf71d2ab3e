using System;
using System.Windows.Data;

namespace MideRa
{
    /// <summary>
    /// Binds a check box to one of the engine's int flags: 0 is unchecked, any other value
    /// checked, and a checked box gives 1.
    /// </summary>
    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is int && (int)value != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool && (bool)value ? 1 : 0;
        }
    }
}
