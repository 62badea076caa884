/*
 * ContentPage that raises OnOrientationChanged when its allocated width changes after the first
 * layout. It reports Portrait when the new width is less than the height, and Landscape otherwise.
 */
using System;
using Xamarin.Forms;

namespace TeltaNex.Helpers.Orientation
{
    public class OrientationContentPage : ContentPage
    {
        private double _width;
        private double _height;

        public OrientationContentPage()
        {
            Init();
        }
        
        private void Init()
        {
            // Forms reports -1 for Width and Height before the first layout. OnSizeAllocated
            // relies on that to skip the first allocation.
            _width = this.Width;
            _height = this.Height;
        }

        //basische Methode zum regristrieren
        public event EventHandler<PageOrientationEventArgs> OnOrientationChanged = delegate { };

        //gibt den Auslöser ggf. an die PCL weiter
        protected override void OnSizeAllocated(double width, double height)
        {
            // Saves the previous width before it is overwritten. An unchanged size returns early.
            var _width_old = _width;

            base.OnSizeAllocated(width, height);

            if (_width == width && _height == height) return;
            else
            {
                _width = width;
                _height = height;
            }

            // The first real allocation only records the size and raises no event.
            if (_width_old == -1) return;

            // A change of height alone raises no event. For example, 360×640 followed by 640×360
            // raises Landscape.
            if (width != _width_old)
            {
                //send args
                OnOrientationChanged.Invoke(this, new PageOrientationEventArgs(width < height ? PageOrientation.Portrait : PageOrientation.Landscape));
            }
        }
    }

    public class PageOrientationEventArgs : EventArgs
    {
        public PageOrientation Orientation { get; }
        public PageOrientationEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }
    }
}
