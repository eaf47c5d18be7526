/*
 * Binding converter that renders Markdown text to an HTML string with CommonMark, so it can be
 * shown in an HTML view.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using CommonMark;
namespace EvraRix
{
    public class MarkdownToHtml :IValueConverter
    {
        public MarkdownToHtml()
        {
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // ToString lets any bound object be rendered through its text form; null has already
            // returned an empty string above.
            return CommonMarkConverter.Convert(value.ToString());
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
