/*
 * XAML markup extension that turns its Text key into a string from the embedded
 * Properties.Resources table for the current culture. A null key yields null. A missing or empty
 * entry, or an exception during lookup, yields the key itself.
 */
using IntegralScan.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace IntegralScan
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = @"IntegralScan.Properties.Resources";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return null;
            }

            // Return translated text
            ResourceManager resmgr = new ResourceManager(ResourceId, typeof(IntegralScan.TranslateExtension).GetTypeInfo().Assembly);

            var translation = Text;

            try
            {
                // The resource manager falls back from a regional culture to its neutral-language
                // strings.
                translation = resmgr.GetString(Text, CultureInfo.CurrentCulture);

                // For example, a key with no entry makes GetString return null, so the key text is
                // displayed instead.
                if (string.IsNullOrEmpty(translation))
                {
                    translation = Text;
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged. translation still holds Text, so the key is
                // returned.
                Console.WriteLine("Error Translation: {0}", ex.Message);
            }

            return translation;
        }
    }
}
