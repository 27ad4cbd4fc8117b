using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    // Enumerates the special screen locations where banner ads can be placed.
    public enum AdPosition
    {
        /// <summary>
        /// Members take implicit values in order: Top is 0, Center is 6.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center,
    }
}
