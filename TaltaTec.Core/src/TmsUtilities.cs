namespace TaltaTec
{
    using System;

    /// <summary>
    /// The TMS utilities.
    /// </summary>
    public static class TmsUtilities
    {
        /// <summary>
        /// Converts the value of BCD (binary-coded decimal) to an equivalent decimal number.
        /// </summary>
        /// <param name="currentByte">
        /// The byte to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="int"/>.
        /// </returns>
        internal static int ConvertFromBcd(byte currentByte)
        {
            // The high nibble holds the tens digit and the low nibble the ones digit; for example
            // 0x47 gives 4 and 7, so 47.
            int tens = currentByte >> 4;
            int ones = currentByte & 0xF;

            // Nibbles above 9 are not rejected: 0xAB yields 10*10 + 11 = 111, so input is assumed
            // to be valid BCD.
            return (10 * tens) + ones;
        }

        /// <summary>
        /// Converts the specified number to BCD (binary-coded decimal).
        /// </summary>
        /// <param name="numberToConvert">
        /// The number to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="byte"/>.
        /// </returns>
        internal static byte ConvertToBcd(int numberToConvert)
        {
            int bits = 0;

            // Each pass takes the lowest decimal digit and places it four bits higher than the
            // last; 47 gives 7, then 4 << 4, so 0x47.
            for (int shifts = 0; numberToConvert != 0; shifts += 4, numberToConvert /= 10)
            {
                bits |= (numberToConvert % 10) << shifts;
            }

            // Only two digits fit in a byte; for 123 the hundreds digit lands in bit 8 and is cut
            // off, giving 0x23. Zero and negative input are not handled as digits: zero returns 0,
            // negative values yield nibbles from negative remainders.
            return (byte)bits;
        }

        /// <summary>
        /// Gets the bytes for the specified string.
        /// </summary>
        /// <param name="str">
        /// The string to convert.
        /// </param>
        /// <returns>
        /// A byte array
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Invalid str parameter.
        /// </exception>
        internal static byte[] GetBytes(string str)
        {
            // An empty string is reported as an ArgumentNullException too, not as a zero-length
            // array.
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            // Two bytes per UTF-16 char in machine byte order, with no encoding applied; "AB"
            // becomes four bytes.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);

            return bytes;
        }

        /// <summary>
        /// Gets the string represented by the given bytes.
        /// </summary>
        /// <param name="bytes">
        /// The byte array containing the string.
        /// </param>
        /// <param name="offset">
        /// The offset in the array of the first byte of the string.
        /// </param>
        /// <param name="length">
        /// The size of the string in bytes.
        /// </param>
        /// <returns>
        /// The string represented by the bytes.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The bytes parameter is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Invalid offset parameter or invalid length parameter.
        /// </exception>
        internal static string GetString(byte[] bytes, int offset, int length)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            if ((offset < 0) || (offset >= bytes.Length))
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            // Length is checked against the whole array, not against what remains after offset, so
            // offset plus length can still run past the end and make BlockCopy throw.
            if ((length < 0) || (length > bytes.Length))
            {
                throw new ArgumentOutOfRangeException("length");
            }

            // An odd length drops its last byte from the char buffer, and BlockCopy then throws
            // because the buffer holds one byte fewer than requested.
            char[] chars = new char[length / sizeof(char)];
            Buffer.BlockCopy(bytes, offset, chars, 0, length);

            return new string(chars);
        }
    }
}
