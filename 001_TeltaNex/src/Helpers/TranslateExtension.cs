using System;
using TeltaNex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TeltaNex
{
    /// <summary>
    /// XAML markup extension giving the translation of its Text key.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return DynamicTranslationHelper.GetTranslationString(Text);
        }
    }
}
