/*
 * Groups the position data of one result for XML mapping: a point, a location type string, and two
 * rectangles read from viewport and bounds elements.
 */
using Geocoding.Coordinates;
using Geocoding.Bounds;
using System;

namespace Geocoding.Geometry
{
    /// <summary>
    /// location, location_type, viewport, bounds
    /// </summary>
    [Serializable]
    public class GeometryInfo
    {
        [System.Xml.Serialization.XmlElement(ElementName = "location")]
        public LatLng Location { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "location_type")]
        public string LocationType { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "viewport")]
        public ViewportBounds Viewport { get; set; }
        /// <summary>
        /// Same type as Viewport but mapped to a separate bounds element; it stays null when the
        /// XML has no such element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "bounds")]
        public ViewportBounds Bounds { get; set; }
    }
}
