using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElementCapture
{
    /// <summary>
    /// Lets XAML pass the lookup key as the element's content.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "ElementCapture.Properties.Resources";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key yields null rather than a translation.
            if (Text == null)
                return null;

            ResourceManager resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);

            var translation = Text;

            try
            {
                // The resource manager falls back from a regional culture to its neutral parent,
                // so regional variants share one neutral translation.
                translation = resmgr.GetString(Text, CultureInfo.CurrentCulture);
                if (string.IsNullOrEmpty(translation))
                {
                    translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
                }
            }
            catch (Exception ex)
            {
                // On a lookup failure the key is returned unchanged.
                Console.WriteLine("Error Translation: {0}", ex.Message);
            }

            return translation;
        }
    }
}
