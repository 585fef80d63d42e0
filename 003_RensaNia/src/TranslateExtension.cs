/*
 * Supplies translated text to XAML by looking up the Text key in the assembly's resources for the
 * current culture. It returns the key itself when no non-empty entry exists or the lookup throws.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RensaNia
{
    [ContentPropertyAttribute("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "RensaNia.Properties.Resources";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return null;

            // A new ResourceManager is built on every call.
            ResourceManager resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            string translation = Text;
            try
            {
                // The resource manager falls back from a regional culture to its parent, so for
                // example "de-DE" finds the neutral "de" resources.
                translation = resmgr.GetString(Text, CultureInfo.CurrentCulture);
                if (string.IsNullOrEmpty(translation))
                {
                    translation = Text;
                }
            }
            catch (Exception e)
            {
                // If GetString throws, translation keeps the key from its first assignment, so the
                // key is returned.
                Console.WriteLine("Error Translation: {0}", e.Message);
            }

            return translation;
        }
    }
}
