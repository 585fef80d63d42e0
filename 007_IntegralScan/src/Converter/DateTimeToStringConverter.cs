/*
 * One-way binding converter that shows a DateTime as local time.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IntegralScan.Converter
{
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            // ToLocalTime treats an Unspecified Kind as UTC, and "f" formats with the thread's
            // current culture rather than the culture argument.
            DateTime d = (DateTime)value;
            return d.ToLocalTime().ToString("f");
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
