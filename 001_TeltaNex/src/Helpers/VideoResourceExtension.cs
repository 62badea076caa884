/*
 * XAML markup extension that turns a resource name into a video source for the Octane video
 * player.
 */
using System;
using Octane.Xamarin.Forms.VideoPlayer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TeltaNex.Helpers
{
    /// <summary>
    /// ContentProperty lets XAML give the name without naming the Resource property.
    /// </summary>
    [ContentProperty("Resource")]
    public class VideoResourceExtension : IMarkupExtension
    {
        public string Resource { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // An unset Resource yields null instead of a source.
            if (Resource == null)
            {
                return null;
            }

            var videoSource = VideoSource.FromResource(Resource, null);
            return videoSource;
        }

    }
}
