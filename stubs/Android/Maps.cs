// Stand-in for Xamarin.Forms.Maps, its Android renderer and Google Maps for Android.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            // Only the latitude is bounded to -90..90. The longitude is kept as given, where
            // Xamarin.Forms.Maps also brings it into -180..180.
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }
    }

    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            // This only stores the center and radius. Xamarin.Forms.Maps also works out the span's
            // latitude and longitude degrees from them.
            return new MapSpan(center, radius);
        }
    }

    public class Map : View
    {
        MapSpan visibleRegion;

        /// <summary>The region shown; the stand-in map moves there at once.</summary>
        public MapSpan VisibleRegion
        {
            get { return visibleRegion; }
            private set
            {
                visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
        }
    }
}

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : ViewRenderer<Map, MapView>, IOnMapReadyCallback
    {
        public MapRenderer(Context context) : base(context)
        {
        }

        protected Map Map => Element;
        protected GoogleMap NativeMap { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            if (Control == null)
                SetNativeControl(new MapView(Context));
            base.OnElementChanged(e);
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap)
        {
            OnMapReady(googleMap);
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            NativeMap = map;
        }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapView : global::Android.Views.View
    {
        public MapView(Context context) : base(context)
        {
        }

        public GoogleMap GoogleMap { get; } = new GoogleMap();

        /// <summary>The map is ready on a later turn of the main thread, as on Android.</summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Looper.MainLooper.Post(() => callback.OnMapReady(GoogleMap));
        }
    }

    public class GoogleMap : Java.Lang.Object
    {
        internal readonly List<Polyline> polylines = new List<Polyline>();

        /// <summary>The polylines drawn on the map.</summary>
        public IReadOnlyList<Polyline> Polylines => polylines;

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, options);
            polylines.Add(polyline);
            return polyline;
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class PolylineOptions : Java.Lang.Object
    {
        internal readonly List<LatLng> points = new List<LatLng>();
        internal int color;

        public PolylineOptions InvokeColor(int color)
        {
            this.color = color;
            return this;
        }

        public PolylineOptions Add(LatLng point)
        {
            points.Add(point);
            return this;
        }
    }

    public class Polyline : Java.Lang.Object
    {
        readonly GoogleMap map;

        internal Polyline(GoogleMap map, PolylineOptions options)
        {
            this.map = map;
            Points = new List<LatLng>(options.points);
            Color = options.color;
        }

        public IList<LatLng> Points { get; }
        public int Color { get; }

        public void Remove()
        {
            map.polylines.Remove(this);
        }
    }
}
