/*
 * Hemisphere letters; ProcessGpgga stores N or S for latitude and E or W for longitude.
 */
namespace TaltaTec {
    public enum GpsCardinal : uint {
        N = 0,
        S = 1,
        E = 2,
        W = 3,
    }
}
