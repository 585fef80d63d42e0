/*
 * Binding converter that shows a DateTime as local time in the "f" pattern (full date, short
 * time). Null shows as empty text, and ConvertBack always throws NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElementCapture.Converter
{
    public class DateTimeToStringConverter : IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }            

            // A non-null value that is not a DateTime makes this cast throw InvalidCastException.
            DateTime dt = (DateTime)value;            
            // "f" is applied with the thread's current culture, not the culture argument.
            return dt.ToLocalTime().ToString("f");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
