using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace TeltaNex.Maps
{
    /// <summary>
    /// Map that carries the points of the current route; CustomMapRenderer draws them.
    /// </summary>
    public class CustomMap : Map
    {
        public List<Position> RouteCoordinates { get; set; } = new List<Position>();
    }
}
