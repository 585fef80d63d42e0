/*
 * Maps a state code string to a display color for Xamarin.Forms bindings. The listed codes give
 * green, orange or red, and any other value gives light gray, including null, empty or non-string
 * values. Converting back returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BribeRa.Article.Views
{
	public class ArticleStateToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var state = value as string;

			if (!string.IsNullOrEmpty(state))
			{
				switch (state)
				{
					// This code includes a trailing space, so "H" without the space falls to light
					// gray. Matching is exact and case-sensitive.
					case @"H ": return Color.Green;
					case @"HH": return Color.Green;
					case @"HN": return Color.Orange;
					case @"HA": return Color.Orange; 
					case @"HI": return Color.Orange;
					case @"HW": return Color.Red;
					case @"HQ": return Color.Red;
					case @"HG": return Color.Red;
					default:
						return Color.LightGray;
				}
			}
			else
			{
				return Color.LightGray;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
