/*
 * Binding converter that turns a hex colour string into a Xamarin.Forms Color, using white when
 * the string is blank.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraRix
{
	public class BackgroudColorConverter : IValueConverter
	{
		public BackgroudColorConverter()
		{

		}
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or empty value becomes "#FFFFFF". Because of the cast, a non-string value
			// throws InvalidCastException.
			if (string.IsNullOrEmpty((string)value))
				value = "#FFFFFF";
			return Color.FromHex(value.ToString());
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The conversion is one-way only.
			throw new NotImplementedException();
		}
	}
}
