namespace TeltaNex.Maps
{
    /// <summary>
    /// Encoded polyline of a route step, as the directions service sends it.
    /// </summary>
    public class Polyline
    {
        public string points { get; set; }
    }
}
