/*
 * GGA fix-quality codes; ProcessGpgga casts the numeric quality field straight to this enum.
 */
namespace TaltaTec {
    public enum GpsQuality : uint {
        FixNotAvailable = 0,
        GpsSpsMode = 1,
        DifferentialGpsSpsModeFixValid = 2,
        GpsPpsModeFixValid = 3,
    }
}
