/*
 * Two byte orders: least significant byte first (0) or most significant byte first (1).
 */
namespace MiscUtil.Conversion {
    public enum Endianness {
        LittleEndian = 0,
        BigEndian = 1,
    }
}
