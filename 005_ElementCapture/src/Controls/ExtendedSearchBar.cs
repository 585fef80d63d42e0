/*
 * Extends the Xamarin.Forms search bar with three bindable properties: a nullable tint colour and
 * two free-form style strings. Each property is a thin wrapper over GetValue and SetValue, so it
 * works with data binding and styles. The class itself only stores these values and never reads
 * them.
 */
using Xamarin.Forms;

namespace ElementCapture.Controls
{
    public class ExtendedSearchBar : SearchBar
    {
        /// <summary>
        /// No default value is passed to Create, so BarTint and both style strings start as null
        /// until they are set.
        /// </summary>
        public static readonly BindableProperty BarTintProperty = BindableProperty.Create(nameof(BarTint), typeof(Color?), typeof(ExtendedSearchBar));
        public static readonly BindableProperty SearchStyleProperty = BindableProperty.Create(nameof(SearchStyle), typeof(string), typeof(ExtendedSearchBar));
        public static readonly BindableProperty BarStyleProperty = BindableProperty.Create(nameof(BarStyle), typeof(string), typeof(ExtendedSearchBar));

        public ExtendedSearchBar() : base()
        {
        }

        public Color? BarTint
        {
            get => (Color?)GetValue(BarTintProperty);
            set => SetValue(BarTintProperty, value);
        }
        public string SearchStyle
        {
            get => (string)GetValue(SearchStyleProperty);
            set => SetValue(SearchStyleProperty, value);
        }
        public string BarStyle
        {
            get => (string)GetValue(BarStyleProperty);
            set => SetValue(BarStyleProperty, value);
        }
    }
}
