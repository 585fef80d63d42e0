/*
 * Markup extension that turns a XAML key into its text from the resource file for the current
 * culture. If the text is missing, empty or its lookup throws, the key itself is shown; a null key
 * gives null.
 */
using System;
using System.Globalization;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BribeRa
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return null;

            ResourceManager resmgr = Properties.Resources.ResourceManager;

            var translation = Text;

            try
            {
                // The resource manager falls back from a regional culture to its neutral parent,
                // so regional variants share one neutral translation.
                translation = resmgr.GetString(Text, CultureInfo.CurrentCulture);
                if (string.IsNullOrEmpty(translation))
                {
                    translation = Text;
                }
            }
            catch (Exception ex)
            {
                // A lookup failure is only logged, so the page still shows the key rather than
                // failing to load.
                Console.WriteLine("Error Translation: {0}", ex.Message);
            }

            return translation;
        }
    }
}
