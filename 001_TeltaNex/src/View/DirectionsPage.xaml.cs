/*
 * Drives a map page that routes the user from their current GPS fix to a typed destination.
 * OnAppearing reads the navigation setting string and shows or hides the map and search box to
 * match. A search fetches the current position, asks Directions for a route, stores it in
 * CurrentDirections and then shows a confirmation box. Starting the route subscribes to geolocator
 * updates. Each update either recenters the map closely on the user or, within 25 meters of the
 * route's last point, ends the navigation. Cancelling or aborting clears the drawn polylines and
 * moves the map back to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using TeltaNex.Helpers;
using TeltaNex.Maps;
using static TeltaNex.Maps.Directions;
using TeltaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Polyline = TeltaNex.Maps.Polyline;
using Position = Plugin.Geolocator.Abstractions.Position;

namespace TeltaNex.View
{
    public sealed partial class DirectionsPage : ContentPage
    {
        /// <summary>
        /// Set on each OnAppearing from the page content. OnSearchButtonClicked and StartSearch
        /// read its text, so they rely on OnAppearing having run first.
        /// </summary>
        private Entry toEntry;
        /// <summary>
        /// Holds the latest route from StartSearch: Item1 is the result and Item2 the point list
        /// whose last entry is treated as the destination. Until a search completes both items are
        /// null, which OnPositionChanged and JumpToTargetLocation check before using them.
        /// </summary>
        private ValueTuple<DirectionsResult, List<Xamarin.Forms.Maps.Position>> CurrentDirections;   

        public DirectionsViewModel ViewModel { get; set; }

        public DirectionsPage()
        {
            this.InitializeComponent();

            // The view model is also the binding context, so XAML bindings resolve against it.
            ViewModel = new DirectionsViewModel();
            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            // Anzeigezustände wiederherstellen
            base.OnAppearing();
            
            CustomMap navigationMap = (CustomMap) Content.FindByName("NavigationMap");
            toEntry = (Entry) Content.FindByName("ToLocationEntry");

            // The setting is compared as a string. "True" turns a disabled map on and "False"
            // tears an enabled navigation down; any other value, or a state that already matches,
            // leaves the page unchanged.
            var navi = TeltaNex.Helpers.Settings.Current.SettingActivateNavigationState;
            System.Console.WriteLine(navi);
            if (!IsNavigationActivated() && TeltaNex.Helpers.Settings.Current.SettingActivateNavigationState == "True")
            {
                 SetNavigationState(true);
            }
             
            else if (IsNavigationActivated() && TeltaNex.Helpers.Settings.Current.SettingActivateNavigationState == "False")
            {
                // A null sender is passed because the handlers do not read it. Cancel stops
                // position listening and abort clears the lines and resets the boxes, both before
                // the map is disabled.
                OnCancelNavigationButtonClicked(null, new EventArgs());
                OnAbortRouteButtonClicked(null, new EventArgs());
                SetNavigationState(false);
            }
        }

        /**
         * Gibt Wahr zurück, wenn die Karte aktiviert ist 
         */
        private bool IsNavigationActivated()
        {
            // The map's IsEnabled flag serves as the record of whether navigation is on;
            // SetNavigationState keeps it in step with visibility.
            return ((CustomMap) FindByName("NavigationMap")).IsEnabled;
        }

        /**
         * Zustand der Navigation setzten
         */
        private void SetNavigationState(bool state)
        {
            ((CustomMap) FindByName("NavigationMap")).IsEnabled = state;
            ((CustomMap) FindByName("NavigationMap")).IsVisible = state;
            ((ContentView) FindByName("NavigationBox")).IsEnabled = state;
            ((ContentView) FindByName("NavigationBox")).IsVisible = state;
            // Only turning navigation on recenters the map, since a hidden map needs no position.
            if (state)
            {
                JumpToCurrentLocation();
            }
        }

        // Methoden Seite
        private void OnMapActivateButton(object sender, EventArgs e)
        {
            ((Switch) App.MainTabPage.SettingsPage.Content.FindByName("SettingActivateNavigationSwitch")).IsToggled = true;
            // Storing "True" before calling OnAppearing makes its first branch fire, enabling the
            // map if it is currently disabled.
            TeltaNex.Helpers.Settings.Current.SettingActivateNavigationState = "True";
            OnAppearing();
        }

        private void OnSearchButtonClicked(object sender, EventArgs e)
        {
            // An empty or null destination returns without touching any view, so the search box
            // stays as it is.
            if (string.IsNullOrEmpty(toEntry.Text))
            {
                return;
            }

            StartSearch();
        }

        private void OnStartRouteButtonClicked(object sender, EventArgs e)
        {
            ((ContentView) Content.FindByName("ConfirmationBox")).IsVisible = false;
            ((ContentView) Content.FindByName("NavigationBox")).IsVisible = false;
            ((ContentView) Content.FindByName("NavigationBottom")).IsVisible = true;
            
            // StartListening is async void and returns at its first await, so this handler does
            // not wait for updates to begin.
            StartListening();
        }

        private void OnCancelNavigationButtonClicked(object sender, EventArgs e)
        {
            ((ContentView) Content.FindByName("ConfirmationBox")).IsVisible = false;
            ((ContentView) Content.FindByName("NavigationBox")).IsVisible = true;
            ((ContentView) Content.FindByName("NavigationBottom")).IsVisible = false;
            
            // Stopping updates first keeps OnPositionChanged from recentering the map on the user
            // after the route is removed.
            StopListening();
            Directions.ClearAllPolylines();
            JumpToCurrentLocation();
        }

        private async void StartListening()
        {
            // Guards against subscribing the handlers twice; a second start while already
            // listening does nothing.
            if (CrossGeolocator.Current.IsListening)
            {
                return;
            }

            // Updates come at most every 2.5 seconds and after at least 0.5 meters of movement,
            // without heading and without background updates.
            await CrossGeolocator.Current.StartListeningAsync(
                TimeSpan.FromSeconds(2.5),
                0.5,
                false,
                new ListenerSettings()
                {
                    ActivityType = ActivityType.Fitness,
                    AllowBackgroundUpdates = false
                });

            CrossGeolocator.Current.DesiredAccuracy = 2.5;
            // Handlers are attached only after listening has started, and StopListening detaches
            // the same two, so start and stop must stay paired.
            CrossGeolocator.Current.PositionChanged += OnPositionChanged;
            CrossGeolocator.Current.PositionError += OnPositionError;
        }

        private async void StopListening()
        {
            if (!CrossGeolocator.Current.IsListening)
            {
                return;
            }

            await CrossGeolocator.Current.StopListeningAsync();
            // Restores the accuracy to 5 after StartListening set it to 2.5.
            CrossGeolocator.Current.DesiredAccuracy = 5;
            CrossGeolocator.Current.PositionChanged -= OnPositionChanged;
            CrossGeolocator.Current.PositionError -= OnPositionError;
        }

        private void OnPositionError(object sender, PositionErrorEventArgs e)
        {
            // Errors are only written to the console; listening continues and the map is not
            // moved.
            Console.WriteLine(e.Error);
        }

        private void OnPositionChanged(object sender, PositionEventArgs e)
        {
            // Überprüfen, ob Linien existieren und ob die aktuelle Location in der Nähe des Ziels ist
            if (CurrentDirections.Item1 != null && CurrentDirections.Item2 != null) // Linien existieren
            {
                // The user's position and the route's last point are packed into the Southwest and
                // Northeast types only to feed GetDistanceForPoints, and the cast to float drops
                // some precision from the doubles.
                Southwest southwest = new Southwest()
                {
                    lat = (float) e.Position.Latitude,
                    lng = (float) e.Position.Longitude
                };

                Maps.Directions.Northeast northeast = new Maps.Directions.Northeast()
                {
                    lat = (float) CurrentDirections.Item2.Last().Latitude,
                    lng = (float) CurrentDirections.Item2.Last().Longitude
                };

                Xamarin.Forms.Maps.Distance distance = Directions.GetDistanceForPoints(southwest, northeast);

                // Arrival is judged by distance to the last route point. At 24 meters the
                // navigation ends; at 25 or more the map keeps following the user.
                if (distance.Meters < 25)
                {
                    FinishNavigationSuccessfully();
                    // The target view of the finish stays; the map is not recentred on the user
                    return;
                }
            }

            // Also reached when no route is stored, so the map still follows the user at a 75
            // meter radius.
            UpdateNavigationData(e.Position.Latitude, e.Position.Longitude);
        }

        /**
         * Ziel wurde erfolgreich erreicht
         */
        private void FinishNavigationSuccessfully()
        {
            // Abort clears the lines and restores the search box, then cancel hides the bottom
            // panel and stops listening. Both of these also request the current location.
            OnAbortRouteButtonClicked(null, null);
            OnCancelNavigationButtonClicked(null, null);
            
            // Neither the abort nor the cancel call resets CurrentDirections, so its last point is
            // still available here.
            JumpToTargetLocation();
        }

        private void OnAbortRouteButtonClicked(object sender, EventArgs e)
        {
            // Also called from OnAppearing and FinishNavigationSuccessfully with null arguments.
            // It does not stop position listening itself.
            Directions.ClearAllPolylines();
            ((ContentView) Content.FindByName("ConfirmationBox")).IsVisible = false;
            ((ContentView) Content.FindByName("NavigationBox")).IsVisible = true;

            JumpToCurrentLocation();
        }

        /**
         * Fokusiert die Karte auf den Standort
         */
        private async void JumpToCurrentLocation()
        {
            // Waits at most one second for a fix; the map moves only after the position arrives,
            // and stays where it is without one.
            Position position;
            try
            {
                position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(1000));
            }
            catch (Exception)
            {
                return;
            }

            // Neue Map-Ausrichtung
            CustomMap navigationMap = (CustomMap) Content.FindByName("NavigationMap");
            // A 250 meter radius gives an overview around the user, wider than the 75 meters used
            // while following a route.
            navigationMap.MoveToRegion(
                MapSpan.FromCenterAndRadius(
                    new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude),
                    Xamarin.Forms.Maps.Distance.FromMeters(250)));
        }

        /**
         * Fokusiert die Karte auf den Zielort
         */
        private void JumpToTargetLocation()
        {
            // Without a stored route the map is left where it is.
            if (CurrentDirections.Item2 != null)
            {
                Xamarin.Forms.Maps.Position target = CurrentDirections.Item2.Last();

                CustomMap navigationMap = (CustomMap) Content.FindByName("NavigationMap");
                navigationMap.MoveToRegion(
                    MapSpan.FromCenterAndRadius(
                        new Xamarin.Forms.Maps.Position(target.Latitude, target.Longitude),
                        Xamarin.Forms.Maps.Distance.FromMeters(250)));
            }
        }

        /**
         * Zentriert die Karte auf den angegebenen Punkt
         */
        private void UpdateNavigationData(double latitude, double longitude)
        {
            var navigationMap = (CustomMap) Content.FindByName("NavigationMap");
            navigationMap.MoveToRegion(
                MapSpan.FromCenterAndRadius(
                    new Xamarin.Forms.Maps.Position(latitude, longitude),
                    Xamarin.Forms.Maps.Distance.FromMeters(75)));
        }

        /**
         * Berechnet eine Route zum gesuchten Ziel
         */
        private async void StartSearch()
        {
            // Setze ansichten zurück
            ((ContentView) Content.FindByName("NavigationBox")).IsVisible = false;
            ((ContentView) Content.FindByName("LoadingMapBox")).IsVisible = true;
            ((ContentView) Content.FindByName("ConfirmationBox")).IsVisible = false;

            // Aktuelle Position aus Geolocator; without a fix the search box comes back
            Position position;
            try
            {
                position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(1000));
            }
            catch (Exception)
            {
                ((ContentView) Content.FindByName("LoadingMapBox")).IsVisible = false;
                ((ContentView) Content.FindByName("NavigationBox")).IsVisible = true;
                return;
            }

            // ToString uses the current culture, which may write a comma as the decimal separator.
            // Replacing it keeps the comma free to separate latitude from longitude; for example,
            // 52,52 and 13,405 become "52.52,13.405".
            string latitude = position.Latitude.ToString();
            latitude = latitude.Replace(",", ".");

            string longitude = position.Longitude.ToString();
            longitude = longitude.Replace(",", ".");

            // The route request takes this "lat,lng" string as origin and the entry text as
            // destination. Its result replaces CurrentDirections, and only then is the
            // confirmation box shown.
            string coordinatesAsString = latitude + "," + longitude;
            
            // Weglinienberechnung durchführen
            CurrentDirections = await Directions.GetDirectionsFromTo(coordinatesAsString, toEntry.Text);

            // Views steuern
            ((ContentView) Content.FindByName("LoadingMapBox")).IsVisible = false;
            ((ContentView) Content.FindByName("NavigationBox")).IsVisible = false;
            ((ContentView) Content.FindByName("ConfirmationBox")).IsVisible = true;
        }
    }
}
