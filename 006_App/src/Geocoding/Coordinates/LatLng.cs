/*
 * Holds one point as latitude and longitude text from the lat and lng XML elements; the values
 * stay strings, so callers must parse them.
 */
using Geocoding.Bounds;
using System;

namespace Geocoding.Coordinates
{
    /// <summary>
    /// lat, lng
    /// </summary>
    [Serializable]
    public class LatLng
    {
        [System.Xml.Serialization.XmlElement(ElementName = "lat")]
        public string Lat { get; set; }
        [System.Xml.Serialization.XmlElement(ElementName = "lng")]
        public string Lng { get; set; }
    }
}
