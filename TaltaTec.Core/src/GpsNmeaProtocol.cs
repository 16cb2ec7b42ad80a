/*
 * Turns the comma-separated fields of one GGA position sentence into a GpggaData value.
 * ProcessGpgga splits the text, requires at least ten fields and non-empty latitude, longitude and
 * hemisphere letters, converts the ddmm.mmmm coordinates to signed decimal degrees, and fills the
 * optional fields when they are present. A short sentence, one without a position, or any parse
 * exception gives a null result.
 */
namespace TaltaTec {
    using JetBrains.Annotations;
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    internal static class GpsNmeaProtocol {
        /// <summary>
        /// The text must start at the time field, with the sentence name already stripped, because
        /// fields[0] is read as time. Null or empty input throws instead of returning null.
        /// </summary>
        public static GpggaData? ProcessGpgga([NotNull] string gpsDataString) {
            if (string.IsNullOrEmpty(gpsDataString)) {
                throw new ArgumentNullException("gpsDataString");
            }

            var gpggaData = new GpggaData();
            bool processed = false;

            try {
                Regex r = new Regex(",");
                // Splitting on a comma keeps empty fields, so a blank value still holds its
                // position in the array.
                var fields = r.Split(gpsDataString);

                if (fields.Length < 10) {
                    TaltaTecTrace.TraceWarning("fields.Length < 10");
                } else {
                    TaltaTecTrace.TraceDebug("Parsing GPS string: " + gpsDataString);
                    string time = fields[0]; // time in UTC (hhmmss.sss)
                    string latitude = fields[1]; // latitude (ddmm.mmmm)
                    string northSouthIndicator = fields[2]; // N or S
                    string longitude = fields[3]; // longitude (dddmm.mmmm)
                    string eastWestIndicator = fields[4]; // E or W
                    string gpsQuality = fields[5]; // GPS quality
                    string numberOfSatellitesInUse = fields[6]; // # of sats in use for position calculation
                    string hdop = fields[7]; // Horizontal dilution
                    string altitude = fields[8]; // Altitude
                    string altitudeUnits = fields[9]; // Altitude units

                    // Without all four position fields the method returns null and logs no
                    // warning; other blank fields are tolerated.
                    if (!string.IsNullOrEmpty(latitude) && !string.IsNullOrEmpty(northSouthIndicator) && !string.IsNullOrEmpty(longitude) && !string.IsNullOrEmpty(eastWestIndicator)) {
                        if (string.IsNullOrEmpty(time)) {
                            var now = DateTime.UtcNow; // periodically we get blanks; just use the pc time in this case
                            gpggaData.Hour = now.Hour;
                            gpggaData.Minute = now.Minute;
                            gpggaData.Second = now.Second;
                        } else {
                            // Only the first six characters are used, so "123519.00" gives
                            // 12:35:19; a time shorter than six characters throws, is logged and
                            // yields null.
                            gpggaData.Hour = Convert.ToInt32(time.Substring(0, 2));
                            gpggaData.Minute = Convert.ToInt32(time.Substring(2, 2));
                            gpggaData.Second = Convert.ToInt32(time.Substring(4, 2));
                        }

                        // Two degree digits, then minutes: "4807.038" gives 48 + 7.038 / 60 =
                        // 48.1173.
                        gpggaData.Latitude = Convert.ToDouble(latitude.Substring(0, 2), CultureInfo.InvariantCulture) + (Convert.ToDouble(latitude.Substring(2), CultureInfo.InvariantCulture) / 60);

                        // Anything other than exactly "S" counts as north; south makes the value
                        // negative.
                        if (String.CompareOrdinal(northSouthIndicator, "S") == 0) {
                            gpggaData.LatitudeHemisphere = GpsCardinal.S;
                            gpggaData.Latitude = gpggaData.Latitude * -1;
                        } else {
                            gpggaData.LatitudeHemisphere = GpsCardinal.N;
                        }

                        // Longitude has three degree digits: "01131.000" gives 11 + 31 / 60 =
                        // 11.5167.
                        gpggaData.Longitude = Convert.ToDouble(longitude.Substring(0, 3), CultureInfo.InvariantCulture) + (Convert.ToDouble(longitude.Substring(3), CultureInfo.InvariantCulture) / 60);

                        // Here the test is for "E", so any other letter counts as west and negates
                        // the value.
                        if (String.CompareOrdinal(eastWestIndicator, "E") == 0) {
                            gpggaData.LongitudeHemisphere = GpsCardinal.E;
                        } else {
                            gpggaData.LongitudeHemisphere = GpsCardinal.W;
                            gpggaData.Longitude = gpggaData.Longitude * -1;
                        }

                        if (!string.IsNullOrEmpty(gpsQuality)) {
                            // The number is cast with no range check; a blank field leaves the
                            // default FixNotAvailable (0).
                            gpggaData.GpsQuality = (GpsQuality)(Convert.ToUInt32(gpsQuality));
                        }

                        if (!string.IsNullOrEmpty(numberOfSatellitesInUse)) {
                            gpggaData.NumberOfSatellitesInUse = Convert.ToInt32(numberOfSatellitesInUse);
                        }

                        if (!string.IsNullOrEmpty(hdop)) {
                            gpggaData.Hdop = Convert.ToDouble(hdop, CultureInfo.InvariantCulture);
                        }

                        if (!string.IsNullOrEmpty(altitude)) {
                            gpggaData.Altitude = Convert.ToDouble(altitude, CultureInfo.InvariantCulture);
                        }

                        // Stored even when empty.
                        gpggaData.AltitudeUnits = altitudeUnits;

                        processed = true;
                    }
                }
            } catch (Exception ex) {
                // Catches format and substring errors from the conversions above; processed stays
                // false, so null is returned.
                TaltaTecTrace.LogException(ex);
            }

            if (!processed) {
                return null;
            } else {
                return gpggaData;
            }
        }
    }
}
