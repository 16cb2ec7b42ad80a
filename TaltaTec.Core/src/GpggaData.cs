/*
 * Parsed GGA fix values filled by ProcessGpgga: signed decimal-degree coordinates with their
 * hemispheres, UTC time of day, fix quality, satellite count, HDOP and altitude.
 */
namespace TaltaTec {
    internal struct GpggaData {
        internal double Altitude;
        internal string AltitudeUnits;
        internal GpsQuality GpsQuality;
        internal double Hdop;
        internal int Hour;
        internal double Latitude;
        internal GpsCardinal LatitudeHemisphere;
        internal double Longitude;
        internal GpsCardinal LongitudeHemisphere;
        internal int Minute;
        internal int NumberOfSatellitesInUse;
        internal int Second;
    }
}
