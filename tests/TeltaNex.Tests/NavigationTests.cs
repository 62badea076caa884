/*
 * Tests the Directions tab's map and route flow by reading the NavigationMap line of the screen
 * text. That line shows the map region as latitude,longitude with a radius, and each drawn
 * polyline with its point count. OnMap opens the map; WithRoute also searches a destination close
 * to the start, giving a route to start, abort or follow with gps commands. The last test calls
 * Directions.GetDistanceForPoints directly.
 */
using TeltaNex.Maps;
using Xunit;

namespace TeltaNex.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// Region expected when the map first centres on the phone's position, with a 250 m radius.
        /// </summary>
        const string Start = "CustomMap #NavigationMap [region 48.13715,11.57612 radius 250 m]";

        static Phone OnMap(bool purchased = false)
        {
            var phone = purchased ? Phone.Unlocked() : new Phone();
            phone.Do("tab Directions");
            phone.Do("tap Activate map");
            return phone;
        }

        static Phone WithRoute()
        {
            var phone = OnMap();
            // The destination is typed as latitude,longitude, a few hundred metres from the start
            // region.
            phone.Do("type ToLocationEntry 48.1400,11.5800");
            phone.Do("tap Search");
            return phone;
        }

        [Fact]
        public void ActivateButtonShowsTheMapAtThePhoneAndTheSettingHidesIt()
        {
            using (var phone = OnMap(purchased: true))
            {
                var screen = phone.Do("screen");
                Assert.Contains(Start, screen);
                Assert.Contains("Entry #ToLocationEntry", screen);
                // Activating the map also stores the navigation setting as the string "True", and
                // the settings switch then shows it as on.
                Assert.Equal("True", Helpers.Settings.Current.SettingActivateNavigationState);

                phone.Do("tab Settings");
                Assert.Contains("Switch #SettingActivateNavigationSwitch [on]", phone.Do("screen"));
                phone.Do("toggle SettingActivateNavigationSwitch off");
                phone.Do("tab Directions");
                screen = phone.Do("screen");
                Assert.DoesNotContain("NavigationMap", screen);
                Assert.DoesNotContain("ToLocationEntry", screen);
            }
        }

        [Fact]
        public void SearchDrawsTheRouteAndAsksToStart()
        {
            using (var phone = OnMap())
            {
                // Search with an empty destination does nothing: the search box stays and no
                // confirmation appears.
                phone.Do("tap Search");
                Assert.Contains("Entry #ToLocationEntry", phone.Do("screen"));
                Assert.DoesNotContain("ConfirmationBox", phone.Do("screen"));

                phone.Do("type ToLocationEntry 52.5200,13.4050");
                phone.Do("tap Search");
                var screen = phone.Do("screen");
                Assert.Contains("ContentView #ConfirmationBox", screen);
                // The far destination yields a 21-point route, and the search box is hidden while
                // the start is confirmed.
                Assert.Contains("21 points]", screen);
                Assert.DoesNotContain("ToLocationEntry", screen);

                // A place the stand-in cannot route gives the confirmation with no route
                phone.Do("tap Abort");
                phone.Do("clear ToLocationEntry");
                phone.Do("type ToLocationEntry Marienplatz");
                phone.Do("tap Search");
                screen = phone.Do("screen");
                Assert.Contains("ContentView #ConfirmationBox", screen);
                // The empty "[polylines 0 points]" marker is removed first, so any remaining "
                // points]" text would be a drawn route; none may be left.
                Assert.DoesNotContain(" points]", screen.Replace("[polylines 0 points]", ""));
            }
        }

        [Fact]
        public void FollowingTheRouteRecentresAndFinishesNearTheEnd()
        {
            using (var phone = WithRoute())
            {
                // Starting the route swaps in the navigation bar and sets the geolocator
                // listening.
                phone.Do("tap Start route");
                Assert.Contains("ContentView #NavigationBottom", phone.Do("screen"));
                Assert.Contains("geolocator: listening", phone.Do("device"));

                phone.Do("gps 48.1385 11.5780");
                // A fix recentres the map on it and narrows the radius to 75 m; the polyline text
                // now lists 0 and 6 points.
                Assert.Contains("[region 48.13850,11.57800 radius 75 m] [polylines 0 points 6 points]", phone.Do("screen"));

                // This fix is 0.00001 degrees, about 1.1 m, from the 48.1400,11.5800 destination.
                // It ends the route: polylines are cleared, the search box returns and the
                // geolocator stops.
                phone.Do("gps 48.13999 11.57999");
                var screen = phone.Do("screen");
                Assert.Contains("[polylines ]", screen);
                Assert.Contains("Entry #ToLocationEntry", screen);
                Assert.DoesNotContain("NavigationBottom", screen);
                Assert.Contains("geolocator: not listening", phone.Do("device"));
            }
        }

        [Fact]
        public void AbortAndCancelClearTheRouteAndReturnToThePhone()
        {
            using (var phone = WithRoute())
            {
                phone.Do("tap Abort");
                var screen = phone.Do("screen");
                // Abort leaves the map at the original region with no polylines.
                Assert.Contains(Start + " [polylines ]", screen);
                Assert.Contains("Entry #ToLocationEntry", screen);

                phone.Do("tap Search");
                phone.Do("tap Start route");
                phone.Do("gps 48.1385 11.5780");
                phone.Do("tap Cancel navigation");
                screen = phone.Do("screen");
                // Cancel keeps the map centred on the last fix but widens the radius back to 250
                // m.
                Assert.Contains("CustomMap #NavigationMap [region 48.13850,11.57800 radius 250 m] [polylines ]", screen);
                Assert.Contains("Entry #ToLocationEntry", screen);
                Assert.Contains("geolocator: not listening", phone.Do("device"));
            }
        }

        [Fact]
        public void WithoutALocationFixTheMapStaysAndTheSearchBoxComesBack()
        {
            using (var phone = new Phone())
            {
                // With gps off no fix arrives, so the map shows without a region, and a search
                // ends with neither a loading box nor a confirmation.
                phone.Do("gps off");
                phone.Do("tab Directions");
                phone.Do("tap Activate map");
                phone.Do("wait 1500");
                var screen = phone.Do("screen");
                Assert.Contains("CustomMap #NavigationMap", screen);
                Assert.DoesNotContain("[region", screen);

                phone.Do("type ToLocationEntry 48.1400,11.5800");
                phone.Do("tap Search");
                phone.Do("wait 1500");
                screen = phone.Do("screen");
                Assert.Contains("Entry #ToLocationEntry", screen);
                Assert.DoesNotContain("LoadingMapBox", screen);
                Assert.DoesNotContain("ConfirmationBox", screen);
            }
        }

        [Fact]
        public void DistanceIsTheGreatCircleDistance()
        {
            // One degree of longitude on the equator is R times pi over 180; with a mean Earth
            // radius of 6371 km that is about 111195 m, inside the asserted range.
            var distance = Directions.GetDistanceForPoints(new Directions.Southwest { lat = 0, lng = 0 }, new Directions.Northeast { lat = 0, lng = 1 });
            Assert.InRange(distance.Meters, 111194.4, 111195.4);

            // Berlin to Munich is about 504 km, and the window allows for the float coordinates.
            distance = Directions.GetDistanceForPoints(new Directions.Southwest { lat = 52.52f, lng = 13.405f }, new Directions.Northeast { lat = 48.1372f, lng = 11.5756f });
            Assert.InRange(distance.Meters, 503000, 506000);
        }
    }
}
