// Stand-in for the directions web service: no geocoder, straight routes between "lat,lng" points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TeltaNex.Backend
{
    public static class DirectionsService
    {
        const double EarthRadiusMeters = 6371000;
        const double StepMeters = 100;
        const int MaxSteps = 20;

        public static object Directions(string origin, string destination)
        {
            // Text that is not two in-range numbers, any address included, gives ZERO_RESULTS
            // here. The directions service geocodes addresses and answers NOT_FOUND for a location
            // it cannot place.
            if (!TryParse(origin, out var from) || !TryParse(destination, out var to))
                return new { status = "ZERO_RESULTS", routes = new object[0] };

            double meters = Distance(from, to);
            int count = Math.Max(1, Math.Min(MaxSteps, (int)Math.Ceiling(meters / StepMeters)));
            var steps = new List<object>();
            for (int i = 0; i < count; i++)
            {
                var start = Between(from, to, (double)i / count);
                var end = Between(from, to, (double)(i + 1) / count);
                steps.Add(new
                {
                    distance = new { text = Text(meters / count), value = (int)Math.Round(meters / count) },
                    start_location = new { lat = start.Item1, lng = start.Item2 },
                    end_location = new { lat = end.Item1, lng = end.Item2 },
                    polyline = new { points = Encode(start, end) }
                });
            }

            // Unlike the directions service's answer, this route carries no overview_polyline or
            // summary, and its legs and steps carry no duration, html_instructions or travel_mode.
            // Only distances, locations, bounds and step polylines are given.
            return new
            {
                status = "OK",
                routes = new[]
                {
                    new
                    {
                        bounds = new
                        {
                            northeast = new { lat = Math.Max(from.Item1, to.Item1), lng = Math.Max(from.Item2, to.Item2) },
                            southwest = new { lat = Math.Min(from.Item1, to.Item1), lng = Math.Min(from.Item2, to.Item2) }
                        },
                        legs = new[]
                        {
                            new
                            {
                                distance = new { text = Text(meters), value = (int)Math.Round(meters) },
                                start_location = new { lat = from.Item1, lng = from.Item2 },
                                end_location = new { lat = to.Item1, lng = to.Item2 },
                                steps
                            }
                        }
                    }
                }
            };
        }

        static bool TryParse(string text, out Tuple<double, double> point)
        {
            point = null;
            var parts = (text ?? "").Split(',');
            if (parts.Length != 2 ||
                !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat) ||
                !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng) ||
                Math.Abs(lat) > 90 || Math.Abs(lng) > 180)
                return false;
            point = Tuple.Create(lat, lng);
            return true;
        }

        static Tuple<double, double> Between(Tuple<double, double> from, Tuple<double, double> to, double fraction)
        {
            return Tuple.Create(from.Item1 + (to.Item1 - from.Item1) * fraction, from.Item2 + (to.Item2 - from.Item2) * fraction);
        }

        static double Distance(Tuple<double, double> from, Tuple<double, double> to)
        {
            double lat1 = from.Item1 * Math.PI / 180, lat2 = to.Item1 * Math.PI / 180;
            double dLat = lat2 - lat1, dLng = (to.Item2 - from.Item2) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return EarthRadiusMeters * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static string Text(double meters)
        {
            return meters >= 1000 ? (meters / 1000).ToString("0.0", CultureInfo.InvariantCulture) + " km" : Math.Round(meters) + " m";
        }

        /// <summary>The encoded polyline format of the directions service: deltas of 1e-5 degrees in 5-bit chunks.</summary>
        static string Encode(params Tuple<double, double>[] points)
        {
            var text = new StringBuilder();
            long lastLat = 0, lastLng = 0;
            foreach (var point in points)
            {
                long lat = (long)Math.Round(point.Item1 * 1e5), lng = (long)Math.Round(point.Item2 * 1e5);
                EncodeValue(lat - lastLat, text);
                EncodeValue(lng - lastLng, text);
                lastLat = lat;
                lastLng = lng;
            }
            return text.ToString();
        }

        static void EncodeValue(long value, StringBuilder text)
        {
            long shifted = value < 0 ? ~(value << 1) : value << 1;
            while (shifted >= 0x20)
            {
                text.Append((char)((0x20 | (shifted & 0x1f)) + 63));
                shifted >>= 5;
            }
            text.Append((char)(shifted + 63));
        }
    }
}
