// Stand-in for Xamarin.Forms.Maps: a map holds its pins and the region it shows; nothing is drawn.
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public readonly struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Pin
    {
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public readonly struct Distance
    {
        Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
    }

    public class MapSpan
    {
        MapSpan(Position center, Distance radius) { Center = center; Radius = radius; }
        public Position Center { get; }
        public Distance Radius { get; }
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();
        public MapType MapType { get; set; }
        public MapSpan VisibleRegion { get; private set; }
        /// <summary>
        /// VisibleRegion takes the span at once here; in Xamarin.Forms.Maps the platform map
        /// reports it after moving.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
    }
}
