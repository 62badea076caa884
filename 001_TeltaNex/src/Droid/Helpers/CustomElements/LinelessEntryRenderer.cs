/*
 * Registers, through the assembly attribute, a renderer for every Xamarin.Forms Entry on Android
 * that replaces the native control's background with a transparent drawable, which removes the
 * default underline.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using TeltaNex.Droid.Helpers.CustomElements;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(LinelessEntryRenderer))]
namespace TeltaNex.Droid.Helpers.CustomElements
{
    public class LinelessEntryRenderer : EntryRenderer
    {
        public LinelessEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Skip when the native control does not exist yet or the element is being detached.
            if (Control != null && e.NewElement != null)
            {
                GradientDrawable shape = new GradientDrawable();
                shape.SetColor(Android.Graphics.Color.Transparent);
                Control.SetBackground(shape);
            }
        }
    }
}
