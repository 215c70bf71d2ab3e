using System;
using System.Windows.Data;
using System.Windows;

namespace MideRa
{
    /// <summary>
    /// Converter for converting widths of auxilliary column with value previously passed to it
    /// </summary>
    public class WidthConverter : IValueConverter
    {
        /// <summary>
        /// Main conversion method
        /// </summary>
        /// <param name="value">passed value</param>
        /// <param name="type">converter target type</param>
        /// <param name="parameter">target converter parameter</param>
        /// <param name="culture">target culture</param>
        /// <returns>Returns new double width value</returns>
        public Object Convert(Object value, Type type, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            var treeListView = value as TreeListView;
            var treeGridView = treeListView.Columns;
            int width = 0;
            // A parameter that parses as an integer is returned as the width itself; anything
            // else, such as "0.3%", is treated as a percent string.
            var isPercent = parameter != null && !int.TryParse(parameter.ToString(), out width);
            if (isPercent)
            {
                string param = parameter.ToString();
                // Drops the last character, expected to be the percent sign, so "0.3%" becomes
                // "0.3".
                var extraValue = param.Substring(0, param.Length - 1);
                double valDouble = 0;
                // Swaps the decimal separator until it parses with the invariant culture's '.', so
                // no culture reads the dot as a thousands separator; a string with neither '.' nor
                // ',' that still fails to parse never leaves this loop.
                while (!double.TryParse(extraValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out valDouble))
                {
                    if (extraValue.IndexOf('.') >= 0)
                    {
                        extraValue = extraValue.Replace('.', ',');
                    }
                    else if (extraValue.IndexOf(',') >= 0)
                    {
                        extraValue = extraValue.Replace(',', '.');
                    }
                }
                // The parsed number is a fraction, not a percent: a 500-wide list with "0.3%"
                // gives 150.
                return (treeListView.ActualWidth * valDouble);
            }
            else
                return width;
        }
        public Object ConvertBack(Object o, Type type, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
