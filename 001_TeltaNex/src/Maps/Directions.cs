/*
 * Requests a bicycling route between two places and deserializes the JSON reply into the nested
 * classes. When the status is OK, the steps of the first route become map positions. Those
 * positions replace the RouteCoordinates of the map held by CustomMapRenderer.Instance, which then
 * redraws its polyline, so a renderer with a CustomMap must exist before a route is fetched.
 * GetDistanceForPoints measures between two bound corners, and ClearAllPolylines removes the drawn
 * lines if a renderer exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TeltaNex.Droid.Maps;

namespace TeltaNex.Maps
{
    /// <summary>
    /// Asks the directions web service for a route and draws it on the navigation map.
    /// </summary>
    public static class Directions
    {
        // Read once; TELTANEX_DIRECTIONS_URL points the app at another directions service.
        static readonly string DirectionsURL = Environment.GetEnvironmentVariable("TELTANEX_DIRECTIONS_URL") ?? "https://maps.googleapis.com/maps/api/directions/json";

        /// <summary>
        /// Mean earth radius, which scales the haversine central angle into meters.
        /// </summary>
        const double EarthRadiusMeters = 6371000;

        /// <summary>
        /// One client serves every request, so no connection is built per call.
        /// </summary>
        static readonly HttpClient httpClient = new HttpClient();

        #region Service JSON

        public class DirectionsResult
        {
            public string status { get; set; }
            public List<Route> routes { get; set; }
        }

        public class Route
        {
            public Bounds bounds { get; set; }
            public List<Leg> legs { get; set; }
        }

        public class Bounds
        {
            public Northeast northeast { get; set; }
            public Southwest southwest { get; set; }
        }

        public class Northeast : Location
        {
        }

        public class Southwest : Location
        {
        }

        public class Leg
        {
            public List<Step> steps { get; set; }
        }

        public class Step
        {
            public Location start_location { get; set; }
            public Location end_location { get; set; }
            public Polyline polyline { get; set; }
        }

        public class Location
        {
            /// <summary>
            /// These are float values, so a coordinate keeps only about seven significant digits.
            /// Near 48 degrees that is roughly half a meter.
            /// </summary>
            public float lat { get; set; }
            public float lng { get; set; }
        }

        #endregion

        /// <summary>
        /// Fetches the route from origin to destination ("lat,lng" or an address) and draws it; the
        /// point list is null when the service finds no route.
        /// </summary>
        public static async Task<(DirectionsResult, List<Xamarin.Forms.Maps.Position>)> GetDirectionsFromTo(string origin, string destination)
        {
            // Both ends are escaped, so "Main St 1" is sent as Main%20St%201, and a "lat,lng"
            // origin keeps its comma as %2C.
            string url = DirectionsURL + "?origin=" + Uri.EscapeDataString(origin) + "&destination=" + Uri.EscapeDataString(destination) + "&mode=bicycling";
            // GetStringAsync throws on a non-success HTTP status, so a server error reaches the
            // caller as an exception, not as a null point list.
            string json = await httpClient.GetStringAsync(url);
            var result = JsonConvert.DeserializeObject<DirectionsResult>(json);

            var route = result?.routes?.FirstOrDefault();
            // Any status other than OK returns the parsed result, so the caller can read its
            // status. The result itself is null when the body is the JSON literal null.
            if (result?.status != "OK" || route == null)
            {
                return (result, null);
            }

            // The route runs from the first step's start through every step's end
            var points = new List<Xamarin.Forms.Maps.Position>();
            // Legs and steps are flattened in order, and only the first step adds its start. Steps
            // A→B and B→C give A, B, C. A route with no steps leaves the list empty and clears the
            // drawn route.
            foreach (var step in route.legs.SelectMany(leg => leg.steps))
            {
                if (points.Count == 0)
                {
                    points.Add(new Xamarin.Forms.Maps.Position(step.start_location.lat, step.start_location.lng));
                }
                points.Add(new Xamarin.Forms.Maps.Position(step.end_location.lat, step.end_location.lng));
            }

            // The cast throws if the renderer's element is not a CustomMap.
            var map = (CustomMap)CustomMapRenderer.Instance.Element;
            map.RouteCoordinates.Clear();
            map.RouteCoordinates.AddRange(points);
            CustomMapRenderer.Instance.UpdatePolyLine();

            return (result, points);
        }

        /// <summary>
        /// Great-circle distance between two points (haversine).
        /// </summary>
        public static Xamarin.Forms.Maps.Distance GetDistanceForPoints(Southwest southwest, Northeast northeast)
        {
            double lat1 = ToRadians(southwest.lat), lat2 = ToRadians(northeast.lat);
            double dLat = lat2 - lat1;
            double dLng = ToRadians(northeast.lng - southwest.lng);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            // c is the central angle in radians. Two points one degree of latitude apart on one
            // meridian give c ≈ 0.017453 and a distance of about 111,195 m.
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            return Xamarin.Forms.Maps.Distance.FromMeters(EarthRadiusMeters * c);
        }

        public static void ClearAllPolylines()
        {
            // Does nothing while no renderer exists.
            CustomMapRenderer.Instance?.ClearAllPolylines();
        }

        static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
