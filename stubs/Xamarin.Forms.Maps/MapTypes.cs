// Stand-in for the Xamarin.Forms.Maps package: positions, distances, spans, pins, click arguments
// and the geocoder hook.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => FormattableString.Invariant($"{Latitude}, {Longitude}");
    }

    public struct Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
        public double Kilometers => Meters / 1000;
    }

    public sealed class MapSpan
    {
        const double MetersPerDegreeLatitude = 111320;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            // The spans are stored as given, so FromCenterAndRadius can yield 360 longitude
            // degrees; the Xamarin.Forms.Maps constructor clamps latitude spans to 90 and
            // longitude spans to 180.
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        /// <summary>The region of the given radius around a centre.</summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Meters / MetersPerDegreeLatitude;
            var cos = Math.Cos(center.Latitude * Math.PI / 180);
            return new MapSpan(center, latitudeDegrees, cos > 1e-6 ? latitudeDegrees / cos : 360);
        }
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin));
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin));
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public PinType Type { get => (PinType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public class Geocoder
    {
        /// <summary>Turns a position into addresses; set by the platform when maps start.</summary>
        public static Func<Position, Task<IEnumerable<string>>> GetAddressesForPositionFuncAsync;

        /// <summary>Turns an address into positions; set by the platform when maps start.</summary>
        public static Func<string, Task<IEnumerable<Position>>> GetPositionsForAddressAsyncFunc;

        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position) => GetAddressesForPositionFuncAsync(position);

        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address) => GetPositionsForAddressAsyncFunc(address);
    }
}
