/*
 * Turns a bound integer into localized text through DTEngine's Localization lookup. It works both
 * as a value converter and as a markup extension in XAML. In the designer it returns fixed
 * placeholder text instead of doing a lookup.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DTEngine;
using System.Globalization;

namespace MideRa
{
    public class LocalizationConverter : MarkupExtension, IValueConverter
    {
        static LocalizationConverter _converter = null;

        public LocalizationConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every XAML use after the first receives the same shared converter object.
            if (_converter == null)
            {
                _converter = new LocalizationConverter();
            }
            return _converter;
        }
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return "Dummy String for Designer Mode";
            }

            // The bound value must be a boxed int, which is used as the string id.
            return Localization.GetString((int)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
