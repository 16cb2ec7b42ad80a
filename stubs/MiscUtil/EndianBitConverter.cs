// Stand-in for MiscUtil's EndianBitConverter: reads numbers from a byte array in big- or little-endian order.
namespace MiscUtil.Conversion
{
    using System;

    /// <summary>
    /// A single sealed class serves both byte orders here, whereas MiscUtil's EndianBitConverter is
    /// abstract and Big and Little return its BigEndianBitConverter and LittleEndianBitConverter
    /// subclasses.
    /// </summary>
    public sealed class EndianBitConverter
    {
        private static readonly EndianBitConverter BigConverter = new EndianBitConverter(false);
        private static readonly EndianBitConverter LittleConverter = new EndianBitConverter(true);

        private readonly bool littleEndian;

        private EndianBitConverter(bool littleEndian)
        {
            this.littleEndian = littleEndian;
        }

        /// <summary>Gets the converter for big-endian (network order) data.</summary>
        public static EndianBitConverter Big
        {
            get { return BigConverter; }
        }

        /// <summary>Gets the converter for little-endian data.</summary>
        public static EndianBitConverter Little
        {
            get { return LittleConverter; }
        }

        public ushort ToUInt16(byte[] value, int startIndex)
        {
            return (ushort)this.Read(value, startIndex, 2);
        }

        public uint ToUInt32(byte[] value, int startIndex)
        {
            return (uint)this.Read(value, startIndex, 4);
        }

        public ulong ToUInt64(byte[] value, int startIndex)
        {
            return this.Read(value, startIndex, 8);
        }

        public float ToSingle(byte[] value, int startIndex)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(this.ToUInt32(value, startIndex)), 0);
        }

        private ulong Read(byte[] value, int startIndex, int length)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (startIndex < 0 || startIndex > value.Length - length)
            {
                throw new ArgumentOutOfRangeException("startIndex");
            }

            ulong result = 0;
            for (var i = 0; i < length; i++)
            {
                var b = value[this.littleEndian ? startIndex + length - 1 - i : startIndex + i];
                result = (result << 8) | b;
            }

            return result;
        }
    }
}
