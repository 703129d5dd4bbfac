/*
 * Holds a rectangular area as two corner points that XmlSerializer maps to the southwest and
 * northeast XML elements.
 */
using Geocoding.Coordinates;
using Geocoding.Geometry;
using System;

namespace Geocoding.Bounds
{
    /// <summary>
    /// northeast, southwest
    /// </summary>
    [Serializable]
    public class ViewportBounds
    {
        /// <summary>
        /// Element names are lower case, so XML must match them exactly.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "southwest")]
        public LatLng Southwest { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "northeast")]
        public LatLng Northeast { get; set; }
    }
}
