/*
 * Draws a route on the Android Google map behind the CustomMap control and can move the map to the
 * device's position. When a CustomMap is attached, its route coordinates are kept and the native
 * map is requested. OnMapReady then hands the map to the base renderer and draws the route, but
 * only when location permission has been granted. Each drawn line is kept in a list so that
 * ClearAllPolylines can take them all off the map, and the static Instance is how other code
 * reaches the renderer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using TeltaNex.Maps;
using Xamarin.Forms;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using MapView = Android.Gms.Maps.MapView;

[assembly: ExportRenderer(typeof(CustomMap), typeof(TeltaNex.Droid.Maps.CustomMapRenderer))]

namespace TeltaNex.Droid.Maps
{
    class CustomMapRenderer : MapRenderer
    {
        public static CustomMapRenderer Instance { get; set; }
        private List<Xamarin.Forms.Maps.Position> routeCoordinates;
        public GoogleMap googleMap;
        private List<Android.Gms.Maps.Model.Polyline> polyLinePoints = new List<Android.Gms.Maps.Model.Polyline>();

        public CustomMapRenderer(Context context) : base(context)
        {
            // Each new renderer replaces the previous one here, so Instance points to the most
            // recently constructed renderer.
            Instance = this;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var customMap = (CustomMap)e.NewElement;
                routeCoordinates = customMap.RouteCoordinates;

                // Subscribe
                Control.GetMapAsync(this);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            
        }

        protected override void OnMapReady(GoogleMap map)
        {
            this.googleMap = map;

            if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted &&
                Android.Support.V4.Content.ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Granted)
            {
                // Without both fine and coarse location permission, the base setup and the route
                // drawing are skipped and only the map reference is stored.
                base.OnMapReady(map);
                UpdatePolyLine();
            }
        }

        public async void JumpToCurrentLocation()
        {
            var locator = Plugin.Geolocator.CrossGeolocator.Current;

            // Waits at most one second for a fix; without one the map stays where it is.
            Plugin.Geolocator.Abstractions.Position position;
            try
            {
                position = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(1000));
            }
            catch (Exception)
            {
                return;
            }

            // Centers the map on the fix with a 250 m radius, going through Instance rather than
            // this renderer.
            Instance.Map.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude), Xamarin.Forms.Maps.Distance.FromMeters(250)));
        }


        public void UpdatePolyLine()
        {
            var polylineOptions = new PolylineOptions();
            polylineOptions.InvokeColor(0x66FF0000);

            foreach (var position in routeCoordinates)
            {
                polylineOptions.Add(new LatLng(position.Latitude, position.Longitude));
            }

            // Every call adds a new line on top of any drawn before. routeCoordinates must already
            // have been set by OnElementChanged, and the native map must be ready.
            polyLinePoints.Add(NativeMap.AddPolyline(polylineOptions));
        }

        public void ClearAllPolylines()
        {
            foreach (var item in polyLinePoints)
            {
                item.Remove();
                item.Dispose();
            }

            // Remove takes each line off the map and Dispose releases its Java object, and the
            // list is then emptied so those lines are not touched again.
            polyLinePoints.Clear();
        }
    }
}
