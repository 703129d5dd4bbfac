/*
 * Holds one geocoding result as mapped from XML: its type text, its formatted address, and a
 * nested geometry that carries the coordinates and rectangles.
 */
using Geocoding.Bounds;
using Geocoding.Coordinates;
using Geocoding.Geometry;
using System;

namespace Geocoding.Results
{
    /// <summary>
    /// api 返回的每个 area 的部分属性
    /// </summary>
    [Serializable]
    public class GeocodeResult
    {
        [System.Xml.Serialization.XmlElement(ElementName = "type")]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "formatted_address")]
        public string FormattedAddress { get; set; }
        /// <summary>
        /// Nested object, so deserialization reads the children of the geometry element into
        /// GeometryInfo.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "geometry")]
        public GeometryInfo Geometry { get; set; }
    }
}
