/*
 * Two page orientations, landscape or portrait, for orientation helpers.
 */
namespace TeltaNex.Helpers.Orientation
{
    public enum PageOrientation
    {
        Landscape,
        Portrait
    }
}
